/*
 * A fixed-size, centred dialog with a message label and an OK button. The subclasses here only
 * pass a caption and a text to the constructor, and activatingform also hides the control box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seldenix {
    /// <summary>A message and an OK button; the dialogs that only inform the user derive from it.</summary>
    public class InfoForm : Form {
        public Label label1;
        private Button btnOK;

        public InfoForm(string caption, string text) {
            // InitializeComponent has to run first, because it creates label1, which receives the
            // text.
            InitializeComponent();
            this.Text = caption;
            this.label1.Text = text;
        }

        private void InitializeComponent() {
            this.label1 = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // label1
            this.label1.Location = new Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(360, 80);
            // btnOK
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(297, 100);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // InfoForm
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 135);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }

    public class TrialExpiresIn5Days : InfoForm {
        public TrialExpiresIn5Days()
            : base("Trial period", "Your trial period ends in 5 days or less. Please buy a licence and enter it in the options to go on using the software afterwards.") {
        }
    }

    /// <summary>Shown while the activation request runs; the caller closes it.</summary>
    public class activatingform : InfoForm {
        public activatingform()
            : base("Activation", "Activating the licence, please wait...") {
            // Without the control box there is no title-bar close button, so the form stays until
            // code closes it.
            this.ControlBox = false;
        }
    }
}
