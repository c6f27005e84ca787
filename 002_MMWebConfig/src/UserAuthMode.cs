/*
 * A fixed dialog that shows the authentication mode and Active Directory flag its caller passes
 * in, and on OK sends the chosen pair to the spam manager. It closes with OK only when that call
 * succeeds; otherwise the manager's error message is shown and the dialog stays open.
 */
using System;
using System.Windows.Forms;

namespace MMWebConfig
{
	/// <summary>
	/// Shows the end-user authentication mode that the Array Manager reports and sets it there.
	/// </summary>
	public class UserAuthMode : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox modeComboBox;
		private System.Windows.Forms.CheckBox enableADCheckBox;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private MMWebInterface.SpamManager spamManager;

		public UserAuthMode(MMWebInterface.SpamManager spamManager, MMWebInterface.SSMAuthMode authMode, bool enableAD)
		{
			InitializeComponent();
			this.spamManager = spamManager;
			// The modes SpamSelfMgmt saves: Combined as Forms, the others as Windows; LoginBy is "not chosen".
			modeComboBox.Items.AddRange(new object[] { MMWebInterface.SSMAuthMode.Combined, MMWebInterface.SSMAuthMode.ssmAuthNTLM });
			// An authMode that is not one of the two listed items leaves nothing selected, so OK
			// then asks for a choice.
			modeComboBox.SelectedItem = authMode;
			enableADCheckBox.Checked = enableAD;
		}

		/// <summary>
		/// The OK button has no DialogResult of its own, so only the success branch closes the
		/// dialog.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if(modeComboBox.SelectedItem == null)
				MessageBox.Show(this, "Please choose a user authentication mode.", this.Text);
			else if(!spamManager.SetAuthenticationMode((MMWebInterface.SSMAuthMode)modeComboBox.SelectedItem, enableADCheckBox.Checked))
				MessageBox.Show(this, spamManager.ErrorMsg, MarshalTabBase.CONFIG_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else
				this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.modeComboBox = new System.Windows.Forms.ComboBox();
			this.enableADCheckBox = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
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
			// modeComboBox
			// 
			this.modeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.modeComboBox.Location = new System.Drawing.Point(136, 16);
			this.modeComboBox.Name = "modeComboBox";
			this.modeComboBox.Size = new System.Drawing.Size(160, 21);
			this.modeComboBox.TabIndex = 1;
			// 
			// enableADCheckBox
			// 
			this.enableADCheckBox.Location = new System.Drawing.Point(16, 48);
			this.enableADCheckBox.Name = "enableADCheckBox";
			this.enableADCheckBox.Size = new System.Drawing.Size(280, 16);
			this.enableADCheckBox.TabIndex = 2;
			this.enableADCheckBox.Text = "Active Directory enabled";
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(76, 80);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(161, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// UserAuthMode
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(312, 116);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.modeComboBox);
			this.Controls.Add(this.enableADCheckBox);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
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
