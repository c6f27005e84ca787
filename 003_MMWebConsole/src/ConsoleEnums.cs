namespace MMWebConsole
{
	/// <summary>
	/// The appSetting authMode: 1 = Windows (NTLM), 3 = Forms (the values the configuration tool
	/// writes). MMConsoleArrayMgr and Login read it through this one enum.
	/// </summary>
	public enum MMWCAuthenticationModes
	{
		amWindows = 1,
		amFormAuth = 3
	}

	/// <summary>
	/// ForwardMail's name for the page a 'from' parameter names; the same values as MMPage.MMAction,
	/// which ReleaseOptions uses to decode the same parameter.
	/// </summary>
	public enum Mode
	{
		mdMessages = (int)MMPage.MMAction.actMail,
		mdDetail = (int)MMPage.MMAction.actShowMail,
		mdHistory = (int)MMPage.MMAction.actHistory,
		mdFind = (int)MMPage.MMAction.actFindMail
	}

	public partial class MMPage
	{
		/// <summary>
		/// The page a request comes from ('from' parameter) or the action a form posts (hidMode).
		/// </summary>
		public enum MMAction
		{
			actNone = 0,
			actMail,
			actShowMail,
			actHistory,
			actFindMail,
			actServerDomains,
			actServerSendQueue,
			actDialNow
		}
	}
}
