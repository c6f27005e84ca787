using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MMWebLibrary;
using Microsoft.Win32;
using MMWebInterface;

namespace MMWebConfig
{
	/// <summary>
	/// Summary description for AdminWebConsole.
	/// </summary>
	public class AdminWebConsole : MarshalTabBase
	{
		#region Controls

		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox txtMailsPerPage;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.GroupBox groupBoxURL;
		private System.Windows.Forms.RadioButton formsAuthRadioButton;
		private System.Windows.Forms.TextBox portTextBox;
		private System.Windows.Forms.TextBox serverTextBox;
		private System.Windows.Forms.RadioButton windowsAuthRadioButton;
		private System.Windows.Forms.ComboBox logoutComboBox;
		private System.Windows.Forms.Label logoutLabel;
		private System.Windows.Forms.TextBox siteUrl;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox pwdTextBox;
		private System.Windows.Forms.TextBox domainTextBox;
		private System.Windows.Forms.TextBox usrTextBox;

		private static string m_regPath = @"SOFTWARE\LanbeLor\MailMarshal AdminWebConsole";
		private IISUtil m_objIIS = null;
		private XMLConfigUtil m_objConfigBackup = null;
		private Console_WebSiteSettings webSiteSettings = null;
		private string m_virtualDirectoryName = "";
		private bool m_isConfigured = false;
		private System.ComponentModel.Container components = null;
		#endregion
 
		#region Constructor 
		public AdminWebConsole()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			InitializeError();
			m_isInitialized = false;
		}

		#endregion

