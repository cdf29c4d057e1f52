/*
 * A pane for an Outlook inspector. When it loads, it looks up the mail of the currently active
 * inspector and copies the text of its "Sent as" user property into the label beside the fixed
 * caption.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ChangeSender
{
  /// <summary>
  /// Read pane of a sent mail: shows the "Sent as" stamp that DoItemSend wrote on it.
  /// </summary>
  public class FormSentAs : AddinExpress.OL.ADXOlForm
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label lblSentas;

    public FormSentAs()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this.lblSentas = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(3, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(55, 20);
      this.label1.Text = "Sent as:";
      // 
      // lblSentas
      // 
      this.lblSentas.Location = new System.Drawing.Point(60, 8);
      this.lblSentas.Name = "lblSentas";
      this.lblSentas.Size = new System.Drawing.Size(400, 20);
      // 
      // FormSentAs
      // 
      this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
      this.ClientSize = new System.Drawing.Size(480, 30);
      this.Controls.Add(this.lblSentas);
      this.Controls.Add(this.label1);
      this.Name = "FormSentAs";
      this.Load += new System.EventHandler(this.FormSentAs_Load);
      this.ResumeLayout(false);
    }

    private void FormSentAs_Load(object sender, EventArgs e)
    {
      Outlook._Application outlook = OutlookAppObj as Outlook._Application;
      // With no Outlook object, no open inspector, an item that is not a mail, or no such
      // property, the label stays empty.
      if (outlook == null || outlook.ActiveInspector() == null)
        return;
      Outlook.MailItem mailitem = outlook.ActiveInspector().CurrentItem as Outlook.MailItem;
      if (mailitem == null)
        return;
      Outlook.UserProperty u = mailitem.UserProperties.Find("Sent as", Outlook.OlUserPropertyType.olText);
      if (u != null)
        lblSentas.Text = u.Value.ToString();
    }
  }
}
