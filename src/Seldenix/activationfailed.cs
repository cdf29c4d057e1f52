/*
 * A modal form whose caller sets url before showing it. The address appears read-only so it can be
 * copied, and after OK the caller reads retcode, the typed code with surrounding spaces trimmed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seldenix {
    /// <summary>
    /// The activation did not go through: shows the activation URL to open by hand and takes the
    /// activation code that page gives. OK hands that code back in retcode.
    /// </summary>
    public class activationfailed : Form {
        private Label label1;
        private TextBox tbUrl;
        private Label label2;
        private TextBox tbRetcode;
        private Button btnOK;
        private Button btnCancel;

        public activationfailed() {
            InitializeComponent();
        }

        public string url {
            get { return tbUrl.Text; }
            set { tbUrl.Text = value; }
        }
        public string retcode {
            get { return tbRetcode.Text.Trim(); }
        }

        private void InitializeComponent() {
            this.label1 = new Label();
            this.tbUrl = new TextBox();
            this.label2 = new Label();
            this.tbRetcode = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // label1
            this.label1.Location = new Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(460, 40);
            this.label1.Text = "The licence could not be activated. Open this address in a web browser to activate it there:";
            // tbUrl
            this.tbUrl.Location = new Point(12, 55);
            this.tbUrl.Name = "tbUrl";
            this.tbUrl.ReadOnly = true;
            this.tbUrl.Size = new Size(460, 20);
            // label2
            this.label2.Location = new Point(12, 88);
            this.label2.Name = "label2";
            this.label2.Size = new Size(150, 20);
            this.label2.Text = "Activation code:";
            // tbRetcode
            this.tbRetcode.Location = new Point(168, 85);
            this.tbRetcode.Name = "tbRetcode";
            this.tbRetcode.Size = new Size(304, 20);
            // btnOK
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(316, 120);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // btnCancel
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(397, 120);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // activationfailed
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(484, 155);
            this.Controls.AddRange(new Control[] { this.label1, this.tbUrl, this.label2, this.tbRetcode, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Activation failed";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
