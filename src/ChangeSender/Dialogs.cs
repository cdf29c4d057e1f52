/*
 * Declares the add-in's plain message dialogs and the dialog that asks for the administrator's
 * configuration. WelcomeForm, TrialExpiredForm and AboutBox only hand a caption and a text to
 * InfoForm, which supplies the label and the OK button. FormNeedCFG never creates currentconfig,
 * so the caller must assign it before ShowDialog. A failed import leaves the dialog open with an
 * explanation, and Cancel or Escape ends it with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Seldenix;
using ChangeSenderAdminConfig;

namespace ChangeSender
{
    /// <summary>Shown once per user, at the first start.</summary>
    public class WelcomeForm : InfoForm
    {
        public WelcomeForm()
            : base("ChangeSender", "Welcome to ChangeSender. Choose the address you send as in the pane above each new mail; replies get the address the original mail was sent to. The options are in that pane and in Outlook's options.")
        {
        }
    }

    public class TrialExpiredForm : InfoForm
    {
        public TrialExpiredForm()
            : base("ChangeSender", "Your ChangeSender trial period has expired, or the licence is no longer valid. Please enter a licence in the ChangeSender options to go on using it.")
        {
        }
    }

    public class AboutBox : InfoForm
    {
        /// <summary>
        /// The version in the text comes from the assembly that holds AboutBox, in Version's dotted
        /// form.
        /// </summary>
        public AboutBox()
            : base("About ChangeSender", "ChangeSender " + typeof(AboutBox).Assembly.GetName().Version + "\r\n\r\nSend your mail as one of your addresses.")
        {
        }
    }

    /// <summary>
    /// Asks for the administrator's configuration file. Load fills currentconfig from the chosen
    /// .cfg; the dialog closes with OK only when that worked.
    /// </summary>
    public class FormNeedCFG : Form
    {
        public cChangeSenderAdminConfig currentconfig;
        private Label label1;
        private Button btnLoad;
        private Button btnCancel;

        public FormNeedCFG()
        {
            InitializeComponent();
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = "cfg files (*.cfg)|*.cfg";
            if (fd.ShowDialog() == DialogResult.OK)
            {
                if (currentconfig.Import_from_Cfg(fd.FileName))
                {
                    // Setting DialogResult on a modal form closes it and makes ShowDialog return
                    // OK to the caller.
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    label1.Text = fd.FileName + " is no ChangeSender configuration. Please choose another file.";
                }
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.btnLoad = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // label1
            this.label1.Location = new Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(360, 60);
            this.label1.Text = "ChangeSender has no configuration yet. Please load the configuration file (.cfg) your administrator gave you.";
            // btnLoad
            this.btnLoad.Location = new Point(166, 80);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new Size(125, 23);
            this.btnLoad.Text = "Load configuration...";
            this.btnLoad.Click += new EventHandler(this.btnLoad_Click);
            // btnCancel
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // FormNeedCFG
            this.AcceptButton = this.btnLoad;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 115);
            this.Controls.AddRange(new Control[] { this.label1, this.btnLoad, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ChangeSender configuration";
            this.ResumeLayout(false);
        }
    }
}
