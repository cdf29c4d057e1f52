/*
 * Edits a cMailprofile that the caller puts in the public profile field before the form is shown.
 * Load copies the profile's name, address, display flag and signature into the controls and
 * applies the three allow_ flags. The OK click writes the values back into the same object, and
 * Cancel closes without changing it. Signature choices come from
 * Signature_Utilities.SignatureList. When signature editing is off, or that list is null, both
 * signature controls stay disabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ChangeSender {
    public class FormMailprofile : Form {
        public cMailprofile profile;
        public bool allow_address_edit;
        public bool allow_name_edit;
        public bool allow_signature_edit;

        private System.ComponentModel.IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private Label label1;
        private Label label2;
        private CheckBox cbShow;
        private TextBox tbName;
        private TextBox tbEmail;
        private ComboBox cbSignatures;
        private CheckBox cbDoChangeSignature;

        /// <summary>
        /// All three edit permissions default to true. A caller that wants to lock a field clears
        /// the flag after construction and before the form loads.
        /// </summary>
        public FormMailprofile()
        {
            InitializeComponent();
            allow_address_edit = true;
            allow_name_edit = true;
            allow_signature_edit = true;
        }
        private void FormMailprofile_Load(object sender, EventArgs e) {
            tbName.Text = profile.decorative_name;
            tbName.Enabled = allow_name_edit;
            tbEmail.Text = profile.emailaddress;
            tbEmail.Enabled = allow_address_edit;
            cbShow.Checked = profile.display_in_options;
            // With signature editing off, the method returns before the list is read. The stored
            // signature is then left as it is, because the OK handler only touches it while the
            // checkbox is enabled.
            if (!allow_signature_edit) {
                cbSignatures.Enabled = false;
                cbDoChangeSignature.Enabled = false;
                return;
            }
            String[] arr = Seldenix.Signature_Utilities.SignatureList();

            if (arr == null) {
                cbSignatures.Enabled = false;
                cbDoChangeSignature.Enabled = false;
                return;
            }
            this.cbSignatures.Items.AddRange(arr);
            // A non-empty stored signature ticks the checkbox. The combo starts at index 0 and,
            // when enabled, moves to the first entry whose text equals the stored signature. If
            // nothing matches, it stays on the first entry.
            cbDoChangeSignature.Checked = (profile.signature != "");
            cbSignatures.Enabled = cbDoChangeSignature.Checked;
            cbSignatures.SelectedIndex = 0;
            if (cbSignatures.Enabled) {
                for (int i = 0; i < cbSignatures.Items.Count; i++) {
                    if (cbSignatures.Items[i].ToString() == profile.signature) {
                        cbSignatures.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e) {
            profile.decorative_name = this.tbName.Text;
            profile.emailaddress = this.tbEmail.Text;
            profile.display_in_options = this.cbShow.Checked;
            // There are three outcomes: ticked stores the chosen entry; unticked but enabled
            // clears the signature to an empty string; disabled (no editing allowed or no list)
            // keeps the old value.
            if (this.cbDoChangeSignature.Checked) {
                profile.signature = this.cbSignatures.SelectedItem.ToString();
            }
            else if (this.cbDoChangeSignature.Enabled) profile.signature = "";       
        }

        /// <summary>
        /// Keeps the combo enabled only while the checkbox is ticked, matching the state set up in
        /// Load.
        /// </summary>
        private void cbDoChangeSignature_CheckedChanged(object sender, EventArgs e)
        {
            this.cbSignatures.Enabled = this.cbDoChangeSignature.Checked;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMailprofile));
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.cbShow = new CheckBox();
            this.tbName = new TextBox();
            this.tbEmail = new TextBox();
            this.cbSignatures = new ComboBox();
            this.cbDoChangeSignature = new CheckBox();
            this.SuspendLayout();
            // btnOK
            this.btnOK.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // btnCancel
            this.btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // cbShow
            resources.ApplyResources(this.cbShow, "cbShow");
            this.cbShow.Name = "cbShow";
            this.cbShow.UseVisualStyleBackColor = true;
            // tbName
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            // tbEmail
            resources.ApplyResources(this.tbEmail, "tbEmail");
            this.tbEmail.Name = "tbEmail";
            // cbSignatures
            this.cbSignatures.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSignatures.FormattingEnabled = true;
            resources.ApplyResources(this.cbSignatures, "cbSignatures");
            this.cbSignatures.Name = "cbSignatures";
            // cbDoChangeSignature
            resources.ApplyResources(this.cbDoChangeSignature, "cbDoChangeSignature");
            this.cbDoChangeSignature.Name = "cbDoChangeSignature";
            this.cbDoChangeSignature.UseVisualStyleBackColor = true;
            this.cbDoChangeSignature.CheckedChanged += new EventHandler(this.cbDoChangeSignature_CheckedChanged);
            // FormMailprofile
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.cbDoChangeSignature);
            this.Controls.Add(this.cbSignatures);
            this.Controls.Add(this.tbEmail);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.cbShow);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "FormMailprofile";
            this.Load += new EventHandler(this.FormMailprofile_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
