using System;
using System.Threading;
using System.Globalization;
using System.Configuration;
using System.Collections.Specialized;
using System.Web.SessionState;
using System.Web.Security;
using System.Diagnostics;
using System.Security;

namespace MMWebMail
{
	/// <summary>
	/// Summary description for MMPage.
	/// </summary>
	public class MMPage : System.Web.UI.Page
	{
		/// <summary>
		/// Static, so it is read once and shared by all pages. A missing SSMPageSize converts to 0,
		/// and zero or negative values become 20.
		/// </summary>
		protected static int m_pageSize = 0;
		protected bool m_windowsAuth;
		protected int m_authMode;

		public MMPage()
		{
			if (m_pageSize == 0)
				m_pageSize = System.Convert.ToInt16(System.Configuration.ConfigurationSettings.AppSettings.Get("SSMPageSize")); 
			if (m_pageSize <= 0)
				m_pageSize = 20;
		}

		public static void SetCulture(System.Web.HttpRequest request)
		{
			String l_acceptLanguage = request.Headers["accept-language"];
			if (l_acceptLanguage != null && l_acceptLanguage.Length > 0)
			{
				try 
				{
					// Takes the first language tag, e.g. "en-GB,en;q=0.8" gives "en-GB". An
					// unknown tag throws, is traced, and leaves the culture as it was.
					String l_language = l_acceptLanguage.Split(',')[0].Split(';')[0].Trim();
					Thread.CurrentThread.CurrentCulture = new CultureInfo(l_language);
				}
				catch(Exception e)
				{
					System.Diagnostics.Trace.WriteLine(String.Format("Failed to set culture based on accept-language: {0}.\nException was:\n{1}", l_acceptLanguage, e.ToString()));
				}
			}
		}
		
		public void IsValidReferrer(System.Web.HttpServerUtility server)
		{
			//this code checks to see if the referrer of the page is valid , and if it is not , it will redirect the page to the home page
			if(IsPostBack) //check referrer only on postback events
			{
				string strRef = Request.ServerVariables["HTTP_REFERER"];
				// This retrieves the NameValueCollection associated with the location key in web.config.
            
				NameValueCollection appSettings = ConfigurationSettings.AppSettings;
                string siteURL = appSettings.Get("siteURL").ToLower();
                
				// Substring match, case-insensitive on both sides. A missing referrer also fails.
				if(strRef == null || strRef.ToLower().IndexOf(siteURL)==-1)
				{
                 //then this does not meet valid reffer requirements
					server.Transfer("default.aspx");
				}
			}
		}

		
		override protected void OnInit(EventArgs e)
			{
				base.OnInit( e) ;
				// The configuration check runs before anything else reads settings.
				// Server.Transfer ends the request with ThreadAbortException, which the runtime
				// re-raises after the empty catch, so the transfer still takes effect.
				ConfirmSiteConfigured(Server, Session, Response);
            
				// This retrieves the NameValueCollection associated with the location key in web.config.
				NameValueCollection appSettings = ConfigurationSettings.AppSettings;
            
				m_authMode  = System.Convert.ToInt16(appSettings.Get("authMode"));
				// authMode 1 means Windows authentication. A missing setting converts to 0.
				m_windowsAuth = m_authMode == 1;
				
				SetCulture(Request);
			}

		public static void ConfirmSiteConfigured(System.Web.HttpServerUtility server, System.Web.SessionState.HttpSessionState session, System.Web.HttpResponse response)
			{
				try
				{
					int iConf = 0;
					// This retrieves the NameValueCollection associated with the location key in web.config.
					NameValueCollection appSettings = ConfigurationSettings.AppSettings;
                    
					string isConf = appSettings.Get("isConfigured");
					if(isConf != null)
						int.TryParse(isConf, out iConf);
                    
					// A missing or non-numeric isConfigured leaves 0 and sends the request to
					// NotConfigured.aspx.
					if(iConf == 0  )
						server.Transfer("NotConfigured.aspx");
				}
				catch(Exception)
				{}
			}
		public static void SetLogoutLink( System.Web.UI.WebControls.HyperLink link)
			{
				if(Authenticator.IsWindowsAuthentication(System.Web.HttpContext.Current.User.Identity))
				{
					// Windows users log out through a client script; the others use the
					// LogOut=true query on the login page.
					link.NavigateUrl = "javascript:LogoutNTLM();";
				}
				else
				{
					link.NavigateUrl = "default.aspx?LogOut=true";
				}
			}
	}
}
