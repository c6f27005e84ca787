using System;
using MMWebInterface;
using System.Collections.Specialized;
using System.Configuration;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MMConsoleLogin.
	/// </summary>
	public class MMConsoleLogin
	{
		private const string ACCESS_DENIED = "5 - Access is denied";
		private const uint CONNECTION_MISMATCH = 1717;
		
		string m_user;
		string m_domain = "";
		string m_pwd;

		string m_arrayMgrServer;
		UInt16 m_arrayMgrPort;

		ServerManager m_validate = new ServerManager();

		public MMConsoleLogin(string user, string pwd)
		{
			m_user = user;
			m_pwd = pwd;
		}

		public string DomainName
		{
			get 
			{
				return m_domain;
			}
		}

		public string UserName
		{
			get 
			{
				return m_user;
			}
		}

		private void LoadArrayManagerSettings()
		{
			NameValueCollection appSettings = ConfigurationSettings.AppSettings;

			m_arrayMgrServer = appSettings.Get("arrayMgrServer");
			m_arrayMgrPort = System.UInt16.Parse(appSettings.Get("arrayMgrPort"));
		}

		/// <summary>
		/// Validate the user credentials.
		/// </summary>
		/// <param name="errMsg">Any validation error messages that may appear (blank if validation succeeded)</param>
		/// <returns>True if valid, False otherwise</returns>
		public bool Validate(ref string errMsg)
		{
			try 
			{
				//Split the domain name & user name
				int slashPos = m_user.IndexOf("\\");
				if (slashPos != -1) 
				{
					m_domain = m_user.Substring(0, slashPos);
					m_user = m_user.Substring(slashPos+1);
				}

				LoadArrayManagerSettings();
				
				// All authentication methods require that we can connect to
				// the Array Manager.
				if (!m_validate.Connect(m_arrayMgrServer, m_arrayMgrPort, m_user, m_domain, m_pwd))
				{
					errMsg = "Unable to connect to Array Manager";
					return false;
				}

				// Connect succeeded.
				MMSecurityRights rights = m_validate.CheckAccess();			
				// Connecting only proves the credentials; the console also requires the
				// CONSOLE_USE right.
				if (0 == (rights & MMSecurityRights.srConsoleConnect))
				{
					// Login successful, but no access rights.
					errMsg = "You have insufficient access rights to use the MailMarshal Console on this server / array.";
					return false;
				}
				return true;
			}
			catch (RPCException e) 
			{
				// Code 1722 is shown as the service being stopped or unreachable.
				if(e.Code == 1722) 
				{
					errMsg = "The MailMarshal Array Manager service has been stopped or the server is unavailable.";
				} 
				else if(e.Code == CONNECTION_MISMATCH) 
				{
					errMsg = "The MailMarshal server you are connecting to is mismatched to this console.";
				} 
				else 
				{
					errMsg = e.Message;
				}
			} 
			catch (Exception e) 
			{
				errMsg = MakeErrorMsg(e.Message);
			}

			// Failure
			return false;
		}

		private string MakeErrorMsg(string exceptnMsg)
		{
			string txt = exceptnMsg;
			string errorMsg = exceptnMsg;

			// The error text is matched against the denied-access message so failed credentials
			// get a friendly prompt.
			if (txt.IndexOf(ACCESS_DENIED) != -1)
			{
				errorMsg = "Invalid username or password. Please try again\n";
			}
			return errorMsg;
		}
	}
}
