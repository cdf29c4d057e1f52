/*
 * Lets the user view license state, edit the ordered list of mail profiles, choose the sender mode
 * and change a few settings, all held by the running add-in module's Settings. The Load handler
 * copies the stored profiles into a working list, and the listbox and both combo boxes are rebuilt
 * from that list in the same order, so a list index always matches a working-list index. Edits
 * touch only this copy until OK_Click writes it back and saves. Loading a config or entering a
 * license writes Settings directly and then reruns the Load handler to rebuild the whole form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using AddinExpress.MSO;
using ChangeSender;
using System.Collections;
using ChangeSenderAdminConfig;
using System.Security;
using System.Security.Cryptography;
using System.DirectoryServices;

namespace ChangeSender
{
	public partial class ConfigureForm : Form
	{
		/// <summary>
		/// Working copy of the profiles, ordered by Fill_Listbox with displayed profiles before
		/// hidden ones; every list handler indexes into it using the listbox index.
		/// </summary>
		ArrayList Mailprofiles;

		public ConfigureForm()
		{
			InitializeComponent();
		}

		private void ConfigureForm_Load(object sender, EventArgs e)
		{ 
			// Only license states 0 to 3 are handled; any other value leaves the label text and
			// the button state as they were. Only state 2 shows the settings code and disables the
			// license button.
			switch (((ADXAddinModule.CurrentInstance as AddinModule).License.Licensestate()))
			{
				case 0:
                    licensestate.Text = Licensestrings.strLicensestate0;
					btnEnterlicense.Enabled = true;
					break;
				case 1:
                    licensestate.Text = Licensestrings.strLicensestate1;
					btnEnterlicense.Enabled = true;
					break;
				case 2:
                    licensestate.Text = Licensestrings.strLicensestate2  +" ("+(ADXAddinModule.CurrentInstance as AddinModule).Settings.Code+")";
					btnEnterlicense.Enabled = false;
					break;
				case 3:
                    licensestate.Text = Licensestrings.strLicensestate3;
					btnEnterlicense.Enabled = true;
					break;
			}

			// An empty profile list is read as a first start; the same branch runs again after a
			// config import that brings no profiles, because the import also calls this handler.
			if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles.Count == 0)
			{
				//opening of options page is first start of changesender - and also master config doesnt exist.
                //we create a fake master config and call subroutine to process this config
				//or user has to cancel in which case we disable the changesender

				FormNeedCFG NeedCFG= new FormNeedCFG();
				// The dialog gets this same instance, and its fields are read back after OK, so
				// whatever the dialog stores in it is what gets applied.
				cChangeSenderAdminConfig currentconfig = new cChangeSenderAdminConfig();

				NeedCFG.currentconfig= currentconfig;
				if (NeedCFG.ShowDialog() == DialogResult.OK)
				{
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_allowProfileEdit = currentconfig.allowProfileEdit;
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_default_email = currentconfig.default_email;
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_fixedSender = currentconfig.fixedSender;
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_fixedSenderNewEmail = currentconfig.fixedSenderNewEmail;
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles.Clear();
					foreach (cMailprofile mc in currentconfig.Mailprofiles)
					{
						bool found = false;
						foreach (cMailprofile mp in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
						{
							if (mc.emailaddress.ToLower() == mp.emailaddress.ToLower())
							{
								found = true;
								break;
							}
						}
						if (found == false)
						{
							(ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles.Add(mc);
						}
					}
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.own_emailaddress = currentconfig.default_email;
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin = (!(ADXAddinModule.CurrentInstance as AddinModule).License.Is_valid());

					// right and save directly as own config - to have it, if the master sharedfolder disappears:
					currentconfig.Export_to_Cfg(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + (ADXAddinModule.CurrentInstance as AddinModule).Settings.own_emailaddress.ToLower() + ".cfg");
				}
				else
				{
					// user said NO to loading config: the user does not want to use changesender
					// we disable changesender so we do not ask again and again
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin=true;
				}
			}

			// Rebuilt on every call, so a rerun from the license or load-config buttons discards
			// list edits made in this dialog that have not been saved.
			Mailprofiles = new ArrayList();
			// Profile objects are copied, so edits made through mp.Edit reach the stored objects
			// only in OK_Click.
			foreach (cMailprofile mp in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
				Mailprofiles.Add(mp.Clone());

			// Fill the controls before restoring the selections below, because those selections
			// search the combo box items.
			Fill_Listbox();

			// An empty fixedSender means automatic sender mode; any other value is an address to
			// find in the combo box.
			if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSender == "")
			{
				rbAutoOrFixedAddress.Checked = true;
				radioButton2.Checked = false;
				cbFixedSender.Enabled = false;
			}
			else
			{
				rbAutoOrFixedAddress.Checked = false;
				radioButton2.Checked = true;
				cbFixedSender.Enabled = true;

				// Setting SelectedIndex to 0 throws on an empty combo box, and the empty catch
				// then leaves it with nothing selected. When no item matches, index 0 stays
				// selected; when several match, the last one wins.
				try{
					cbFixedSender.SelectedIndex = 0;
					for (int f = 0; f < cbFixedSender.Items.Count; f++)
					{
						if (cbFixedSender.Items[f].ToString() == (ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSender)
						{
							cbFixedSender.SelectedIndex = f;
						}
					}
				}catch
				{
					// intentionally left blank
				}
			}

			// Restored in both sender modes, since this combo box does not depend on the radio
			// buttons.
			try{
				cbFixedSenderNewEmail.SelectedIndex = 0;
				for (int f = 0; f < cbFixedSenderNewEmail.Items.Count; f++)
				{
					if (cbFixedSenderNewEmail.Items[f].ToString() == (ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSenderNewEmail)
					{
						cbFixedSenderNewEmail.SelectedIndex = f;
					}
				}
			}catch
			{
				// intentionally left blank
			}


			// Selecting the first row raises SelectedIndexChanged, which sets the move and remove
			// buttons before the checks below override them.
			if (cbProfiles.Items.Count > 0)
			{
				cbProfiles.SetSelected(0, true);
			}

			// A disabled add-in locks every profile and sender control, but the two checkboxes and
			// OK stay usable.
			if ( (ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin == true)
			{
				bEdit.Enabled = false;
				bAdd.Enabled = false;
				bMoveup.Enabled = false;
				bMovedown.Enabled = false;
				btnRemove.Enabled = false;
				cbFixedSender.Enabled = false;
				cbFixedSenderNewEmail.Enabled = false;
				cbProfiles.Enabled = false;
				rbAutoOrFixedAddress.Enabled = false;
				radioButton2.Enabled = false;
			}
			else
			{
				// An invalid license shows the expiry dialog modally first, then applies the same
				// lock as a disabled add-in.
				if ( (ADXAddinModule.CurrentInstance as AddinModule).License.Is_valid() == false)
				{
					TrialExpiredForm FormTrialExpired = new TrialExpiredForm();
					FormTrialExpired.ShowDialog();

					bEdit.Enabled = false;
					bAdd.Enabled = false;
					bMoveup.Enabled = false;
					bMovedown.Enabled = false;
					btnRemove.Enabled = false;
					cbFixedSender.Enabled = false;
					cbFixedSenderNewEmail.Enabled = false;
					cbProfiles.Enabled = false;
					rbAutoOrFixedAddress.Enabled = false;
					radioButton2.Enabled = false;
				}
				else
				{
					bEdit.Enabled = true;
					bAdd.Enabled = true;
					bMoveup.Enabled = true;
					bMovedown.Enabled = true;
					btnRemove.Enabled = true;
					cbFixedSender.Enabled = (((ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSender != ""));
					cbFixedSenderNewEmail.Enabled = true;
					cbProfiles.Enabled = true;
					rbAutoOrFixedAddress.Enabled = true;
					radioButton2.Enabled = true;

					//here we apply admin restrictions:
					bEdit.Enabled = true;
					// Admin restrictions come last so they override the enabling above; removal
					// also needs a selection past the first row, so the first profile is never
					// removable by default.
					bAdd.Enabled = (ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_allowProfileEdit;
					btnRemove.Enabled = ((cbProfiles.SelectedIndex > 0) && (ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_allowProfileEdit);
				}
			}

			// The two checkboxes are restored in every case, including when the other controls are
			// locked.
			cbSignatures.Checked = (ADXAddinModule.CurrentInstance as AddinModule).Settings.autoselect_signatures;
			bDisableAddin.Checked = (ADXAddinModule.CurrentInstance as AddinModule).Settings.Hide_Addin;

		}

		/// <summary>
		/// Regroups the working list stably, displayed profiles first, then hidden ones; for
		/// example [A shown, B hidden, C shown] becomes [A, C, B]. The three controls are then
		/// refilled from that order, and clearing their items drops any selection they had.
		/// </summary>
		void Fill_Listbox()
		{
			ArrayList reordered = new ArrayList();
			foreach(cMailprofile mp in Mailprofiles)
			{
				if (mp.display_in_options == true)
				{
					reordered.Add(mp);
				}
			}
			foreach(cMailprofile mp in Mailprofiles)
			{
				if (mp.display_in_options == false)
				{
					reordered.Add(mp);
				}
			}
			Mailprofiles = reordered;
			
			cbProfiles.Items.Clear();
			foreach(cMailprofile mp in Mailprofiles)
			{
				cbProfiles.Items.Add(mp.combined_string());
			}

			cbFixedSender.Items.Clear();
			foreach(cMailprofile mp in Mailprofiles)
			{
				cbFixedSender.Items.Add (mp.emailaddress);
			}

			cbFixedSenderNewEmail.Items.Clear();
			foreach(cMailprofile mp in Mailprofiles)
			{
				cbFixedSenderNewEmail.Items.Add (mp.emailaddress);
			}
		}

		/// <summary>
		/// Edits the working copy in place; a rebuild follows because the edit may change the list
		/// text or the displayed flag, either of which can move the profile.
		/// </summary>
		private void bEdit_Click(object sender, EventArgs e)
		{
			int i = cbProfiles.SelectedIndex;
			if (i < 0)
			{
				return;
			}

			cMailprofile mp = (Mailprofiles[i] as cMailprofile);
			mp.Edit(false, (ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_allowProfileEdit, true);

			Fill_Listbox();
			cbProfiles.Refresh();
		}

		/// <summary>
		/// A new profile is added only when its edit dialog returns true and no existing profile
		/// has the same address.
		/// </summary>
		private void bAdd_Click(object sender, EventArgs e)
		{
			cMailprofile mp = new cMailprofile();

			if (mp.Edit(true, true, true))
			{
				// The check below is case-insensitive, as on import.
				mp.emailaddress = mp.emailaddress.Normalize();

				bool found = false;
				foreach(cMailprofile m in Mailprofiles)
				{
					if (m.emailaddress.ToLower() == mp.emailaddress.ToLower())
					{
						found = true;
						break;
					}
				}

				if (found)
				{
					FormEmailAlreadyExists f = new FormEmailAlreadyExists();
					f.ShowDialog();
				}
				else
				{
					Mailprofiles.Add(mp);
				}
			}

			Fill_Listbox();
			cbProfiles.Refresh();
			
		}

		/// <summary>
		/// After removing a row, the selection moves to the row that took its place; for example,
		/// removing index 1 of 3 selects the new index 1, while removing the last row selects index
		/// 0.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			int removal_index = cbProfiles.SelectedIndex;
			Mailprofiles.RemoveAt(removal_index);

			Fill_Listbox();
			cbProfiles.Refresh();

			if (cbProfiles.Items.Count > removal_index)
			{
				cbProfiles.SetSelected(removal_index, true);
			}
			else if (cbProfiles.Items.Count > 0) 
			{
                cbProfiles.SetSelected(0, true);
			}
		}

		/// <summary>
		/// Row 0 cannot move up, so the guard on i &gt; 0 also rules out having no selection (-1).
		/// </summary>
		private void bMoveup_Click(object sender, EventArgs e)
		{
			int i = cbProfiles.SelectedIndex;

			if (i > 0)
			{
				cMailprofile mp = (Mailprofiles[i] as cMailprofile);
				Mailprofiles.RemoveAt(i);
				// Because Fill_Listbox puts displayed profiles first, moving a profile across the
				// boundary between displayed and hidden profiles is undone by the regrouping. The
				// selection follows the profile to where it ends up.
				Mailprofiles.Insert(i - 1, mp);
				Fill_Listbox();
				cbProfiles.SetSelected(Mailprofiles.IndexOf(mp), true);
				cbProfiles.Refresh();
			}

		}

		/// <summary>
		/// The last row cannot move down; the item count matches the working list, so i + 1 is
		/// always a valid insert position.
		/// </summary>
		private void bMovedown_Click(object sender, EventArgs e)
		{
			int i = cbProfiles.SelectedIndex;
			if (i >= 0 && i < (cbProfiles.Items.Count-1))
			{
				cMailprofile mp = (Mailprofiles[i] as cMailprofile);
				Mailprofiles.RemoveAt(i);
				Mailprofiles.Insert(i + 1, mp);
				Fill_Listbox();
				cbProfiles.SetSelected(Mailprofiles.IndexOf(mp), true);
				cbProfiles.Refresh();
			}

		}

		/// <summary>
		/// After activation and online validation the Load handler reruns, so the label, the
		/// control locks and the working list are rebuilt from Settings.
		/// </summary>
		private void btnEnterlicense_Click(object sender, EventArgs e)
		{
			(ADXAddinModule.CurrentInstance as AddinModule).License.Activate();
			(ADXAddinModule.CurrentInstance as AddinModule).License.Validate_license_online();
			ConfigureForm_Load( sender,  e);
		}

		/// <summary>
		/// Same behavior as the Edit button.
		/// </summary>
		private void cbProfiles_DoubleClick(object sender, EventArgs e)
		{
			int i = cbProfiles.SelectedIndex;
			if (i < 0)
			{
				return;
			}

			cMailprofile mp = (Mailprofiles[i] as cMailprofile);
			mp.Edit(false, (ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_allowProfileEdit, true);

			Fill_Listbox();
			cbProfiles.Refresh();
		}

		/// <summary>
		/// With no selection (-1), Move up and Remove are disabled, and Move down is enabled
		/// whenever the list has at least one row.
		/// </summary>
		private void cbProfiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			bMoveup.Enabled = (cbProfiles.SelectedIndex > 0);
			bMovedown.Enabled = (cbProfiles.SelectedIndex < (cbProfiles.Items.Count - 1));
			btnRemove.Enabled = ((cbProfiles.SelectedIndex > 0) && (ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_allowProfileEdit);
		}

		/// <summary>
		/// In fixed mode an empty selection falls back to the first address; the empty catch covers
		/// the exception thrown when the combo box has no items.
		/// </summary>
		private void rbAutoOrFixedAddress_CheckedChanged(object sender, EventArgs e)
		{
			cbFixedSender.Enabled = (!rbAutoOrFixedAddress.Checked);

			if (rbAutoOrFixedAddress.Checked == false)
			{
				try{
					if (cbFixedSender.SelectedItem == null)
					{
						cbFixedSender.SelectedIndex = 0;
					}
				} catch
				{
				}
			}
		}

		/// <summary>
		/// btnOK has DialogResult.OK, so the form closes after this handler. Everything is in one
		/// try block: an exception skips the remaining assignments, but SaveSettings still runs
		/// with whatever was assigned before it.
		/// </summary>
		private void OK_Click(object sender, EventArgs e)
		{
			try{
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Hide_Addin = bDisableAddin.Checked;

				if (rbAutoOrFixedAddress.Checked == true)
				{
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSender = "";
				}
				else
				{
					if (cbFixedSender.SelectedItem != null)
					{
						(ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSender = (cbFixedSender.SelectedItem.ToString());
					}
					else
					{
						// someone selected a profile, which he later deleted
						(ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSender = Mailprofiles[0].ToString();
					}
				}

				// The new-email sender is saved in both sender modes, independent of the radio
				// buttons.
				if (cbFixedSenderNewEmail.SelectedItem != null)
				{
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSenderNewEmail = (cbFixedSenderNewEmail.SelectedItem.ToString());
				}
				else
				{
					// someone selected a profile, which he later deleted
					(ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSenderNewEmail = Mailprofiles[0].ToString();
				}

				//save the mailprofiles:
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles.Clear();
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles.AddRange(Mailprofiles);
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.autoselect_signatures = cbSignatures.Checked;
			}
			catch
			{
				//intentionally left blank
			}

			(ADXAddinModule.CurrentInstance as AddinModule).Settings.SaveSettings();

		}

		/// <summary>
		/// Imports a config file chosen by the user, replacing the admin settings and the stored
		/// profiles; the file name defaults to the admin default address plus ".cfg".
		/// </summary>
		private void btnLoadConfig_Click(object sender, EventArgs e)
		{
			OpenFileDialog fd = new OpenFileDialog();
			fd.Filter = "cfg files (*.cfg)|*.cfg";
			fd.FilterIndex = 2;
			fd.RestoreDirectory = true;
			fd.FileName = (ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_default_email + ".cfg";

			if (fd.ShowDialog() == DialogResult.OK)
			{
				ChangeSenderAdminConfig.cChangeSenderAdminConfig cfg = new ChangeSenderAdminConfig.cChangeSenderAdminConfig();
				// A failed import closes the form before any setting is changed.
				if (!cfg.Import_from_Cfg(fd.FileName))
				{
					Close();
					return;
				}

				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_allowProfileEdit = cfg.allowProfileEdit;
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_default_email = cfg.default_email;
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_fixedSender = cfg.fixedSender;
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Admin_fixedSenderNewEmail = cfg.fixedSenderNewEmail;
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles.Clear();
				// The same case-insensitive merge as on first start, so duplicate addresses in the
				// file collapse to their first occurrence.
				foreach(cMailprofile mc in cfg.Mailprofiles)
				{
					bool found = false;
					foreach (cMailprofile mp in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
					{
						if (mc.emailaddress.ToLower() == mp.emailaddress.ToLower())
						{
							found = true;
							break;
						}
					}
					if (found == false)
					{
						(ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles.Add(mc);
					}
				}
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.own_emailaddress = cfg.default_email;
				(ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin = (!(ADXAddinModule.CurrentInstance as AddinModule).License.Is_valid());

				// right and save directly as own config - to have it, if the master sharedfolder disappears:
				cfg.Export_to_Cfg(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + (ADXAddinModule.CurrentInstance as AddinModule).Settings.own_emailaddress.ToLower() + ".cfg");

				// Rebuilds the whole form from the new Settings, including a fresh working copy of
				// the imported profiles.
				this.ConfigureForm_Load(sender, e);


			}

		}


	}
}
