/*
 * Builds the shared connection setup for the console's array manager calls. The constructor reads
 * the server and port from application settings and takes credentials from the session. Derived
 * classes call a Connect method before each remote call. Each Connect method creates a new manager
 * object and throws if its Connect returns false, so the field is usable once the method returns.
 * Credentials are fixed at construction, so later session changes are not seen.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.Web;
using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MMConsoleArrayMgr.
	/// </summary>
	public class MMConsoleArrayMgr
	{
		/// <summary>
		/// Set once by LoadArrayManagerSettings and passed unchanged to all three Connect methods.
		/// </summary>
		private string m_arrayMgrServer;
		private UInt16 m_arrayMgrPort;
		private string m_arrayMgrUser;
		private string m_arrayMgrDomain;
		private string m_arrayMgrPassword;
		protected System.Web.SessionState.HttpSessionState m_session = null;
		protected QuarantineManager m_quarantineManager = null;
		protected AlertsManager		m_alertsManager = null;
		protected ServerManager m_serverManager = null;
		/// <summary>
		/// Stays empty unless a derived class sets it after a call returns null instead of
		/// throwing.
		/// </summary>
		protected string m_errorMsg = "";

		public MMConsoleArrayMgr(System.Web.SessionState.HttpSessionState session)
		{
			m_session = session;
			LoadArrayManagerSettings();
		}
		/// <summary>
		/// Load array manager parameters from web.config
		/// </summary>
		private void LoadArrayManagerSettings()
		{
			NameValueCollection appSettings = ConfigurationSettings.AppSettings;

			m_arrayMgrServer = appSettings.Get("arrayMgrServer");
			// UInt16.Parse throws if the setting is missing, not numeric, or outside 0 to 65535,
			// so construction fails before any connection.
			m_arrayMgrPort = System.UInt16.Parse(appSettings.Get("arrayMgrPort"));

			MMWebConsoleSession sessObj = new MMWebConsoleSession(m_session);

			// Forms auth mode sends the credentials the login stored; Windows auth mode connects with
			// empty user, domain and password, as the user IIS signed in.
			if(System.Convert.ToInt16(appSettings.Get("authMode")) != (int)MMWCAuthenticationModes.amWindows)
			{
				// The as casts give null when the session lacks a value or holds another type, and
				// those nulls reach Connect.
				m_arrayMgrUser = sessObj.GetFromSession(SessionVariables.svNTUsername) as string;
				m_arrayMgrDomain = sessObj.GetFromSession(SessionVariables.svNTDomain) as string;
				m_arrayMgrPassword = sessObj.GetFromSession(SessionVariables.svNTPassword) as string;
			}
			else
			{
				m_arrayMgrUser = "";
				m_arrayMgrDomain = "";
				m_arrayMgrPassword = "";
			}
		}

		protected void ConnectQuarantineManager()
		{
			// Each call replaces the previous manager object rather than reusing it.
			m_quarantineManager = new QuarantineManager();
			if(!m_quarantineManager.Connect(m_arrayMgrServer, m_arrayMgrPort, m_arrayMgrUser, m_arrayMgrDomain, m_arrayMgrPassword))
			{
				throw new Exception("Unable to connect to Array Manager");
			}
		}

		protected void ConnectAlertsManager()
		{
			m_alertsManager = new AlertsManager();
			if(!m_alertsManager.Connect(m_arrayMgrServer, m_arrayMgrPort, m_arrayMgrUser, m_arrayMgrDomain, m_arrayMgrPassword))
			{
				throw new Exception("Unable to connect to Array Manager");
			}
		}

		protected void ConnectServerManager()
		{
			m_serverManager = new ServerManager(); 
			if(!m_serverManager.Connect(m_arrayMgrServer, m_arrayMgrPort, m_arrayMgrUser, m_arrayMgrDomain, m_arrayMgrPassword))
			{
				throw new Exception("Unable to connect to Array Manager");
			}		
		}

		public string ErrorMsg
		{
			get 
			{
				return m_errorMsg;
			}
		}


	}
}
