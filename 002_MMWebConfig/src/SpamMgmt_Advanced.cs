/*
 * A modal dialog that edits the session-state storage mode and the machine-key settings of the
 * Spam_WebSiteSettings object given to its constructor. On Load it copies those settings into the
 * radio buttons and text boxes. The session-state radio handlers keep m_sessionStateMode current
 * and enable only the connection-string box that belongs to the chosen mode. The key boxes are
 * read-only, so keys can only be filled by the Generate and Import buttons, which are enabled only
 * while Specify is checked. OK checks the input, writes the values back into the shared object,
 * sets m_isModified and closes; Cancel writes nothing.
 */
namespace MMWebConfig
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml;

	/// <summary>
	/// Summary description for SpamMgmt_Advanced.
	/// </summary>
	public class SpamMgmt_Advanced : System.Windows.Forms.Form
	{
		private const string helpfile="MailmarshalSmtp.chm";
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radStateServer;
		private System.Windows.Forms.RadioButton radInProc;
		private System.Windows.Forms.TextBox txtStateConnString;
		private System.Windows.Forms.RadioButton radSQLServer;
		private System.Windows.Forms.TextBox txtSQLConnString;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radAutoGenKeys;
		private System.Windows.Forms.RadioButton radSpecifyAuthKeys;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtValidationKey;
		private System.Windows.Forms.TextBox txtDecryptionKey;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnGenerateKeys;
		private System.Windows.Forms.Button btnImportKeys;
		private System.Windows.Forms.Label connectionStringLabel;
		private System.Windows.Forms.Label sqlConnectStrLabel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog ofDlg;
		/// <summary>
		/// Holds the session-state mode currently chosen in the dialog. It is read by
		/// EnableSessionStateControls and by OK.
		/// </summary>
		private SessionState m_sessionStateMode;
		private System.Windows.Forms.Button btnHelp;
	 
		/// <summary>
		/// Becomes true only when OK completes. The caller reads it after the dialog closes to
		/// learn whether the settings object was changed.
		/// </summary>
		public bool m_isModified = false;
		/// <summary>
		/// The caller's settings object. It is changed directly rather than through a copy, so the
		/// caller sees every write made by OK.
		/// </summary>
		Spam_WebSiteSettings m_siteSettings = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

	 
		/// <summary>
		/// webSiteSettings must not be null, because Load reads its members without checking.
		/// </summary>
		public SpamMgmt_Advanced(Spam_WebSiteSettings webSiteSettings)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_siteSettings = webSiteSettings;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SpamMgmt_Advanced));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.sqlConnectStrLabel = new System.Windows.Forms.Label();
			this.txtSQLConnString = new System.Windows.Forms.TextBox();
			this.radSQLServer = new System.Windows.Forms.RadioButton();
			this.connectionStringLabel = new System.Windows.Forms.Label();
			this.txtStateConnString = new System.Windows.Forms.TextBox();
			this.radStateServer = new System.Windows.Forms.RadioButton();
			this.radInProc = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txtDecryptionKey = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtValidationKey = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.radSpecifyAuthKeys = new System.Windows.Forms.RadioButton();
			this.radAutoGenKeys = new System.Windows.Forms.RadioButton();
			this.btnGenerateKeys = new System.Windows.Forms.Button();
			this.btnImportKeys = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.sqlConnectStrLabel);
			this.groupBox1.Controls.Add(this.txtSQLConnString);
			this.groupBox1.Controls.Add(this.radSQLServer);
			this.groupBox1.Controls.Add(this.connectionStringLabel);
			this.groupBox1.Controls.Add(this.txtStateConnString);
			this.groupBox1.Controls.Add(this.radStateServer);
			this.groupBox1.Controls.Add(this.radInProc);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(400, 152);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Session State Storage";
			// 
			// sqlConnectStrLabel
			// 
			this.sqlConnectStrLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.sqlConnectStrLabel.Location = new System.Drawing.Point(24, 120);
			this.sqlConnectStrLabel.Name = "sqlConnectStrLabel";
			this.sqlConnectStrLabel.Size = new System.Drawing.Size(112, 23);
			this.sqlConnectStrLabel.TabIndex = 5;
			this.sqlConnectStrLabel.Text = "SQL C&onnection String:";
			// 
			// txtSQLConnString
			// 
			this.txtSQLConnString.Location = new System.Drawing.Point(152, 120);
			this.txtSQLConnString.Name = "txtSQLConnString";
			this.txtSQLConnString.Size = new System.Drawing.Size(232, 21);
			this.txtSQLConnString.TabIndex = 6;
			this.txtSQLConnString.Text = "data source=127.0.0.1;userid=sa;password='password'";
			// 
			// radSQLServer
			// 
			this.radSQLServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radSQLServer.Location = new System.Drawing.Point(8, 96);
			this.radSQLServer.Name = "radSQLServer";
			this.radSQLServer.TabIndex = 4;
			this.radSQLServer.Text = "S&QL Server";
			this.radSQLServer.CheckedChanged += new System.EventHandler(this.sqlServerRadioButton_CheckedChanged);
			// 
			// connectionStringLabel
			// 
			this.connectionStringLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.connectionStringLabel.Location = new System.Drawing.Point(24, 72);
			this.connectionStringLabel.Name = "connectionStringLabel";
			this.connectionStringLabel.TabIndex = 2;
			this.connectionStringLabel.Text = "&Connection String:";
			// 
			// txtStateConnString
			// 
			this.txtStateConnString.Location = new System.Drawing.Point(152, 72);
			this.txtStateConnString.Name = "txtStateConnString";
			this.txtStateConnString.Size = new System.Drawing.Size(232, 21);
			this.txtStateConnString.TabIndex = 3;
			this.txtStateConnString.Text = "tcpip=127.0.0.1";
			// 
			// radStateServer
			// 
			this.radStateServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radStateServer.Location = new System.Drawing.Point(8, 48);
			this.radStateServer.Name = "radStateServer";
			this.radStateServer.Size = new System.Drawing.Size(168, 24);
			this.radStateServer.TabIndex = 1;
			this.radStateServer.Text = "&State Server";
			this.radStateServer.CheckedChanged += new System.EventHandler(this.stateServerRadioButton_CheckedChanged);
			// 
			// radInProc
			// 
			this.radInProc.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radInProc.Location = new System.Drawing.Point(8, 24);
			this.radInProc.Name = "radInProc";
			this.radInProc.Size = new System.Drawing.Size(168, 24);
			this.radInProc.TabIndex = 0;
			this.radInProc.Text = "&In Process";
			this.radInProc.CheckedChanged += new System.EventHandler(this.inProcessRadioButton_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.txtDecryptionKey);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.txtValidationKey);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.radSpecifyAuthKeys);
			this.groupBox2.Controls.Add(this.radAutoGenKeys);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 168);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(400, 272);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Authentication Keys";
			// 
			// txtDecryptionKey
			// 
			this.txtDecryptionKey.Location = new System.Drawing.Point(32, 184);
			this.txtDecryptionKey.Multiline = true;
			this.txtDecryptionKey.Name = "txtDecryptionKey";
			this.txtDecryptionKey.ReadOnly = true;
			this.txtDecryptionKey.Size = new System.Drawing.Size(360, 48);
			this.txtDecryptionKey.TabIndex = 5;
			this.txtDecryptionKey.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(32, 160);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(112, 23);
			this.label4.TabIndex = 4;
			this.label4.Text = "&Decryption Key";
			// 
			// txtValidationKey
			// 
			this.txtValidationKey.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtValidationKey.Location = new System.Drawing.Point(32, 104);
			this.txtValidationKey.Multiline = true;
			this.txtValidationKey.Name = "txtValidationKey";
			this.txtValidationKey.ReadOnly = true;
			this.txtValidationKey.Size = new System.Drawing.Size(360, 48);
			this.txtValidationKey.TabIndex = 3;
			this.txtValidationKey.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(32, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(112, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "&Validation Key";
			// 
			// radSpecifyAuthKeys
			// 
			this.radSpecifyAuthKeys.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radSpecifyAuthKeys.Location = new System.Drawing.Point(16, 48);
			this.radSpecifyAuthKeys.Name = "radSpecifyAuthKeys";
			this.radSpecifyAuthKeys.Size = new System.Drawing.Size(224, 24);
			this.radSpecifyAuthKeys.TabIndex = 1;
			this.radSpecifyAuthKeys.Text = "S&pecify Authentication Keys";
			this.radSpecifyAuthKeys.CheckedChanged += new System.EventHandler(this.specifyKeysRadioButton_CheckedChanged);
			// 
			// radAutoGenKeys
			// 
			this.radAutoGenKeys.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radAutoGenKeys.Location = new System.Drawing.Point(16, 24);
			this.radAutoGenKeys.Name = "radAutoGenKeys";
			this.radAutoGenKeys.Size = new System.Drawing.Size(248, 24);
			this.radAutoGenKeys.TabIndex = 0;
			this.radAutoGenKeys.Text = "A&utomatically Generate Authentication Keys";
			// 
			// btnGenerateKeys
			// 
			this.btnGenerateKeys.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnGenerateKeys.Location = new System.Drawing.Point(224, 408);
			this.btnGenerateKeys.Name = "btnGenerateKeys";
			this.btnGenerateKeys.Size = new System.Drawing.Size(88, 24);
			this.btnGenerateKeys.TabIndex = 2;
			this.btnGenerateKeys.Text = "&Generate Keys";
			this.btnGenerateKeys.Click += new System.EventHandler(this.generateKeysButton_Click);
			// 
			// btnImportKeys
			// 
			this.btnImportKeys.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnImportKeys.Location = new System.Drawing.Point(320, 408);
			this.btnImportKeys.Name = "btnImportKeys";
			this.btnImportKeys.Size = new System.Drawing.Size(80, 23);
			this.btnImportKeys.TabIndex = 3;
			this.btnImportKeys.Text = "I&mport Keys";
			this.btnImportKeys.Click += new System.EventHandler(this.importKeysButton_Click);
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(127, 456);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(215, 456);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// btnHelp
			// 
			this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnHelp.Location = new System.Drawing.Point(336, 456);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 6;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// SpamMgmt_Advanced
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(416, 494);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnImportKeys);
			this.Controls.Add(this.btnGenerateKeys);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "SpamMgmt_Advanced";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Spam Quarantine Management Advanced Configuration";
			this.Load += new System.EventHandler(this.SpamMgmt_Advanced_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void SpamMgmt_Advanced_Load(object sender, System.EventArgs e)
		{
			SetSessionStateControls();
			SetMachineKeyControls();
		}
		private void SetMachineKeyControls()
		{
			// Both radio buttons start unchecked. When autoGenerateKeys is true,
			// radSpecifyAuthKeys goes from false to false and raises no CheckedChanged event, so
			// the button states are set explicitly just below.
			this.radAutoGenKeys.Checked = m_siteSettings.machineKeySettings.autoGenerateKeys;
			radSpecifyAuthKeys.Checked = !m_siteSettings.machineKeySettings.autoGenerateKeys;
			this.txtValidationKey.Text = m_siteSettings.machineKeySettings.validationKey;
			this.txtDecryptionKey.Text = m_siteSettings.machineKeySettings.decryptionKey;
			btnImportKeys.Enabled = radSpecifyAuthKeys.Checked;
			btnGenerateKeys.Enabled = radSpecifyAuthKeys.Checked;
		}
		private void SetSessionStateControls()
		{
			// Checking a radio button raises its CheckedChanged handler, and that handler is the
			// only other place m_sessionStateMode is set. The mode names must match exactly,
			// including case; any other mode (Off, Custom) checks no button and OK keeps it.
			switch(m_siteSettings.sessionStateSettings.mode)
			{
				case "InProc":
					this.radInProc.Checked = true;
					break;
				case "StateServer":
					this.radStateServer.Checked = true;
					break;
				case "SQLServer":
					this.radSQLServer.Checked = true;
					break;
				default:
					m_sessionStateMode = SessionState.ssOther;
					break;
			}
			this.txtSQLConnString.Text = m_siteSettings.sessionStateSettings.sqlConnectionString;
			this.txtStateConnString.Text = m_siteSettings.sessionStateSettings.stateConnectionString;
			EnableSessionStateControls();
		}
		private void EnableSessionStateControls()
		{
			// For example, with ssInProc or ssOther all four connection-string controls end up
			// disabled; with ssSQL only the SQL label and box are enabled.
			connectionStringLabel.Enabled = this.m_sessionStateMode == SessionState.ssStateServer;
			txtStateConnString.Enabled =  this.m_sessionStateMode == SessionState.ssStateServer;
			
			sqlConnectStrLabel.Enabled =  this.m_sessionStateMode == SessionState.ssSQL;
			txtSQLConnString.Enabled =  this.m_sessionStateMode == SessionState.ssSQL;
		}

		private void inProcessRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sessionStateMode = SessionState.ssInProc;
			EnableSessionStateControls();
		}

		private void stateServerRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sessionStateMode = SessionState.ssStateServer;
			EnableSessionStateControls();
		}

		private void sqlServerRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sessionStateMode = SessionState.ssSQL;
			EnableSessionStateControls();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try

			{
				// Keys are checked and copied only in Specify mode. With auto-generate selected,
				// the stored key strings stay as they were loaded.
				if (!radAutoGenKeys.Checked)
				{
					if (this.txtValidationKey.Text.Length ==0 || this.txtDecryptionKey.Text.Length == 0)
					{
						MessageBox.Show("Spam Quarantine Management Config - Error saving advanced settings - You must specify a Validation and Decryption key");
						this.txtValidationKey.Focus();
						return;
					}
					m_siteSettings.machineKeySettings.validationKey = this.txtValidationKey.Text;
					m_siteSettings.machineKeySettings.decryptionKey = this.txtDecryptionKey.Text;
				}

				// Only the connection string of the chosen mode is saved, so edits made to the
				// other box are discarded.
				switch (m_sessionStateMode)
				{
					case SessionState.ssInProc:
						m_siteSettings.sessionStateSettings.mode = "InProc";
						break;

					case SessionState.ssStateServer:
						m_siteSettings.sessionStateSettings.mode = "StateServer";
						m_siteSettings.sessionStateSettings.stateConnectionString = this.txtStateConnString.Text;
						break;
					
					case SessionState.ssSQL:
						m_siteSettings.sessionStateSettings.mode = "SQLServer";
						m_siteSettings.sessionStateSettings.sqlConnectionString = this.txtSQLConnString.Text;
						break;
				}

				// The settings object is written in place after the key check, so an early return
				// leaves it unchanged.
				m_siteSettings.machineKeySettings.autoGenerateKeys = this.radAutoGenKeys.Checked;
				
				m_isModified = true;
				// btnOK has no DialogResult, and closing a modal form this way makes ShowDialog
				// return Cancel. The caller therefore relies on m_isModified rather than on the
				// dialog result.
				this.Close();
			}
			catch(Exception ex)
			{
				// The dialog stays open after an error, and any settings written before the
				// exception remain in the shared object.
				MessageBox.Show("Spam Quarantine Management Config - Error saving advanced settings - " + ex.Message);
			}
		}

		private void generateKeysButton_Click(object sender, System.EventArgs e)
		{
			// A new Spam_MachineKeySettings is used only as a key generator, so only the text
			// boxes change until OK is pressed.
			Spam_MachineKeySettings keys = new Spam_MachineKeySettings();
			keys.GenerateNewKeys();
			this.txtValidationKey.Text = keys.validationKey;
			this.txtDecryptionKey.Text = keys.decryptionKey;
		}

		/// <summary>
		/// Checking either key radio unchecks the other, so this handler runs on every switch
		/// between the two modes.
		/// </summary>
		private void specifyKeysRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			btnGenerateKeys.Enabled = radSpecifyAuthKeys.Checked;
			btnImportKeys.Enabled = radSpecifyAuthKeys.Checked;
		}

		private void importKeysButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Set filter for file extension and default file extension 
				ofDlg = new OpenFileDialog();
				ofDlg.Filter = "Authentication Keys file (Web.Config)|Web.Config|All files (*.*)|*.*";
				ofDlg.FilterIndex = 1; 

				if (ofDlg.ShowDialog() == DialogResult.OK)
				{
					XmlDocument webConfig = new XmlDocument();
					// With a null resolver, Load does not fetch external DTDs or entities that the
					// chosen file refers to.
					webConfig.XmlResolver = null;
					webConfig.Load(ofDlg.FileName);
					Spam_MachineKeySettings machineKeySettings = new Spam_MachineKeySettings();
					// A parse or load failure at any step jumps to the catch block, and the key
					// boxes keep their previous text.
					machineKeySettings.Load(webConfig);
					this.txtValidationKey.Text = machineKeySettings.validationKey;
					this.txtDecryptionKey.Text = machineKeySettings.decryptionKey;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("Spam Quarantine Management Config - Error importing Validation Key - " + ex.Message);
			}
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			// Opens the named topic inside the compiled help file given by helpfile, with this
			// form as the parent window.
			Help.ShowHelp(this, helpfile, "Windows/Tools/ConfigureMailMarshalWebToolAdvancedWindow.htm");
		}
	}
}
