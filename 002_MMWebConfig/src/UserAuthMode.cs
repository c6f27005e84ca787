using System;
using System.Windows.Forms;

namespace MMWebConfig
{
	/// <summary>
	/// Shows the end-user authentication mode that the Array Manager reports.
	/// </summary>
	public class UserAuthMode : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox modeTextBox;
		private System.Windows.Forms.CheckBox enableADCheckBox;
		private System.Windows.Forms.Button btnOK;

		public UserAuthMode(MMWebInterface.SpamManager spamManager, MMWebInterface.SSMAuthMode authMode, bool enableAD)
		{
			InitializeComponent();
			modeTextBox.Text = authMode.ToString();
			enableADCheckBox.Checked = enableAD;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.modeTextBox = new System.Windows.Forms.TextBox();
			this.enableADCheckBox = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 15);
			this.label1.TabIndex = 0;
			this.label1.Text = "Authentication mode:";
			// 
			// modeTextBox
			// 
			this.modeTextBox.Location = new System.Drawing.Point(136, 16);
			this.modeTextBox.Name = "modeTextBox";
			this.modeTextBox.ReadOnly = true;
			this.modeTextBox.Size = new System.Drawing.Size(160, 21);
			this.modeTextBox.TabIndex = 1;
			// 
			// enableADCheckBox
			// 
			this.enableADCheckBox.Enabled = false;
			this.enableADCheckBox.Location = new System.Drawing.Point(16, 48);
			this.enableADCheckBox.Name = "enableADCheckBox";
			this.enableADCheckBox.Size = new System.Drawing.Size(280, 16);
			this.enableADCheckBox.TabIndex = 2;
			this.enableADCheckBox.Text = "Active Directory enabled";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(120, 80);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// UserAuthMode
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(312, 116);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.modeTextBox);
			this.Controls.Add(this.enableADCheckBox);
			this.Controls.Add(this.btnOK);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserAuthMode";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "User Authentication Mode";
			this.ResumeLayout(false);
		}
	}
}
