/*
 * Edits and saves the settings of the spam quarantine self-management web site. OnEnter reads the
 * virtual directory name from the registry, then InitializeControls finds its physical path
 * through IISUtil, backs up the config file, loads Spam_WebSiteSettings and fills the controls
 * from it. SaveSettings validates the fields and reads the user authentication mode from the Array
 * Manager. It then writes the IIS authentication settings, copies the control values into the
 * settings object, registers the site URL on the server, and only then saves the config file.
 * m_objIIS, m_objConfigBackup and webSiteSettings are created on entry and used by saving and the
 * advanced dialog, so OnEnter must succeed first. Edits to the fields and the authentication or
 * advanced dialogs mark the tab as modified.
 */
namespace MMWebConfig
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Self-Management configuration tab.
	/// </summary>
	public class SpamSelfMgmt : MarshalTabBase
	{
		/// <summary>
		/// Self-Mgmt Server Manager object
		/// </summary>
		private MMWebLibrary.IISUtil m_objIIS = null;
		/// <summary>
		/// Backup of the config file made in InitializeControls; SaveSettings deletes it after a
		/// successful save and restores it when a general exception is caught.
		/// </summary>
		private MMWebLibrary.XMLConfigUtil m_objConfigBackup = null;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.TextBox domainTextBox;
		private System.Windows.Forms.TextBox userTextBox;
		private System.Windows.Forms.TextBox portTextBox;
		private System.Windows.Forms.TextBox serverTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox urlTextBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label logoutLabel;
		private System.Windows.Forms.ComboBox logoutComboBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>

	
		private System.Windows.Forms.TextBox txtMailsPerPage;
		private System.Windows.Forms.GroupBox groupBoxUI;		
		private System.Windows.Forms.Label labelMailsPerPage;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button viewEditUserAuth;
		private System.Windows.Forms.Button advancedButton;

		/// <summary>
		/// Settings loaded from the config file under the virtual directory's physical path; null
		/// until InitializeControls runs, and handed to the advanced dialog.
		/// </summary>
		private Spam_WebSiteSettings webSiteSettings = null;

		/// <summary>
		/// Read from the Location registry value by GetVirtualDirectory; an empty value makes
		/// OnEnter return false before anything else is set up.
		/// </summary>
		private string m_virtualDirectoryName = "";
		/// <summary>
		/// True when the loaded site URL was empty and a default was built, in which case OnEnter
		/// marks the tab modified so the new URL gets saved.
		/// </summary>
		private bool m_constructedSiteURL = false;
		/// <summary>
		/// True when the loaded isConfigured flag is 1; when false, SaveSettings sets the flag to 1
		/// and asks for it to be written.
		/// </summary>
		private bool m_isConfigured = false;

		/// <summary>
		/// Key under HKEY_LOCAL_MACHINE whose Location value holds the virtual directory name.
		/// </summary>
		private static string m_regPath = "SOFTWARE\\LanbeLor\\MailMarshal SpamSelfManagement";
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public SpamSelfMgmt()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			InitializeError();

			/// Need to reset this value to false since Baseclass constructor
			/// sets initialized to true when suspending/resuming layout source of tab load problem
			m_isInitialized = false;
		}


		/// <summary>
		/// OnEnter override.
		/// </summary>
		public override bool OnEnter()
		{
			string strMessage;

			// Returns true only when a virtual directory name was found and the controls loaded;
			// any exception while loading is shown as a warning and the method returns false
			// without setting m_isInitialized.
			try
			{
				//Get Virtual Directory name
				m_virtualDirectoryName = GetVirtualDirectory();
				// An empty name means the key or value was missing, and GetVirtualDirectory has
				// already warned the user, so no further message is shown here.
				if( m_virtualDirectoryName.Length > 0 )
				{
					InitializeControls();
					
					//need to let other tabs know that this tab has
					//modified the web.config file for initializing
					SetModified(m_constructedSiteURL); // constructed site URL => new site => new web.config
					// Set only after a successful load; advancedButton_Click checks it so the
					// advanced dialog is not opened before the settings exist.
					m_isInitialized = true;
					return true;
				}
				else
				{
					return false;
				}
			}
			catch( System.Exception exErr )
			{
				strMessage = "Error initializing: " + exErr.Message;
				MessageBox.Show( strMessage, "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}

			return false;
		}


		/// <summary>
		/// Gets the Virtual directory name from the registery
		/// </summary>
		/// <returns>Virtual directory name</returns>
		private string GetVirtualDirectory()
		{
			string virtualDirName = "";
			// A missing key and a missing Location value both show the same not-installed warning
			// and leave the result empty.
			Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine;
			// The using block disposes the key; OpenSubKey returns null when the key is absent,
			// which the check below handles.
			using( Microsoft.Win32.RegistryKey key = root.OpenSubKey( m_regPath ) )
			if( key != null )
			{
				Object value = key.GetValue( "Location" );
				if( value != null )
				{
					virtualDirName = value.ToString();
				}
				else
				{
					MessageBox.Show( "MailMarshal Spam Quarantine Management is not installed on this machine.", "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				}
			}
			else
			{
				MessageBox.Show( "MailMarshal Spam Quarantine Management is not installed on this machine.", "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}
			return virtualDirName;
		}		


		/// <summary>
		/// Sets the SSM url in the registry
		/// </summary>
		/// <param name="strServer">Server Name</param>
		/// <param name="strPort">Port Number</param>
		/// <param name="strUser">User</param>
		/// <param name="strDomain">Domain</param>
		/// <param name="strPassword">Password</param>
		/// <param name="SSMUrl">SSM Url</param>
		private void SetSSMUrlRegistry(string strServer, string strPort, string strUser, string strDomain, string strPassword, string SSMUrl)
		{
			// Convert.ToUInt16 throws on non-numeric text or values above 65535; such a throw
			// reaches the general catch in SaveSettings.
			ushort	intPort = Convert.ToUInt16(strPort);

			// A QuarantineManager connection of its own, separate from the SpamManager in
			// GetAuthenticationMode; a failed connect or registration throws so the caller
			// restores the backup and rolls back.
			MMWebInterface.QuarantineManager qManager = new MMWebInterface.QuarantineManager();

			if (qManager.Connect(strServer, intPort, strUser, strDomain, strPassword))
			{
				if(!qManager.RegisterSSM( SSMUrl ))
					throw new System.Exception("Could not write site URL to the registry.");
			}
			else
				throw new System.Exception("Could not connect to the Array Manager to write the site URL.");

		}


		/// <summary>
		/// Initializes the controls based upon the web.config file under the virtual directory.
		/// </summary>
		private void InitializeControls()
		{
			// iis settings
			m_objIIS = new MMWebLibrary.IISUtil( m_virtualDirectoryName );
			// Fills PhysicalFilePath, which the backup and settings objects below depend on.
			m_objIIS.GetVirtualDirInfo();

			// create web.config.backup file
			m_objConfigBackup = new MMWebLibrary.XMLConfigUtil(m_objIIS.PhysicalFilePath);
			// The backup must exist before any save, since SaveSettings restores it on failure and
			// deletes it on success; a failure here aborts loading through OnEnter's catch.
			if(!m_objConfigBackup.CreateBackup())
				throw new System.Exception("Could not create config file backup");
					
			// the web page settings object
			webSiteSettings = new Spam_WebSiteSettings( m_objIIS.PhysicalFilePath, this );
			// load settings from web.config
			webSiteSettings.Load();

			// site url 
			if( webSiteSettings.siteURLSettings.siteURL.Length > 0 )
			{
				this.urlTextBox.Text = webSiteSettings.siteURLSettings.siteURL;
			}
			else //provide a default one
			{
				m_constructedSiteURL = true;
				this.urlTextBox.Text = ConstructDefaultSiteURL();
			}

			// authentication settings
			EnableAuthenticationControls( webSiteSettings.authenticationSettings.authenticationMode == "Forms" );
			// Forms mode enables the logout controls; the timeout setter picks the matching combo
			// box entry, or 30 minutes for values not in the list.
			this.TimeOutMinutes = webSiteSettings.authenticationSettings.timeOutMinutes;

			//Array Manager settings
			this.serverTextBox.Text = webSiteSettings.arrayManagerSettings.server;
			this.portTextBox.Text = webSiteSettings.arrayManagerSettings.port;
			this.userTextBox.Text = webSiteSettings.arrayManagerSettings.user;
			this.domainTextBox.Text = webSiteSettings.arrayManagerSettings.domain;
			this.passwordTextBox.Text = webSiteSettings.arrayManagerSettings.password;

			//Items Per Page settings
			this.txtMailsPerPage.Text = webSiteSettings.uiSettings.SSMMailsPerPage.ToString();

			// Only the value 1 counts as configured; any other value lets the next save mark the
			// site configured.
			m_isConfigured = ( webSiteSettings.siteURLSettings.isConfigured == 1 );
		}


		/// <summary>
		/// Constructs a default site URL from the local machine name and the name of the IIS Virtual Directory.
		/// </summary>
		/// <returns>Default site URL</returns>
		private string ConstructDefaultSiteURL()
		{
			// http://machine.name/virtualDirectoryName
			string machineName = System.Net.Dns.GetHostName();
			return "http://" + machineName + "/" + m_virtualDirectoryName;
		}


		/// <summary>
		/// Enables and disables controls related to the enable authentication setting.
		/// </summary>
		/// <param name="formsBased">True to enable forms-based controls.  False to disable.</param>
		private void EnableAuthenticationControls( bool formsBased )
		{
			logoutLabel.Enabled = formsBased;
			logoutComboBox.Enabled = formsBased;
		}
		
		
		/// <summary>
		/// Gets and Sets timeout in minutes.
		/// </summary>
		private int TimeOutMinutes
		{
			get
			{
				// Maps the combo box text back to minutes; with no selection or unrecognised text
				// the getter returns 30, so only the listed values are ever saved.
				switch( this.logoutComboBox.Text )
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
				}

				return 30;  // default to 30 minutes
			}

			set
			{
				// Inverse of the getter: 60 selects "1 hour", while 45 or 0 falls to the default
				// and selects "30 minutes".
				switch( value )
				{
					case 5: this.logoutComboBox.Text = "5 minutes"; break;
					case 10: this.logoutComboBox.Text = "10 minutes"; break;
					case 20: this.logoutComboBox.Text = "20 minutes"; break;
					case 30: this.logoutComboBox.Text = "30 minutes"; break;
					case 60: this.logoutComboBox.Text = "1 hour"; break;
					case 120: this.logoutComboBox.Text = "2 hours"; break;
					case 240: this.logoutComboBox.Text = "4 hours"; break;
					case 480: this.logoutComboBox.Text = "8 hours"; break;
					case 720: this.logoutComboBox.Text = "12 hours"; break;
					case 1440: this.logoutComboBox.Text = "24 hours"; break;
					default: this.logoutComboBox.Text = "30 minutes"; break;
				}
			}
		}

		/// <summary>
		/// Checks the values entered for the Operations Server
		/// connection settings. If any are empty or invalid,
		/// they are appended to the error string.
		/// </summary>
		/// <param name="errMsg">
		/// Holds a reference to the error string to be
		///	appended.
		/// </param>
		/// <returns>
		/// True if all settings are valid, otherwise falses.
		/// </returns>
		private bool ValidateConnectionStrings(ref string errMsg)
		{
			// Compares errMsg's length before and after instead of keeping a flag, so messages the
			// caller already put into errMsg do not make this return false.
			int lastErrSize = errMsg.Length;

			if( !ValidateServer( serverTextBox ) )
				errMsg = errMsg + "Server field value is invalid or empty.\n" ;

			if( !ValidatePort( portTextBox ) )
				errMsg = errMsg + "Port field must be a number between 1 and 65535.\n" ;

			if( !ValidateUser( userTextBox ) )
				errMsg = errMsg + "User field is invalid or empty.\n" ;

			// Domain and password are only checked for being non-empty.
			if( !ValidateNotEmpty( domainTextBox ) )
				errMsg = errMsg + "Domain field cannot be empty.\n" ;

			if( !ValidateNotEmpty( passwordTextBox ) )
				errMsg = errMsg + "Password field cannot be empty.\n" ;

			return errMsg.Length == lastErrSize;
		}

		/// <summary>
		/// Overeide save settings
		/// </summary>
		/// <returns></returns>
		/// 
		public override bool SaveSettings(bool showMsgBox)
		{
			long loginMethod;
			string errMsg;
			bool iisChanged = false;
			
			try
			{
				// Stays 0 only on paths that return before it is used; it becomes 1 for Combined
				// mode and 4 for any other chosen mode.
				loginMethod = 0;
				errMsg = "";
				// All field errors are gathered first and shown together in one message box,
				// prefixed with the tab name.
				if( !ValidateURL( this.urlTextBox ) )
				{
					errMsg = errMsg + "URL field value is invalid or empty.\n" ;
				}
				
				//validate the connection strings
				ValidateConnectionStrings(ref  errMsg);
				
				// Items Per Page
				if(!ValidateMailsPerPage(this.txtMailsPerPage)) // mails count validation
				{
					errMsg = errMsg + "No.of items/page field must be a number between 1 and 9999.\n" ;
				}

				// Nothing on the server or web server is touched unless every field passed
				// validation.
				if( errMsg.Length == 0 )
				{
					//validate against the array manager
					if(!GetAuthenticationMode(out MMWebInterface.SpamManager spamManager, out MMWebInterface.SSMAuthMode ssmAuthMode, out bool enableAD))
					{
						// GetAuthenticationMode has already shown its own message.
						return false;
					}
					else
					{
						// LoginBy is treated as no mode chosen, so the user has to pick one
						// through the View/Edit button before saving.
						if(ssmAuthMode == MMWebInterface.SSMAuthMode.LoginBy)
						{
							string message = string.Format("You must choose a user authentication mode. Please click \"{0}\".", this.viewEditUserAuth.Text);
							MessageBox.Show(this,  message, this.Text );
							return false;
						}
						else
							loginMethod = ssmAuthMode == MMWebInterface.SSMAuthMode.Combined ? 1 : 4;
					}

					// Login method 1 also sets the config's authentication mode to Forms below; 4
					// sets it to Windows.
					this.m_objIIS.SaveIISAuthSettings( loginMethod, this.TimeOutMinutes );
					// Set right after the IIS write so the RPC catch knows whether there is
					// anything to roll back.
					iisChanged = true;

					// update settings
					webSiteSettings.siteURLSettings.siteURL = this.urlTextBox.Text;
					webSiteSettings.arrayManagerSettings.server = this.serverTextBox.Text;
					webSiteSettings.arrayManagerSettings.port = this.portTextBox.Text;
					webSiteSettings.arrayManagerSettings.user = this.userTextBox.Text;
					webSiteSettings.arrayManagerSettings.domain = this.domainTextBox.Text;
					webSiteSettings.arrayManagerSettings.password = this.passwordTextBox.Text;
					webSiteSettings.authenticationSettings.timeOutMinutes = this.TimeOutMinutes;
					webSiteSettings.authenticationSettings.authenticationMode = ( loginMethod == 1 ? "Forms" : "Windows" );
					if( !m_isConfigured )
					{
						webSiteSettings.siteURLSettings.isConfigured = 1;
						// Asks the settings object to write the isConfigured flag as well.
						webSiteSettings.siteURLSettings.saveIsConfigured = true;
					}

					// Items Per Page settings
					webSiteSettings.uiSettings.SSMMailsPerPage = Convert.ToInt32( this.txtMailsPerPage.Text );
					
					// The registry write runs before webSiteSettings.Save(), so a failed
					// connection or RegisterSSM throws into the catch and the config file is
					// restored before anything is written to it.
					SetSSMUrlRegistry(this.serverTextBox.Text,this.portTextBox.Text,
						this.userTextBox.Text,this.domainTextBox.Text,
						this.passwordTextBox.Text, this.urlTextBox.Text);

					// Reached only after the registry update succeeded, so the config file and
					// registry are written in that order.
					webSiteSettings.Save();

					MessageBox.Show("Spam Quarantine Management settings saved succesfully", "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Information);

					// delete the backup 
					m_objConfigBackup.DeleteBackup();

					//tell other tabs that we have been modified
					SetModified( false ); // keep in sync with the Web server
					return true;
				}
				else
				{
					// Example: an empty URL and a bad port produce a box reading the tab heading
					// followed by both messages, one per line.
					errMsg = "Spam Quarantine Management:\n" + errMsg ;
					MessageBox.Show( errMsg , "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					return false;
				}
			}
			catch (MMWebInterface.RPCException rpcException)
			{
				// Code 1717 is handled as a mismatch between server and console, and the error
				// marker on the server field names the minimum server version.
				if (1717ul == rpcException.Code)
				{
					MessageBox.Show("The MailMarshal server you specified is mismatched to this console.", "MailMarshal Web Config");
					if (this.controlError != null) this.controlError.SetError(this.serverTextBox, "MailMarshal Server must be version 6.0 or later");
					this.serverTextBox.Focus();
				}
				else
				{
					string strErr = rpcException.Message;
					// Other RPC errors show the text from the word Error onward; "Call failed:
					// Error 5 access denied" becomes "Error 5 access denied". If Error is absent
					// or at index 0 the whole message is used.
					int nEndTitleNdx = strErr.IndexOf("Error");
					string strmsg = null;
					if (0 < nEndTitleNdx)
						strmsg = strErr.Substring(nEndTitleNdx);
					else
						strmsg = strErr;
					MessageBox.Show("Error talking to Array Manager: " + strmsg , "MailMarshal Web Config");
					if (this.controlError != null) this.controlError.SetError(this.serverTextBox, "Invalid Server");
					this.serverTextBox.Focus();
				}
				// The config file is not yet written when an RPC call fails. A failure after the web
				// server settings were saved undoes them; one before must not undo an earlier save.
				if (iisChanged)
					m_objIIS.RollbackIISChanges();
			}
			catch( System.Exception exErr )
			{
				// showMsgBox only chooses between two wordings; a message box is shown either way.
				if( showMsgBox )
				{
					string msg = "Error saving "+"Spam Quarantine Management"+" settings - " + exErr.Message;
					MessageBox.Show(msg, MarshalTabBase.CONFIG_CAPTION);
				}
				else
				{
					string msg = "Error saving settings - " + exErr.Message;
					MessageBox.Show( msg, "MailMarshal Web Config", MessageBoxButtons.OK, MessageBoxIcon.Warning )  ;
				}

				// (re)store/restore settings
				m_objConfigBackup.RestoreBackup();
				// Restores the config backup and rolls back the web server changes whichever step
				// failed, including failures before the IIS write.
				m_objIIS.RollbackIISChanges();
			}
			
			// Reached only after one of the catches; success and validation failures return
			// earlier.
			return false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtMailsPerPage = new System.Windows.Forms.TextBox();
			this.labelMailsPerPage = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.domainTextBox = new System.Windows.Forms.TextBox();
			this.userTextBox = new System.Windows.Forms.TextBox();
			this.portTextBox = new System.Windows.Forms.TextBox();
			this.serverTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.urlTextBox = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.viewEditUserAuth = new System.Windows.Forms.Button();
			this.logoutComboBox = new System.Windows.Forms.ComboBox();
			this.logoutLabel = new System.Windows.Forms.Label();
			this.groupBoxUI = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.advancedButton = new System.Windows.Forms.Button();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBoxUI.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtMailsPerPage
			// 
			this.txtMailsPerPage.Location = new System.Drawing.Point(112, 24);
			this.txtMailsPerPage.MaxLength = 4;
			this.txtMailsPerPage.Name = "txtMailsPerPage";
			this.txtMailsPerPage.Size = new System.Drawing.Size(32, 21);
			this.txtMailsPerPage.TabIndex = 1;
			this.txtMailsPerPage.Text = "";
			this.txtMailsPerPage.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// labelMailsPerPage
			// 
			this.labelMailsPerPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelMailsPerPage.Location = new System.Drawing.Point(17, 24);
			this.labelMailsPerPage.Name = "labelMailsPerPage";
			this.labelMailsPerPage.Size = new System.Drawing.Size(87, 16);
			this.labelMailsPerPage.TabIndex = 0;
			this.labelMailsPerPage.Text = "&No.of items/page:";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.passwordTextBox);
			this.groupBox2.Controls.Add(this.domainTextBox);
			this.groupBox2.Controls.Add(this.userTextBox);
			this.groupBox2.Controls.Add(this.portTextBox);
			this.groupBox2.Controls.Add(this.serverTextBox);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 112);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(344, 160);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Array Manager";
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(16, 123);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(57, 15);
			this.label6.TabIndex = 8;
			this.label6.Text = "Passw&ord:";
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(16, 99);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(49, 15);
			this.label5.TabIndex = 6;
			this.label5.Text = "Do&main:";
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(16, 75);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(37, 15);
			this.label4.TabIndex = 4;
			this.label4.Text = "U&ser:";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(16, 51);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 15);
			this.label3.TabIndex = 2;
			this.label3.Text = "&Port Number:";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 27);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 15);
			this.label1.TabIndex = 0;
			this.label1.Text = "Ser&ver:";
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Location = new System.Drawing.Point(96, 123);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(216, 21);
			this.passwordTextBox.TabIndex = 9;
			this.passwordTextBox.Text = "";
			this.passwordTextBox.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// domainTextBox
			// 
			this.domainTextBox.Location = new System.Drawing.Point(96, 99);
			this.domainTextBox.MaxLength = 255;
			this.domainTextBox.Name = "domainTextBox";
			this.domainTextBox.Size = new System.Drawing.Size(216, 21);
			this.domainTextBox.TabIndex = 7;
			this.domainTextBox.Text = "";
			this.domainTextBox.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// userTextBox
			// 
			this.userTextBox.Location = new System.Drawing.Point(96, 75);
			this.userTextBox.MaxLength = 50;
			this.userTextBox.Name = "userTextBox";
			this.userTextBox.Size = new System.Drawing.Size(216, 21);
			this.userTextBox.TabIndex = 5;
			this.userTextBox.Text = "";
			this.userTextBox.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// portTextBox
			// 
			this.portTextBox.Location = new System.Drawing.Point(96, 51);
			this.portTextBox.MaxLength = 10;
			this.portTextBox.Name = "portTextBox";
			this.portTextBox.Size = new System.Drawing.Size(216, 21);
			this.portTextBox.TabIndex = 3;
			this.portTextBox.Text = "";
			this.portTextBox.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// serverTextBox
			// 
			this.serverTextBox.Location = new System.Drawing.Point(96, 27);
			this.serverTextBox.MaxLength = 255;
			this.serverTextBox.Name = "serverTextBox";
			this.serverTextBox.Size = new System.Drawing.Size(216, 21);
			this.serverTextBox.TabIndex = 1;
			this.serverTextBox.Text = "";
			this.serverTextBox.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(16, 67);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(0, 17);
			this.label2.TabIndex = 0;
			// 
			// urlTextBox
			// 
			this.urlTextBox.Location = new System.Drawing.Point(53, 65);
			this.urlTextBox.MaxLength = 1024;
			this.urlTextBox.Name = "urlTextBox";
			this.urlTextBox.Size = new System.Drawing.Size(272, 21);
			this.urlTextBox.TabIndex = 1;
			this.urlTextBox.Text = "";
			this.urlTextBox.TextChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.viewEditUserAuth);
			this.groupBox1.Controls.Add(this.logoutComboBox);
			this.groupBox1.Controls.Add(this.logoutLabel);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 280);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(344, 98);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "User Authentication";
			// 
			// viewEditUserAuth
			// 
			this.viewEditUserAuth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.viewEditUserAuth.Location = new System.Drawing.Point(56, 24);
			this.viewEditUserAuth.Name = "viewEditUserAuth";
			this.viewEditUserAuth.Size = new System.Drawing.Size(232, 23);
			this.viewEditUserAuth.TabIndex = 4;
			this.viewEditUserAuth.Text = "View/Edit User Authentication Mode";
			this.viewEditUserAuth.Click += new System.EventHandler(this.viewEditUserAuth_Click);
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
			this.logoutComboBox.Location = new System.Drawing.Point(233, 60);
			this.logoutComboBox.Name = "logoutComboBox";
			this.logoutComboBox.Size = new System.Drawing.Size(87, 21);
			this.logoutComboBox.TabIndex = 3;
			this.logoutComboBox.SelectedIndexChanged += new System.EventHandler(this.ControlTextChanged);
			// 
			// logoutLabel
			// 
			this.logoutLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.logoutLabel.Location = new System.Drawing.Point(15, 63);
			this.logoutLabel.Name = "logoutLabel";
			this.logoutLabel.Size = new System.Drawing.Size(220, 16);
			this.logoutLabel.TabIndex = 2;
			this.logoutLabel.Text = "Log sessions out after no user activity for:";
			// 
			// groupBoxUI
			// 
			this.groupBoxUI.Controls.Add(this.txtMailsPerPage);
			this.groupBoxUI.Controls.Add(this.labelMailsPerPage);
			this.groupBoxUI.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxUI.Location = new System.Drawing.Point(8, 384);
			this.groupBoxUI.Name = "groupBoxUI";
			this.groupBoxUI.Size = new System.Drawing.Size(344, 56);
			this.groupBoxUI.TabIndex = 2;
			this.groupBoxUI.TabStop = false;
			this.groupBoxUI.Text = "UI Settings";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.label7);
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Controls.Add(this.urlTextBox);
			this.groupBox4.Location = new System.Drawing.Point(8, 8);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(344, 96);
			this.groupBox4.TabIndex = 6;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Site &URL";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(12, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(322, 32);
			this.label7.TabIndex = 2;
			this.label7.Text = "Change how the digest emails sent to users refer to the Spam Quarantine Managemen" +
				"t website.";
			// 
			// advancedButton
			// 
			this.advancedButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.advancedButton.Location = new System.Drawing.Point(264, 448);
			this.advancedButton.Name = "advancedButton";
			this.advancedButton.Size = new System.Drawing.Size(88, 23);
			this.advancedButton.TabIndex = 7;
			this.advancedButton.Text = "A&dvanced...";
			this.advancedButton.Click += new System.EventHandler(this.advancedButton_Click);
			// 
			// SpamSelfMgmt
			// 
			this.ClientSize = new System.Drawing.Size(360, 493);
			this.Controls.Add(this.advancedButton);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBoxUI);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "SpamSelfMgmt";
			this.Text = "Spam Quarantine Management";
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBoxUI.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Wired to every text box and to the timeout combo box, so any edit marks the tab as
		/// unsaved.
		/// </summary>
		private void ControlTextChanged(object sender, System.EventArgs e)
		{
			SetModified( true );
		}

		private void viewEditUserAuth_Click(object sender, System.EventArgs e)
		{
			// Needs valid connection fields and a reachable server; on any failure
			// GetAuthenticationMode has already shown a message.
			if(!GetAuthenticationMode(out MMWebInterface.SpamManager spamManager, out MMWebInterface.SSMAuthMode ssmAuthMode, out bool enableAD))
				return;

			//show the user auth mode dialog
			UserAuthMode authMode = new UserAuthMode(spamManager, ssmAuthMode, enableAD);
			// SaveSettings sets the site's authentication from the mode, so a new mode is saved with the tab.
			if(authMode.ShowDialog(this) == DialogResult.OK)
				SetModified(true);
		}

		private void advancedButton_Click(object sender, System.EventArgs e)
		{
			// Prevents opening the dialog before OnEnter has loaded webSiteSettings.
			if (!m_isInitialized)
				return;
			SpamMgmt_Advanced advanced = new SpamMgmt_Advanced(webSiteSettings);
			advanced.ShowDialog(this);
			// The advanced settings are saved with the rest of the tab.
			if (advanced.m_isModified)
				SetModified(true);
		}

		/// <summary>
		/// Validates the connection fields, connects a new SpamManager and reads the current mode
		/// and AD flag, returning false after showing a message at whichever step fails; the out
		/// values are preset so a failure leaves LoginBy and false.
		/// </summary>
		private bool GetAuthenticationMode(out MMWebInterface.SpamManager spamManager, out MMWebInterface.SSMAuthMode authMode, out bool enableAD)
		{
			spamManager = new MMWebInterface.SpamManager();
			authMode = MMWebInterface.SSMAuthMode.LoginBy;
			enableAD = false;

			//check for the array manager validity
			string errMsg = string.Empty;
			//validate the connection strings
			if(!ValidateConnectionStrings(ref errMsg))
			{
				string message = string.Format("You must fill in the Array Manager information before you can view or set the user authentication mode.\n{0}", errMsg);

				MessageBox.Show(this,  message, this.Text );
				return false;
			}
			else
			{
				string server = this.serverTextBox.Text;
				// Parsing relies on the ValidatePort check above having passed.
				ushort port = ushort.Parse(this.portTextBox.Text);
				string account = this.userTextBox.Text;
				string domain = this.domainTextBox.Text;
				string password = this.passwordTextBox.Text;
				
				//connect to the array manager
				if(!spamManager.Connect(server, port, account, domain, password))
				{
					string message = string.Format("Failed to connect to the array manager. Please check your connection settings and try again.");
					MessageBox.Show(this,  message);
					return false;
				}
				else
				{
					try
					{
						// Exceptions from this call are caught and reported, whereas a false
						// result from Connect above is reported without one.
						spamManager.GetAuthenticationMode(ref authMode, ref enableAD);
					}
					catch(Exception exc)
					{
						string message = string.Format("The connection to the array manager failed.\n{0}\nPlease correct this and try again.", exc.Message);
						MessageBox.Show(this,  message, this.Text );
						return false;
					}

				}
			}

			// The SpamManager returned stays connected, and viewEditUserAuth_Click passes it to
			// the authentication mode dialog.
			return true;
		}
	}
}
