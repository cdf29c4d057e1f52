/*
 * A modal notice with one label and an OK button. The label text and all layout come from the
 * form's resource file. OK closes the dialog with DialogResult.OK, and Enter does the same because
 * it is the accept button.
 */
using Base26Calculations;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.DirectoryServices;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Drawing.Imaging;
using WF = System.Windows.Forms;
using System.Net.NetworkInformation;

namespace ChangeSender {
    public class FormEmailAlreadyExists : Form {
        private IContainer components;
        private Label label1;
        private Button btnOK;

        public FormEmailAlreadyExists() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The control box is off, so the OK button is the only way shown to dismiss the dialog.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormEmailAlreadyExists));
            this.label1 = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // label1
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // btnOK
            this.btnOK.AccessibleDescription = null;
            this.btnOK.AccessibleName = null;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackgroundImage = null;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Font = null;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // FormEmailAlreadyExists
            this.AcceptButton = this.btnOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.ControlBox = false;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.Font = null;
            this.Name = "FormEmailAlreadyExists";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
