/*
 * A user control for Outlook's options dialog: a caption and one button whose click opens
 * ConfigureForm modally, so the page itself holds no settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ChangeSender
{
  /// <summary>
  /// ChangeSender's page in Outlook's options; its button opens the options dialog.
  /// </summary>
  public class CSPropertyPage : UserControl
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnOptions;

    public CSPropertyPage()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this.btnOptions = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(12, 12);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(360, 40);
      this.label1.Text = "Profiles, fixed senders, signatures and the licence of ChangeSender:";
      // 
      // btnOptions
      // 
      this.btnOptions.Location = new System.Drawing.Point(12, 55);
      this.btnOptions.Name = "btnOptions";
      this.btnOptions.Size = new System.Drawing.Size(160, 23);
      this.btnOptions.Text = "ChangeSender options...";
      this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
      // 
      // CSPropertyPage
      // 
      this.Controls.Add(this.btnOptions);
      this.Controls.Add(this.label1);
      this.Name = "CSPropertyPage";
      this.Size = new System.Drawing.Size(400, 100);
      this.ResumeLayout(false);
    }

    private void btnOptions_Click(object sender, EventArgs e)
    {
      ConfigureForm f = new ConfigureForm();
      f.ShowDialog();
    }
  }
}
