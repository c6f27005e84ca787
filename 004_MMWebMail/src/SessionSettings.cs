/*
 * Copies the Array Manager connection settings from the application configuration into the session
 * once, decrypting the password on the way.
 */
namespace MMWebMail
{
	using System.Web.UI;

	/// <summary>
	/// Summary description for SessionSettings.
	/// </summary>
	public class SessionSettings
	{
		public SessionSettings()
		{
		}

		static public void LoadArrayManagerSettings(System.Web.SessionState.HttpSessionState session)
		{
            // Only arrayMgrServer guards the copy, so a configuration without that key repeats it
            // on every call. The port stays a string here.
            if (session["arrayMgrServer"] == null)
            {
                System.Collections.Specialized.NameValueCollection appSettings = System.Configuration.ConfigurationSettings.AppSettings;
                session["arrayMgrServer"] = appSettings.Get("arrayMgrServer");
                session["arrayMgrPort"] = appSettings.Get("arrayMgrPort");
                session["arrayMgrUser"] = appSettings.Get("arrayMgrUser");
                session["arrayMgrDomain"] = appSettings.Get("arrayMgrDomain");
                session["arrayMgrPassword"] = MMWebLibrary.PasswordEncrypt.Decrypt(appSettings.Get("arrayMgrPassword"), "KEY_PLACEHOLDER_", "IV_PLACE");
            }
		}
	}
}
