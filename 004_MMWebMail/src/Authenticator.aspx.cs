using System;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.Configuration;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Security.Cryptography;


namespace MMWebMail
{
	/// <summary>
	/// Summary description for Authenticator.
	/// </summary>
	public class Authenticator
	{
		// Constructor
		public Authenticator() {}

		/// <summary>
		/// AttemptLogin() adds a login cookie and then hands off to CustomAuthenticate().
		/// </summary>
		public static void AttemptLogin(System.Web.HttpResponse response, string emailAddress, string password, System.Web.SessionState.HttpSessionState session, bool savePassword, string pageUrl)
		{
			// Set the emailaddress cookie
			response.Cookies["MMWebMail"]["LoginEmail"] = emailAddress;
			// The remembered login address cookie lasts 30 days.
			response.Cookies["MMWebMail"].Expires = System.DateTime.Now + new TimeSpan(30,0,0,0);

			string redirectionPage = pageUrl;
			// An empty pageUrl falls back to the forms-authentication return URL, taken before the
			// password is checked.
			if(redirectionPage == "")
			{
			    // Obtain the Return URL from the Forms Authentication 
				redirectionPage = System.Web.Security.FormsAuthentication.GetRedirectUrl(emailAddress, savePassword);
			}

			// On failure there is no redirect. The reason is left in the session under
			// LoginErrorMessage.
			if(Authenticator.CustomAuthenticate(emailAddress, password, session))
			{
				System.Web.Security.FormsAuthentication.SetAuthCookie(emailAddress, savePassword);
				if(savePassword)
				{
                    // A saved login overrides the persistent auth cookie's expiry with 7 days.
                    HttpCookie authCookie = response.Cookies[FormsAuthentication.FormsCookieName];
			        authCookie.Expires = DateTime.Now + new TimeSpan(7,0,0,0);
				}
				response.Redirect(redirectionPage);
			}
		}

		/// <summary>
		/// This method checks the address and password through the data source.
		/// </summary>
		private static bool CustomAuthenticate(string emailAddress, string password, System.Web.SessionState.HttpSessionState session)
		{
			DataSource ds = DataSource.GetDataSource(session);
            // The address is lowercased before the check; the password is passed exactly as typed.
            bool success = ds.CheckPasswordHash(emailAddress.ToLower(), password);
            session["LoginErrorMessage"] = ds.LastErrorMessage;
			// A message from the data source wins. The generic text is used only when it gave
			// none.
			if (!success && (session["LoginErrorMessage"] == null || (string)session["LoginErrorMessage"] == ""))
			{
                session["LoginErrorMessage"] = "Login failed. Please re-enter address and password.";
			}
			return success;
		}

		/// <summary>
		/// This method does a rudimentary check on email address syntax, e.g. xxx@yyy.zzz.
		/// </summary>
		public static bool ValidateEmailAddress(string address)
		{
			// Same pattern as the email pattern in AddressAction.
			Regex r = new Regex(@"^(([^.""<>(),;:\\][A-Za-z0-9-+.!#$%&'\*/=?^_`{}|~]+[^.""<>(),;:\\])|([A-Za-z0-9]+))@(\w+([-.]\w+)*\.\w+([-.]\w+)*)$");
			Match m = r.Match(address);
			return m.Success;
		}

		public static bool IsWindowsAuthentication(System.Security.Principal.IIdentity userIdentity)
		{
			// An unauthenticated identity is never treated as Windows.
			if (!userIdentity.IsAuthenticated)
				return false;

			// Any name without '@', e.g. "CORP\jsmith", counts as Windows authentication.
			return (userIdentity.Name.IndexOf('@') == -1);
		}
        
	}
}
