/*
 * A modal form with three text boxes. The caller reads their values after ShowDialog through
 * read-only properties that trim surrounding spaces. Activate, or Enter, returns OK, and Cancel or
 * Escape returns Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seldenix {
    /// <summary>Asks for the licence code, the licensee and the e-mail address to activate with.</summary>
    public class activatelicense : Form {
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox tbLicensecode;
        private TextBox tbLicensee;
        private TextBox tbEmail;
        private Button btnOK;
        private Button btnCancel;

        public activatelicense() {
            InitializeComponent();
        }

        public string Licensecode {
            get { return tbLicensecode.Text.Trim(); }
        }
        public string Licensee {
            get { return tbLicensee.Text.Trim(); }
        }
        public string Email {
            get { return tbEmail.Text.Trim(); }
        }

        private void InitializeComponent() {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.tbLicensecode = new TextBox();
            this.tbLicensee = new TextBox();
            this.tbEmail = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // label1
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(100, 20);
            this.label1.Text = "Licence code:";
            // label2
            this.label2.Location = new Point(12, 45);
            this.label2.Name = "label2";
            this.label2.Size = new Size(100, 20);
            this.label2.Text = "Licensee:";
            // label3
            this.label3.Location = new Point(12, 75);
            this.label3.Name = "label3";
            this.label3.Size = new Size(100, 20);
            this.label3.Text = "E-mail:";
            // tbLicensecode
            this.tbLicensecode.Location = new Point(118, 12);
            this.tbLicensecode.Name = "tbLicensecode";
            this.tbLicensecode.Size = new Size(254, 20);
            // tbLicensee
            this.tbLicensee.Location = new Point(118, 42);
            this.tbLicensee.Name = "tbLicensee";
            this.tbLicensee.Size = new Size(254, 20);
            // tbEmail
            this.tbEmail.Location = new Point(118, 72);
            this.tbEmail.Name = "tbEmail";
            this.tbEmail.Size = new Size(254, 20);
            // btnOK
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(216, 108);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "Activate";
            // btnCancel
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 108);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // activatelicense
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 143);
            this.Controls.AddRange(new Control[] { this.label1, this.label2, this.label3, this.tbLicensecode, this.tbLicensee, this.tbEmail, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Enter licence";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
