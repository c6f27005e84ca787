/*
 * Starts and stops the application's interface layer, registers the site with the Array Manager at
 * startup, and prepares each new session. Application_Start calls InitInterface.minitialize before
 * registering, and Application_End calls mterminate. Session_Start copies the Array Manager
 * settings into the session. For Windows-authenticated users it then sends a logon notice and
 * records it in NTLMDone, which MainMenu checks before sending the notice itself. A failed
 * registration is only written to the trace, so the site still starts.
 */
namespace MMWebMail
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;

	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}

		private bool RegisterWithArrayMgr()
		{
			System.Collections.Specialized.NameValueCollection appSettings =
				System.Configuration.ConfigurationSettings.AppSettings;

			string arrayMgrServer = appSettings.Get("arrayMgrServer");
			// Get returns null for a missing key, so an absent arrayMgrPort throws here, outside
			// the try, and leaves Application_Start. A value above 65535 throws OverflowException
			// from ToUInt16.
			ushort arrayMgrPort = System.Convert.ToUInt16(appSettings.Get("arrayMgrPort").ToString());
			string arrayMgrUser = appSettings.Get("arrayMgrUser");
			string arrayMgrDomain = appSettings.Get("arrayMgrDomain");
			string arrayMgrPassword = MMWebLibrary.PasswordEncrypt.Decrypt(appSettings.Get("arrayMgrPassword"), "KEY_PLACEHOLDER_", "IV_PLACE");
			string siteURL = appSettings.Get("siteURL");
			
			try
			{
				MMWebInterface.QuarantineManager quarManager = new MMWebInterface.QuarantineManager();
				quarManager.Connect(arrayMgrServer, arrayMgrPort, arrayMgrUser, arrayMgrDomain, arrayMgrPassword);
				// Connection failures and a false RegisterSSM both end as false, so the caller
				// cannot tell them apart.
				if (!quarManager.RegisterSSM(siteURL))
				{
					return false;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		protected void Application_Start(Object sender, EventArgs e)
		{
			MMWebInterface.InitInterface.minitialize();
			if (!RegisterWithArrayMgr())
				System.Diagnostics.Trace.WriteLine("Could not register the site with the Array Manager.");
			// MainMenu reads appTitle to build its change-password link text.
			Application["appTitle"] = "Spam Quarantine Management";
			Application["passwordLink"] = "Change&nbsp;my&nbspSpam&nbsp;Quarantine&nbsp;Management&nbsp;password";
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
			try
			{
				SessionSettings.LoadArrayManagerSettings(Session);
			}
			catch (Exception x)
			{
				Session["errorMessage"] = x.Message;
				Response.Redirect("Error.aspx");
			}

			try 
			{ 
				if (Authenticator.IsWindowsAuthentication(User.Identity))
				{
					DataSource.GetDataSource(Session).NotifyNTLMLogon(User.Identity.Name);
					Session["NTLMDone"] = true;
                }
			} catch (Exception x) {
				// Only an exception whose message contains this code is swallowed. The session
				// then goes on without NTLMDone, so MainMenu sends the notice again.
				if (x.Message.IndexOf("80072116") == -1)
				{
					Session["errorMessage"] = "Authorization failed for " + User.Identity.Name + ".\r\n" + x.Message;
					Response.Redirect("Error.aspx");
				}
			} //ignore the user not found error
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
		
		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}
 
		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{
			MMWebInterface.InitInterface.mterminate();
		}
			
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
