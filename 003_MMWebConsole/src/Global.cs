/*
 * Declares enumerations for mail sources, session value keys, mail actions and page navigation.
 */
namespace MMWebConsole
{
	public enum ShowMailFrom
	{
		smfMails = 1,
		smfHistory = 2,
		smfFind = 3
	}

	/// <summary>
	/// Values are implicit, numbered from zero in order, so inserting or reordering members shifts
	/// every later number.
	/// </summary>
	public enum SessionVariables
	{
		svFolders,
		svDayFolders,
		svMails,
		svHistoryItems,
		svSearchItems,
		svCurrentFolder,
		svCurrentDayFolder,
		svClassifications,
		svCurrentPage,
		svMorePages,
		svTotalPages,
		svCurrentError,
		svSearchParams,
		svHistoryParams,
		svCurrentStatus,
		svCurrentStatusImage,
		svNTUsername,
		svNTDomain,
		svNTPassword,
		svServers,
		svSvcStatus
	}

	public enum MailProcessAction
	{
		paDelete = 1,
		paRelease = 2,
		paForward = 3,
		paRestore = 4,
		paMoveNext = 5,
		paMovePrev = 6,
		paSearchAgain = 7,
		paEmptyRecycleBin = 8,
		paDeleteSelected = 9
	}

	/// <summary>
	/// Unlike the other explicitly numbered enums, this one starts at zero.
	/// </summary>
	public enum PageNav
	{
		pnNext = 0,
		pnPrev = 1,
		pnSame = 2,
		pnFirst = 3
	}
}
