/*
 * Adds a pane to an Outlook compose window that lets the user pick which configured mail profile a
 * message is sent as. The choice is stored in the message's "Send as" user property, and the
 * profile's signature can be put into the body. On load the pane reloads the add-in settings and
 * stays at zero height unless the add-in is enabled and licensed. It then fills the combo box from
 * the profiles and writes the resolved address back to the message. Picking an entry runs the
 * selection handler, which updates the property and inserts the signature, first through the
 * inspector's signatures popup and otherwise by editing HTMLBody between two named anchors. The
 * settings button opens ConfigureForm and then repeats the load-time refill.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Seldenix;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

using AddinExpress.MSO;

namespace ChangeSender
{
  public class FormSendAs : AddinExpress.OL.ADXOlForm
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox cbSendas;
    private System.Windows.Forms.Button SendAsProperties;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Instance field, so it serializes log calls made on one form only; each FormSendAs instance
    /// locks its own object.
    /// </summary>
    private Object fileLock = new Object();

    //-------------------------------------------------------------

    public void log(String Comment)
    {
      // Appends a timestamped line to ChangeSenderFormSendAs.log in the user's roaming
      // application-data folder. The file is kept to at most loglimit lines by rewriting it on
      // every call: the current file is renamed to .old, a fresh empty file is created, the tail
      // of .old is copied over, and the new entry is appended.
      const String logfilename = "\\ChangeSenderFormSendAs.log";
      const int loglimit = 1000;

      // An IOException from any step is swallowed so logging cannot stop the pane; other
      // exceptions still propagate, after the finally releases the lock.
      try
      {
        System.Threading.Monitor.Enter(fileLock);

        String folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        String filename = folder + logfilename;
        String oldfilename = filename + ".old";

        if (!System.IO.Directory.Exists(folder))
          System.IO.Directory.CreateDirectory(folder);
        // Creates an empty log on first use so the Move below always has a source file.
        if (!System.IO.File.Exists(filename))
        {
          System.IO.File.CreateText(filename).Close();
        }

        if (System.IO.File.Exists(oldfilename))
          System.IO.File.Delete(oldfilename);

        // After this rename the live log is empty until the copy loop refills it, so the .old file
        // is the only source for the kept lines.
        System.IO.File.Move(filename, oldfilename);
        System.IO.File.CreateText(filename).Close();

        // How many lines?
        int linecount = 0;
        System.IO.StreamReader sr = new System.IO.StreamReader(oldfilename);
        try
        {
          while (sr.ReadLine() != null)
            linecount++;
        }
        finally
        {
          if (sr != null)
            sr.Dispose();
        }

        System.IO.StreamWriter wr = System.IO.File.AppendText(filename);
        try
        {

          int line = 0;
          String theline;
          System.IO.StreamReader sr2 = new System.IO.StreamReader(oldfilename);
          try
          {
            while ((theline = sr2.ReadLine()) != null)
            {
              // Keeps lines whose zero-based index is greater than linecount - loglimit. For
              // example, with 1500 old lines, indexes 501 to 1499 are kept (999 lines), and the
              // new entry makes 1000. With fewer than 1000 lines, every line is kept.
              if (line > (linecount - loglimit))
              {
                wr.WriteLine(theline);
              }
              line++;
            }
          }
          finally
          {
            if (sr2 != null)
              sr2.Dispose();
          }
          // The old copy is removed before the new entry is written, so only the trimmed file
          // remains.
          System.IO.File.Delete(oldfilename);

          wr.WriteLine(DateTime.Now.ToString() + ":" + Comment);
          wr.Flush();
          wr.Close();
        }
        finally
        {
          if (wr != null)
            wr.Dispose();
        }
      }
      catch (System.IO.IOException)
      {
      }
      finally
      {
        System.Threading.Monitor.Exit(fileLock);
      }
    }

    //-------------------------------------------------------------

    public FormSendAs()
    {
      InitializeComponent();

      // Logs at construction, before Load runs.
      log("formsendas");
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Designer-generated layout; it also wires the SelectedIndexChanged, Click and Load handlers
    /// that drive the pane.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSendAs));
      this.label1 = new System.Windows.Forms.Label();
      this.cbSendas = new System.Windows.Forms.ComboBox();
      this.SendAsProperties = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AccessibleDescription = null;
      this.label1.AccessibleName = null;
      resources.ApplyResources(this.label1, "label1");
      this.label1.Font = null;
      this.label1.Name = "label1";
      this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
      // 
      // cbSendas
      // 
      this.cbSendas.AccessibleDescription = null;
      this.cbSendas.AccessibleName = null;
      resources.ApplyResources(this.cbSendas, "cbSendas");
      this.cbSendas.BackgroundImage = null;
      this.cbSendas.Font = null;
      this.cbSendas.FormattingEnabled = true;
      this.cbSendas.Name = "cbSendas";
      this.toolTip1.SetToolTip(this.cbSendas, resources.GetString("cbSendas.ToolTip"));
      this.cbSendas.SelectedIndexChanged += new System.EventHandler(this.cbSendas_SelectedIndexChanged);
      // 
      // SendAsProperties
      // 
      this.SendAsProperties.AccessibleDescription = null;
      this.SendAsProperties.AccessibleName = null;
      resources.ApplyResources(this.SendAsProperties, "SendAsProperties");
      this.SendAsProperties.BackgroundImage = null;
      this.SendAsProperties.Font = null;
      this.SendAsProperties.ForeColor = System.Drawing.SystemColors.ActiveCaption;
      this.SendAsProperties.Name = "SendAsProperties";
      this.toolTip1.SetToolTip(this.SendAsProperties, resources.GetString("SendAsProperties.ToolTip"));
      this.SendAsProperties.UseVisualStyleBackColor = true;
      this.SendAsProperties.Click += new System.EventHandler(this.SendAsProperties_Click);
      // 
      // FormSendAs
      // 
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
      this.BackgroundImage = null;
      this.Controls.Add(this.SendAsProperties);
      this.Controls.Add(this.cbSendas);
      this.Controls.Add(this.label1);
      this.Name = "FormSendAs";
      this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.Load += new System.EventHandler(this.FormSendAs_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    //-------------------------------------------------------------

    private String Fill_Listbox(String SendAs)
    {
      // Rebuilds the combo box from the settings profiles and returns the address that ends up
      // selected. That is the given address when it matched a profile, otherwise the first
      // displayed profile's address, or the input unchanged when the list stays empty.
      log("filllistbox");
      cbSendas.Items.Clear();
      cbSendas.SelectedItem = null;
      foreach (cMailprofile profil in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
      {
        // A profile hidden from the options is still listed when it is the saved sender, so a
        // stored hidden address stays visible and selected.
        if (profil.display_in_options || (profil.emailaddress == SendAs))
        {
          int no = cbSendas.Items.Add(profil.combined_string());
          // Assigning SelectedItem changes the selected index, which raises SelectedIndexChanged.
          // Filling the list can therefore run cbSendas_SelectedIndexChanged, including its
          // signature insertion.
          if (profil.emailaddress == SendAs)
            cbSendas.SelectedItem = cbSendas.Items[no];
        }
      }
      // Falls back to the first item when nothing matched, and returns that profile's address.
      if (cbSendas.SelectedItem == null && cbSendas.Items.Count > 0)
      {
        cbSendas.SelectedItem = cbSendas.Items[0];
        // Items[0] is the first displayed profile, because hidden profiles are skipped when the
        // list is filled.
        foreach (cMailprofile p in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
          if (p.display_in_options) { SendAs = p.emailaddress; break; }
      }
      cbSendas.Refresh();
      return SendAs;
    }

    private void FormSendAs_Load(object sender, EventArgs e)
    {
      log("formsendas/load");
      // Zero height keeps the pane invisible on every early return below; it only grows to 42 once
      // all checks pass.
      this.Height = 0;

      // Without an Outlook application object nothing is filled and the pane stays collapsed.
      Outlook._Application outlook = OutlookAppObj as Outlook._Application;
      if (outlook == null)
        return;

      log("app not null");

      (ADXAddinModule.CurrentInstance as ChangeSender.AddinModule).Settings.LoadSettings(false);

      // Settings were reloaded from storage just above, so these flags reflect the current
      // configuration. A disabled add-in or an invalid licence leaves the combo box disabled and
      // the pane at zero height.
      if ((ADXAddinModule.CurrentInstance as ChangeSender.AddinModule).Settings.Disable_Addin)
      {
        cbSendas.Enabled = false;
        return;
      }
      if (!(ADXAddinModule.CurrentInstance as ChangeSender.AddinModule).License.Is_valid())
      {
        cbSendas.Enabled = false;
        return;
      }

      // Licence and addin are OK, we are going to appear:

      this.Height = 42;
      // Re-enabled here because an earlier check may have disabled it.
      cbSendas.Enabled = true;

      // The inspector this pane sits in; ActiveInspector can be another one, or null while the
      // compose window is still opening, and then the first open inspector is used instead.
      Outlook._Inspector inspector = (InspectorObj as Outlook._Inspector) ?? outlook.ActiveInspector();
      // Inspectors.Item is one-based, so Item(1) is the first open inspector.
      if (inspector == null)
        if (outlook.Inspectors.Count > 0)
          inspector = outlook.Inspectors.Item(1);
      if (inspector != null && inspector.CurrentItem != null)
      {
        object item = inspector.CurrentItem;
        // Items that are not MailItem are left alone, and the list is not filled for them; the
        // else below only covers a missing inspector or item.
        if (item is Outlook.MailItem)
        {
          Outlook.MailItem mailitem = item as Outlook.MailItem;

          string savedSendAs = "";
          // An empty string stands for "no saved sender", which makes Fill_Listbox fall back to
          // the first displayed profile.
          Outlook.UserProperty u = mailitem.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
          if (u != null)
            savedSendAs = u.Value.ToString();

          savedSendAs = Fill_Listbox(savedSendAs);

          u = mailitem.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
          // Looked up again because the selection events raised while filling may already have
          // added the property.
          if (u == null)
            mailitem.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true,
                Outlook.OlUserPropertyType.olText);
          // Writes back the value read before filling, so the stored address stays unchanged when
          // the pane is opened; when it matched no profile, the first shown profile's address.
          mailitem.UserProperties.Item("Send as").Value = savedSendAs;
        }
      }
      else
        Fill_Listbox("");
      // The button's tooltip is its own caption.
      toolTip1.SetToolTip(SendAsProperties, SendAsProperties.Text);
    }

    //-------------------------------------------------------------

    #region Insert the signature

    private void cbSendas_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Runs for every selection change, including the ones Fill_Listbox causes while loading. It
      // maps the chosen text back to a profile, stores that profile's address in "Send as" and,
      // when autoselect_signatures is on, inserts the profile's signature.
      log("selectedindexchanged");

      Outlook._Application outlook = OutlookAppObj as Outlook._Application;
      // Same inspector resolution as in Load: the pane's own inspector, then the active one, then
      // the first open one.
      Outlook._Inspector inspector = (InspectorObj as Outlook._Inspector) ?? outlook.ActiveInspector();
      if (inspector == null)
        if (outlook.Inspectors.Count > 0)
          inspector = outlook.Inspectors.Item(1);
      if (inspector != null)
      {
        if (inspector.CurrentItem != null)
        {
          log("got current item");
          object item = inspector.CurrentItem;
          if (item is Outlook.MailItem)
          {
            log("item is mail");
            // If no profile's combined_string matches the displayed text, the text itself is
            // stored as the sender and no signature is inserted.
            String sendas = cbSendas.SelectedItem.ToString();
            String signature_name = "";

            foreach (cMailprofile profil in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
            {
              if (cbSendas.SelectedItem.ToString() == profil.combined_string())
              {
                sendas = profil.emailaddress;
                signature_name = profil.signature;
                break;
              }
            }
            Outlook.MailItem mailitem = item as Outlook.MailItem;
            Outlook.UserProperty u = mailitem.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
            // A failure while writing the property is ignored; signature handling still runs.
            try
            {
              if (u == null)
                mailitem.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true,
                    Outlook.OlUserPropertyType.olText);
              mailitem.UserProperties.Item("Send as").Value = sendas;
            }
            catch
            {
            }

            if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.autoselect_signatures)
            {
              // The inspector's own signature command is tried first. The HTML splicing below runs
              // only when that button could not be found or pressed.
              if (signature_name != "")
                if (!InsertSignature_by_pressing_Word_buttons(signature_name, inspector))
                {

                  // the inserted signature needs to fit after the last signature.
                  string signature = Signature_Utilities.ReadSignature(signature_name);
                  if ((signature != null) && (signature != ""))
                  {

                    // Both tests need a position greater than 0, so a tag at the very start of
                    // either string does not count. When the test passes, only the inner body
                    // markup of the signature file is kept.
                    if (signature.ToLower().IndexOf("<body") > 0
                      && mailitem.HTMLBody.ToLower().IndexOf("</body") > 0)
                    {
                      // For example, "<html><body lang=EN>SIG</body>" becomes "<body
                      // lang=EN>SIG</body>", then "SIG</body>", then "SIG".
                      signature = signature.Substring(signature.ToLower().IndexOf("<body"));
                      while (signature.Length > 1 && signature.Substring(0, 1) != ">")
                        signature = signature.Substring(1);
                      if (signature.Length > 1)
                        signature = signature.Substring(1);
                      signature = signature.Substring(0, signature.ToLower().IndexOf("</body"));
                    }

                    // The two anchors mark a signature this pane inserted earlier; when both are
                    // present, that block is replaced instead of adding a second one.
                    if (mailitem.HTMLBody.ToLower().IndexOf("<a name=\"_cssigs\"></a>") > 0
                      && mailitem.HTMLBody.ToLower().IndexOf("<a name=\"_cssige\"></a>") > 0)
                    {
                      // Walks back from the start anchor to the nearest "<p " so the whole
                      // paragraph holding the anchor is replaced. If none is found before index 0,
                      // the cut starts at the anchor itself.
                      int pos = mailitem.HTMLBody.ToLower().IndexOf("<a name=\"_cssigs\"></a>");
                      while (mailitem.HTMLBody.ToLower().Substring(pos, 3) != "<p "
                          && pos > 0)
                        pos--;
                      if (pos == 0)
                        pos = mailitem.HTMLBody.ToLower().IndexOf("<a name=\"_cssigs\"></a>");
                      // body_before_sig ends where the old start paragraph began. body_after_sig
                      // starts right after the end anchor, so it begins with the rest of that
                      // anchor's paragraph, such as "</p>".
                      String body_before_sig = mailitem.HTMLBody.Substring(0, pos);
                      String body_after_sig = mailitem.HTMLBody.Substring(
                          mailitem.HTMLBody.ToLower().IndexOf("<a name=\"_cssige\"></a>")
                          + "<a name=\"_cssige\"></a>".Length);

                      // Same backward walk for the end anchor, falling back to the anchor position
                      // when no "<p " precedes it.
                      int end_ = mailitem.HTMLBody.ToLower().IndexOf("<a name=\"_cssige\"></a>");
                      int beginning_ = end_;
                      while (mailitem.HTMLBody.ToLower().Substring(beginning_, 3) != "<p "
                          && beginning_ > 0)
                        beginning_--;
                      if (beginning_ == 0)
                        beginning_ = end_;
                      // end_paragraph is the text from the paragraph containing the end anchor up to
                      // that anchor; it is kept after the new end marker.
                      String end_paragraph = mailitem.HTMLBody.Substring(beginning_, end_ - beginning_);

                      // Because body_after_sig begins inside the end anchor's paragraph,
                      // end_paragraph restores that paragraph's opening tag, for example "<p
                      // class=MsoNormal>" followed by "</p>".
                      mailitem.HTMLBody =
                        body_before_sig
                        + "<p class=MsoNormal><a name=\"_cssigs\"></a>&nbsp;</p>"
                        + signature
                        + "<p class=MsoNormal><a name=\"_cssige\"></a></p>"
                        + end_paragraph
                        + body_after_sig
                        ;
                    }

                    else if (mailitem.HTMLBody.ToLower().IndexOf("</body>") > 0)
                    {
                      // This search is case-sensitive, unlike the "</body>" test above, and needs
                      // a position greater than 0.
                      int begin = mailitem.HTMLBody.IndexOf("<body");
                      if (begin > 0)
                      {
                        while (mailitem.HTMLBody.Substring(begin, 1) != ">")
                          begin++;
                        begin++;

                        // The signature goes just inside the first <div> after the body tag. For
                        // example, in "<body lang=EN><div class=WordSection1><p>", it is inserted
                        // after "<div class=WordSection1>".
                        int end = mailitem.HTMLBody.IndexOf("<div", begin);

                        // Without a <div>, the signature is inserted directly after the body tag's
                        // ">".
                        if (end < 0)
                        {
                          end = begin;
                        }
                        else
                        {
                          while (mailitem.HTMLBody.Substring(end, 1) != ">")
                            end++;
                          end++;
                        }

                        String before_string = mailitem.HTMLBody.Substring(0, end);
                        String after_string = mailitem.HTMLBody.Substring(end);

                        // The signature goes between the anchors that the replace branch above
                        // looks for, so choosing another profile replaces it.
                        mailitem.HTMLBody =
                            before_string
                            + "<p class=MsoNormal><a name=\"_cssigs\"></a>&nbsp;</p>"
                            + signature
                            + "<p class=MsoNormal><a name=\"_cssige\"></a></p>"
                            + after_string
                        ;
                      }
                    }
                  }
                }
            }
          }
        }
      }
    }

    /// <summary>
    /// Looks through the inspector's command bars for popup controls, opens the one with Id 5608
    /// and executes the first button whose caption equals name exactly. Returns true only when a
    /// button was executed; any exception, or no matching control or caption, gives false.
    /// </summary>
    private bool InsertSignature_by_pressing_Word_buttons(String name, Outlook._Inspector Inspector)
    {
      try
      {
        Office.CommandBarControls controls =
            (Inspector.CommandBars as Office._CommandBars).FindControls(
            Office.MsoControlType.msoControlButtonPopup,
            null, null, null);
        foreach (Office.CommandBarControl control in controls)
        {
          if (control.Id == 5608) //Signatures popup
          {
            Office.CommandBarPopup signatures_popup = (Office.CommandBarPopup)control;
            foreach (Office.CommandBarButton b in signatures_popup.Controls)
            {
              if (b.Caption == name)
              {
                b.Execute();
                return true;
              }
            }
            // Only the first matching popup is searched; if it has no such caption, the loop ends
            // without checking other controls.
            break;
          }
        }
      }
      catch
      {
      }
      return false;
    }
    #endregion

    /// <summary>
    /// Shows ConfigureForm modally, then refreshes the combo box and the message's "Send as"
    /// property the same way Load does. Unlike Load, it does not call LoadSettings or change the
    /// pane's height.
    /// </summary>
    private void SendAsProperties_Click(object sender, EventArgs e)
    {
      ConfigureForm f2 = new ConfigureForm();
      f2.ShowDialog();

      Outlook._Application outlook = OutlookAppObj as Outlook._Application;
      if (outlook == null)
        return;

      // Returns without refreshing when no inspector can be found.
      Outlook._Inspector inspector = (InspectorObj as Outlook._Inspector) ?? outlook.ActiveInspector();
      if (inspector == null)
        if (outlook.Inspectors.Count > 0)
          inspector = outlook.Inspectors.Item(1);
      if (inspector == null)
        return;

      // After configuration the add-in may now be disabled or unlicensed; either case disables the
      // combo box and skips the refill.
      if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin)
      {
        cbSendas.Enabled = false;
        return;
      }
      if (!(ADXAddinModule.CurrentInstance as AddinModule).License.Is_valid())
      {
        cbSendas.Enabled = false;
        return;
      }
      // Licence and addin are OK.

      if (inspector.CurrentItem != null)
      {
        object item = inspector.CurrentItem;
        if (item is Outlook.MailItem)
        {
          Outlook.MailItem mailitem = item as Outlook.MailItem;

          string savedSendAs = "";
          Outlook.UserProperty u = mailitem.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
          if (u != null)
            savedSendAs = u.Value.ToString();

          // Refills the list so profiles added or changed in the dialog appear, then stores the
          // resolved address as in Load.
          savedSendAs = Fill_Listbox(savedSendAs);

          u = mailitem.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
          if (u == null)
            mailitem.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true,
                Outlook.OlUserPropertyType.olText);
          mailitem.UserProperties.Item("Send as").Value = savedSendAs;
        }
      }
    }

  }
}
