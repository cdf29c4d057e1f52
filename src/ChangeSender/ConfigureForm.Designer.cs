namespace ChangeSender
{
	partial class ConfigureForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureForm));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.licensestate = new System.Windows.Forms.Label();
			this.btnEnterlicense = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cbFixedSenderNewEmail = new System.Windows.Forms.ComboBox();
			this.cbFixedSender = new System.Windows.Forms.ComboBox();
			this.rbAutoOrFixedAddress = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnLoadConfig = new System.Windows.Forms.Button();
			this.cbProfiles = new System.Windows.Forms.ListBox();
			this.btnRemove = new System.Windows.Forms.Button();
			this.bAdd = new System.Windows.Forms.Button();
			this.bEdit = new System.Windows.Forms.Button();
			this.bMoveup = new System.Windows.Forms.Button();
			this.bMovedown = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.cbSignatures = new System.Windows.Forms.CheckBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.bDisableAddin = new System.Windows.Forms.CheckBox();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.licensestate);
			this.groupBox3.Controls.Add(this.btnEnterlicense);
			this.groupBox3.Controls.Add(this.label1);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// licensestate
			// 
			resources.ApplyResources(this.licensestate, "licensestate");
			this.licensestate.Name = "licensestate";
			// 
			// btnEnterlicense
			// 
			this.btnEnterlicense.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.btnEnterlicense, "btnEnterlicense");
			this.btnEnterlicense.Name = "btnEnterlicense";
			this.btnEnterlicense.UseVisualStyleBackColor = true;
			this.btnEnterlicense.Click += new System.EventHandler(this.btnEnterlicense_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.cbFixedSenderNewEmail);
			this.groupBox1.Controls.Add(this.cbFixedSender);
			this.groupBox1.Controls.Add(this.rbAutoOrFixedAddress);
			this.groupBox1.Controls.Add(this.radioButton2);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cbFixedSenderNewEmail
			// 
			this.cbFixedSenderNewEmail.FormattingEnabled = true;
			resources.ApplyResources(this.cbFixedSenderNewEmail, "cbFixedSenderNewEmail");
			this.cbFixedSenderNewEmail.Name = "cbFixedSenderNewEmail";
			// 
			// cbFixedSender
			// 
			this.cbFixedSender.FormattingEnabled = true;
			resources.ApplyResources(this.cbFixedSender, "cbFixedSender");
			this.cbFixedSender.Name = "cbFixedSender";
			// 
			// rbAutoOrFixedAddress
			// 
			resources.ApplyResources(this.rbAutoOrFixedAddress, "rbAutoOrFixedAddress");
			this.rbAutoOrFixedAddress.Name = "rbAutoOrFixedAddress";
			this.rbAutoOrFixedAddress.TabStop = true;
			this.rbAutoOrFixedAddress.UseVisualStyleBackColor = true;
			this.rbAutoOrFixedAddress.CheckedChanged += new System.EventHandler(this.rbAutoOrFixedAddress_CheckedChanged);
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.TabStop = true;
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnLoadConfig);
			this.groupBox2.Controls.Add(this.cbProfiles);
			this.groupBox2.Controls.Add(this.btnRemove);
			this.groupBox2.Controls.Add(this.bAdd);
			this.groupBox2.Controls.Add(this.bEdit);
			this.groupBox2.Controls.Add(this.bMoveup);
			this.groupBox2.Controls.Add(this.bMovedown);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// btnLoadConfig
			// 
			resources.ApplyResources(this.btnLoadConfig, "btnLoadConfig");
			this.btnLoadConfig.Name = "btnLoadConfig";
			this.btnLoadConfig.UseVisualStyleBackColor = true;
			this.btnLoadConfig.Click += new System.EventHandler(this.btnLoadConfig_Click);
			// 
			// cbProfiles
			// 
			this.cbProfiles.FormattingEnabled = true;
			resources.ApplyResources(this.cbProfiles, "cbProfiles");
			this.cbProfiles.Name = "cbProfiles";
			this.cbProfiles.SelectedIndexChanged += new System.EventHandler(this.cbProfiles_SelectedIndexChanged);
			this.cbProfiles.DoubleClick += new System.EventHandler(this.cbProfiles_DoubleClick);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// bAdd
			// 
			resources.ApplyResources(this.bAdd, "bAdd");
			this.bAdd.Name = "bAdd";
			this.bAdd.UseVisualStyleBackColor = true;
			this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
			// 
			// bEdit
			// 
			this.bEdit.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.bEdit, "bEdit");
			this.bEdit.Name = "bEdit";
			this.bEdit.UseVisualStyleBackColor = true;
			this.bEdit.Click += new System.EventHandler(this.bEdit_Click);
			// 
			// bMoveup
			// 
			this.bMoveup.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.bMoveup, "bMoveup");
			this.bMoveup.Name = "bMoveup";
			this.bMoveup.UseVisualStyleBackColor = true;
			this.bMoveup.Click += new System.EventHandler(this.bMoveup_Click);
			// 
			// bMovedown
			// 
			this.bMovedown.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.bMovedown, "bMovedown");
			this.bMovedown.Name = "bMovedown";
			this.bMovedown.UseVisualStyleBackColor = true;
			this.bMovedown.Click += new System.EventHandler(this.bMovedown_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.OK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.cbSignatures);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// cbSignatures
			// 
			resources.ApplyResources(this.cbSignatures, "cbSignatures");
			this.cbSignatures.Name = "cbSignatures";
			this.cbSignatures.UseVisualStyleBackColor = true;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.bDisableAddin);
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// bDisableAddin
			// 
			resources.ApplyResources(this.bDisableAddin, "bDisableAddin");
			this.bDisableAddin.Name = "bDisableAddin";
			this.bDisableAddin.UseVisualStyleBackColor = true;
			// 
			// ConfigureForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Name = "ConfigureForm";
			this.Load += new System.EventHandler(this.ConfigureForm_Load);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label licensestate;
		private System.Windows.Forms.Button btnEnterlicense;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox cbFixedSender;
		private System.Windows.Forms.RadioButton rbAutoOrFixedAddress;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button bAdd;
		private System.Windows.Forms.Button bEdit;
		private System.Windows.Forms.Button bMoveup;
		private System.Windows.Forms.Button bMovedown;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ListBox cbProfiles;
		private System.Windows.Forms.Button btnLoadConfig;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox cbSignatures;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cbFixedSenderNewEmail;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.CheckBox bDisableAddin;
	}
}