		#region MarshalWebBaseTab Members
		public override bool OnEnter()
		{
			try
			{
				m_virtualDirectoryName = GetVirtualDirectory();
				if (m_virtualDirectoryName.Length > 0)
				{
					InitializeControls();
					SetModified(false); // filling the controls is not a change
					m_isInitialized = true;
					return true;
				}
				return false;
			}
			catch(Exception ex)
			{
				string strMsg = "Error initializing: " + ex.Message;
				MessageBox.Show(strMsg, "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;	
			}
		}
		#endregion

		#region Initialize Web Settings
		/// <summary>
		/// Gets actual virtual directory name from registry - full path will always be in the format:
		/// http://servername/foldername where foldername = virtualDirectoryName.
		/// </summary>
		private string GetVirtualDirectory()
		{
			RegistryKey hklm = Registry.LocalMachine;
			using (RegistryKey confKey = hklm.OpenSubKey(m_regPath))
			if (confKey != null)
			{
				if (confKey.GetValue("Location") != null)
					return (confKey.GetValue("Location").ToString());
				else
					MessageBox.Show("MailMarshal Admin Web Console is not installed on this machine.", "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
				MessageBox.Show("MailMarshal Admin Web Console is not installed on this machine.", "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return "";
		}

		// Initialize form controls with the admin web console data from win registry, IIS and config
		private void InitializeControls()
		{

			m_objIIS = new IISUtil(m_virtualDirectoryName);
			m_objIIS.GetVirtualDirInfo();
			siteUrl.Text = "http://" + System.Environment.MachineName + "/" + m_virtualDirectoryName + "/";
			
			m_objConfigBackup = new XMLConfigUtil(m_objIIS.PhysicalFilePath);
			bool backupCreated = m_objConfigBackup.CreateBackup();
			if (!backupCreated)
			{
				throw new Exception("Could not create config file backup");
			}

			webSiteSettings = new Console_WebSiteSettings(m_objIIS.PhysicalFilePath, this);
			webSiteSettings.Load();

			serverTextBox.Text = webSiteSettings.arrayManagerSettings.server;
			portTextBox.Text = webSiteSettings.arrayManagerSettings.port.ToString();
			txtMailsPerPage.Text = webSiteSettings.uiSettings.mailsPerPage.ToString();
			m_isConfigured = webSiteSettings.arrayManagerSettings.isConfigured == 1 ? true : false;

			EnableAuthenticationControls(webSiteSettings.authenticationSettings.authenticationMode == "Forms");
			TimeOutMinutes = webSiteSettings.authenticationSettings.timeOutMinutes;
		}

		private int TimeOutMinutes
		{
			get
			{
				switch (logoutComboBox.Text)
				{
					case "5 minutes": return 5;
					case "10 minutes": return 10;
					case "20 minutes": return 20;
					case "30 minutes": return 30;
					case "1 hour": return 60;
					case "2 hours": return 120;
					case "4 hours": return 240;
					case "8 hours": return 480;
					case "12 hours": return 720;
					case "24 hours": return 1440;
					default : return 30; 
				}
			}
			set
			{
				switch (value)
				{
					case 5: logoutComboBox.Text = "5 minutes"; break;
					case 10: logoutComboBox.Text = "10 minutes"; break;
					case 20: logoutComboBox.Text = "20 minutes"; break;
					case 30: logoutComboBox.Text = "30 minutes"; break;
					case 60: logoutComboBox.Text = "1 hour"; break;
					case 120: logoutComboBox.Text = "2 hours"; break;
					case 240: logoutComboBox.Text = "4 hours"; break;
					case 480: logoutComboBox.Text = "8 hours"; break;
					case 720: logoutComboBox.Text = "12 hours"; break;
					case 1440: logoutComboBox.Text = "24 hours"; break;
					default : logoutComboBox.Text = "30 minutes"; break;
				}
			}
		}

		private bool VerifyConnection()
		{
			string server = serverTextBox.Text;
			UInt16 port = UInt16.Parse(portTextBox.Text);
			string user = usrTextBox.Text;
			string domain = domainTextBox.Text;
			string pwd = pwdTextBox.Text;
			
			try
			{
				return MMWebInterface.ServerManager.ValidateInterfaceAndVersion(server , port, user, domain, pwd, ServerManager.ServiceManagerUuid, ServiceType.AuthenticatedAdmin);
			}
			catch (MMWebInterface.RPCException)
			{	//ignore any exceptions thrown here.
				return false;
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion 

		#region SaveSettings

		public override bool SaveSettings(bool showMsgBox)
		{

			try
			{
				long authMode = 0;
				string msg = "";

				// validate contol values
				if (!ValidateServer(serverTextBox))
					msg += "Server field is invalid or empty.\n";
				if (!ValidatePort(portTextBox))
					msg += "Port field must be a number between 1 and 65535.\n";
				if (!ValidateUser(usrTextBox))
					msg += "User field is invalid or empty.\n";
				if (!ValidateNotEmpty(domainTextBox))
					msg += "Domain field cannot be empty.\n";
				if (!ValidateNotEmpty(pwdTextBox))
					msg += "Password field cannot be empty.\n";
				if (msg.Length == 0 && !VerifyConnection())
					msg += "Failed to connect to the MailMarshal Array Manager. Please check your connection settings.\n";
				if (!ValidateMailsPerPage(txtMailsPerPage))
					msg += "No.of items/page field must be a number between 1 and 9999.\n";

				// No errors encountered, continue saving
				if (msg.Length == 0)
				{
					authMode = 0;
					if (formsAuthRadioButton.Checked)
					{
						authMode = 1;
					}
					else
					{
						authMode = 4;
					}
					// save IIS authentication
					m_objIIS.SaveIISAuthSettings(authMode, TimeOutMinutes);

					// save settings on config file
					webSiteSettings.arrayManagerSettings.server = serverTextBox.Text;
					webSiteSettings.arrayManagerSettings.port = portTextBox.Text;
					if (!m_isConfigured)
					{
						webSiteSettings.arrayManagerSettings.isConfigured = 1;
						webSiteSettings.arrayManagerSettings.saveIsConfigured = true;
					}
					webSiteSettings.authenticationSettings.timeOutMinutes = TimeOutMinutes;
					webSiteSettings.authenticationSettings.authenticationMode = windowsAuthRadioButton.Checked ? "Windows" : "Forms";					
					webSiteSettings.uiSettings.mailsPerPage = System.Convert.ToInt32(txtMailsPerPage.Text);
					webSiteSettings.Save();
					
					// if no exceptions, show message that save complete
					MessageBox.Show("Admin Web Console settings saved succesfully", "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					m_objConfigBackup.DeleteBackup();
					SetModified(false);
					return true;
				}
				else //Display all errors 
				{
					msg = "Admin Web Console Tab:\n" + msg;
					MessageBox.Show(msg, "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				return false;
						
			}
			catch(Exception ex)
			{
				if (showMsgBox)
				{
					string strMsg = "Error saving Admin Web Console settings - " + ex.Message;
					MessageBox.Show(strMsg, "MailMarshal Web Config");
				}
				else
				{
					string strMsg = "Error saving settings - " + ex.Message;
					MessageBox.Show(strMsg, "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				m_objConfigBackup.RestoreBackup();
				m_objIIS.RollbackIISChanges();
			}
			return false;
		}
		#endregion 

		#region private void EnableAuthenticationControls (bool formsBased)
		//Enables and disables Controls based on whether the SO is using WindowsAuthentication or FormsAuthentication
		private void EnableAuthenticationControls (bool formsBased)
		{
			//Enable/disable controls
			formsAuthRadioButton.Checked = formsBased;
			windowsAuthRadioButton.Checked = !formsBased;
			logoutLabel.Enabled = formsBased;
			logoutComboBox.Enabled = formsBased;
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox3 = new System.Windows.Forms.GroupBox ();
			this.txtMailsPerPage = new System.Windows.Forms.TextBox ();
			this.label7 = new System.Windows.Forms.Label ();
			this.groupBox4 = new System.Windows.Forms.GroupBox ();
			this.pwdTextBox = new System.Windows.Forms.TextBox ();
			this.domainTextBox = new System.Windows.Forms.TextBox ();
			this.usrTextBox = new System.Windows.Forms.TextBox ();
			this.label4 = new System.Windows.Forms.Label ();
			this.label3 = new System.Windows.Forms.Label ();
			this.label2 = new System.Windows.Forms.Label ();
			this.label8 = new System.Windows.Forms.Label ();
			this.label9 = new System.Windows.Forms.Label ();
			this.portTextBox = new System.Windows.Forms.TextBox ();
			this.serverTextBox = new System.Windows.Forms.TextBox ();
			this.groupBox5 = new System.Windows.Forms.GroupBox ();
			this.logoutComboBox = new System.Windows.Forms.ComboBox ();
			this.logoutLabel = new System.Windows.Forms.Label ();
			this.windowsAuthRadioButton = new System.Windows.Forms.RadioButton ();
			this.formsAuthRadioButton = new System.Windows.Forms.RadioButton ();
			this.groupBoxURL = new System.Windows.Forms.GroupBox ();
			this.siteUrl = new System.Windows.Forms.TextBox ();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.txtMailsPerPage);
			this.groupBox3.Controls.Add(this.label7);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(8, 360);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(344, 56);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "UI Settings";
			// 
			// txtMailsPerPage
			// 
			this.txtMailsPerPage.Location = new System.Drawing.Point(112, 22);
			this.txtMailsPerPage.MaxLength = 4;
			this.txtMailsPerPage.Name = "txtMailsPerPage";
			this.txtMailsPerPage.Size = new System.Drawing.Size(32, 21);
			this.txtMailsPerPage.TabIndex = 1;
			this.txtMailsPerPage.Text = "";
			this.txtMailsPerPage.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// label7
			// 
			this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label7.Location = new System.Drawing.Point(16, 24);
			this.label7.Name = "label7";
			this.label7.TabIndex = 0;
			this.label7.Text = "&No.of items/page:";
			this.label7.Size = new System.Drawing.Size(87, 16);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.pwdTextBox);
			this.groupBox4.Controls.Add(this.domainTextBox);
			this.groupBox4.Controls.Add(this.usrTextBox);
			this.groupBox4.Controls.Add(this.label4);
			this.groupBox4.Controls.Add(this.label3);
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Controls.Add(this.label8);
			this.groupBox4.Controls.Add(this.label9);
			this.groupBox4.Controls.Add(this.portTextBox);
			this.groupBox4.Controls.Add(this.serverTextBox);
			this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox4.Location = new System.Drawing.Point(8, 64);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(344, 160);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Array Manager";
			// 
			// pwdTextBox
			// 
			this.pwdTextBox.AcceptsReturn = true;
			this.pwdTextBox.Location = new System.Drawing.Point(96, 120);
			this.pwdTextBox.Name = "pwdTextBox";
			this.pwdTextBox.PasswordChar = '*';
			this.pwdTextBox.Size = new System.Drawing.Size(230, 21);
			this.pwdTextBox.TabIndex = 9;
			this.pwdTextBox.Text = "";
			// 
			// domainTextBox
			// 
			this.domainTextBox.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.domainTextBox.Location = new System.Drawing.Point(96, 96);
			this.domainTextBox.MaxLength = 255;
			this.domainTextBox.Name = "domainTextBox";
			this.domainTextBox.Size = new System.Drawing.Size(230, 21);
			this.domainTextBox.TabIndex = 8;
			this.domainTextBox.Text = "";
			// 
			// usrTextBox
			// 
			this.usrTextBox.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.usrTextBox.Location = new System.Drawing.Point(96, 72);
			this.usrTextBox.MaxLength = 50;
			this.usrTextBox.Name = "usrTextBox";
			this.usrTextBox.Size = new System.Drawing.Size(230, 21);
			this.usrTextBox.TabIndex = 7;
			this.usrTextBox.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 121);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 15);
			this.label4.TabIndex = 4;
			this.label4.Text = "Password:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 98);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 15);
			this.label3.TabIndex = 5;
			this.label3.Text = "Domain:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 73);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 15);
			this.label2.TabIndex = 6;
			this.label2.Text = "User:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label8
			// 
			this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label8.Location = new System.Drawing.Point(17, 49);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(73, 15);
			this.label8.TabIndex = 2;
			this.label8.Text = "&Port Number:";
			// 
			// label9
			// 
			this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label9.Location = new System.Drawing.Point(17, 26);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(71, 15);
			this.label9.TabIndex = 0;
			this.label9.Text = "&Server:";
			// 
			// portTextBox
			// 
			this.portTextBox.Location = new System.Drawing.Point(96, 48);
			this.portTextBox.MaxLength = 10;
			this.portTextBox.Name = "portTextBox";
			this.portTextBox.Size = new System.Drawing.Size(230, 21);
			this.portTextBox.TabIndex = 3;
			this.portTextBox.Text = "";
			this.portTextBox.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// serverTextBox
			// 
			this.serverTextBox.Location = new System.Drawing.Point(96, 24);
			this.serverTextBox.MaxLength = 255;
			this.serverTextBox.Name = "serverTextBox";
			this.serverTextBox.Size = new System.Drawing.Size(230, 21);
			this.serverTextBox.TabIndex = 1;
			this.serverTextBox.Text = "";
			this.serverTextBox.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.logoutComboBox);
			this.groupBox5.Controls.Add(this.logoutLabel);
			this.groupBox5.Controls.Add(this.windowsAuthRadioButton);
			this.groupBox5.Controls.Add(this.formsAuthRadioButton);
			this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox5.Location = new System.Drawing.Point(8, 240);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(344, 104);
			this.groupBox5.TabIndex = 1;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "User Authentication";
			// 
			// logoutComboBox
			// 
			this.logoutComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logoutComboBox.Items.AddRange(new object[] {
															"5 minutes",
															"10 minutes",
															"20 minutes",
															"30 minutes",
															"1 hour",
															"2 hours",
															"4 hours",
															"8 hours",
															"12 hours",
															"24 hours"});
			this.logoutComboBox.Location = new System.Drawing.Point(232, 70);
			this.logoutComboBox.Name = "logoutComboBox";
			this.logoutComboBox.Size = new System.Drawing.Size(87, 21);
			this.logoutComboBox.TabIndex = 2;
			this.logoutComboBox.SelectedIndexChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// logoutLabel
			// 
			this.logoutLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.logoutLabel.Location = new System.Drawing.Point(15, 74);
			this.logoutLabel.Name = "logoutLabel";
			this.logoutLabel.Size = new System.Drawing.Size(220, 15);
			this.logoutLabel.TabIndex = 3;
			this.logoutLabel.Text = "Log sessions out after no user activity for:";
			// 
			// windowsAuthRadioButton
			// 
			this.windowsAuthRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.windowsAuthRadioButton.Location = new System.Drawing.Point(12, 22);
			this.windowsAuthRadioButton.Name = "windowsAuthRadioButton";
			this.windowsAuthRadioButton.Size = new System.Drawing.Size(203, 16);
			this.windowsAuthRadioButton.TabIndex = 0;
			this.windowsAuthRadioButton.Text = "&Windows Authentication";
			this.windowsAuthRadioButton.CheckedChanged += new System.EventHandler(this.OnAuthChanged);
			// 
			// formsAuthRadioButton
			// 
			this.formsAuthRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.formsAuthRadioButton.Location = new System.Drawing.Point(12, 41);
			this.formsAuthRadioButton.Name = "formsAuthRadioButton";
			this.formsAuthRadioButton.Size = new System.Drawing.Size(229, 16);
			this.formsAuthRadioButton.TabIndex = 1;
			this.formsAuthRadioButton.Text = "&Form-based NT username and password";
			// 
			// groupBoxURL
			// 
			this.groupBoxURL.Location = new System.Drawing.Point(8, 8);
			this.groupBoxURL.Name = "groupBoxURL";
			this.groupBoxURL.Size = new System.Drawing.Size(344, 49);
			this.groupBoxURL.TabIndex = 6;
			this.groupBoxURL.TabStop = false;
			this.groupBoxURL.Text = "Site URL";
			// 
			// siteUrl
			// 
			this.siteUrl.Location = new System.Drawing.Point(16, 26);
			this.siteUrl.Name = "siteUrl";
			this.siteUrl.ReadOnly = true;
			this.siteUrl.Size = new System.Drawing.Size(330, 21);
			this.siteUrl.TabIndex = 5;
			this.siteUrl.Text = "";
			// 
			// AdminWebConsole
			// 
			this.Controls.Add(this.siteUrl);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBoxURL);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "AdminWebConsole";
			this.Text = "Admin Web Console";
			this.Size = new System.Drawing.Size(368, 438);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		#endregion

		#region Event Handlers
		private void ControlTextChanged(object sender, System.EventArgs e)
		{
			SetModified(true);
		}

		//respond when user changes authentication method
		private void OnAuthChanged(object sender, System.EventArgs e)
		{
			//Enable/disable timeout controls
			logoutLabel.Enabled = logoutComboBox.Enabled = formsAuthRadioButton.Checked ;
			SetModified(true);
		}
		#endregion
	}
}
