/*
 * Reads and writes ASP.NET session entries through a SessionVariables id instead of a raw key
 * string, turning each id into its key with a static map shared by every instance. The first
 * constructor call fills the map, and any lookup for an id not in it throws. Valid checks that the
 * three login entries are present as strings.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;

namespace MMWebConsole
{
	/// <summary>
	/// MMWebConsoleSession is a unified wrapper for the Session object.
	/// </summary>
	public class MMWebConsoleSession
	{
		/// <summary>
		/// Because the map is static, it is shared by all requests; a new id must be added in
		/// InitMap, or both accessors throw for it.
		/// </summary>
		protected static Hashtable m_sessionVarMap = new Hashtable();

		private System.Web.SessionState.HttpSessionState appSession;

		#region Constructor
		public MMWebConsoleSession(System.Web.SessionState.HttpSessionState session)
		{
			appSession = session;
			InitMap();
		}
		#endregion

		#region Validation Methods
		public bool Valid
		{
			get
			{
				// Each entry must be a non-null string; a missing entry, or one stored as another
				// type, makes the session invalid.
				return ( ( ( GetFromSession( SessionVariables.svNTUsername ) as string ) != null )
				    && ( ( GetFromSession( SessionVariables.svNTDomain ) as string ) != null ) 
					&& ( ( GetFromSession( SessionVariables.svNTPassword ) as string ) != null ) );
			}
		}
		#endregion

		#region Session Variable Management Methods
		/// <summary>
		/// Runs on every construction but fills the map only while it is empty; Hashtable.Add
		/// throws on a key already present, so the map must not be filled a second time.
		/// </summary>
		private void InitMap()
		{
			// We have to make sure the map isn't reinitialized, also by two requests at once
			lock (m_sessionVarMap)
			if (m_sessionVarMap.Count == 0)
			{
				m_sessionVarMap.Add(SessionVariables.svFolders			,"Folders"		);
				m_sessionVarMap.Add(SessionVariables.svDayFolders		,"DayFolders"	);
				m_sessionVarMap.Add(SessionVariables.svMails			,"Mails"		);
				m_sessionVarMap.Add(SessionVariables.svHistoryItems		,"HistoryItems"	);
				m_sessionVarMap.Add(SessionVariables.svSearchItems		, "SearchItems" );
				m_sessionVarMap.Add(SessionVariables.svCurrentFolder	, "CurrFolder" );
				m_sessionVarMap.Add(SessionVariables.svCurrentDayFolder	, "CurrDayFolder" );
				m_sessionVarMap.Add(SessionVariables.svClassifications	, "Classifications" );
				// For example, svCurrentPage is stored under the session key "CurrPage".
				m_sessionVarMap.Add(SessionVariables.svCurrentPage		, "CurrPage" );
				m_sessionVarMap.Add(SessionVariables.svMorePages		, "MorePages" );
				m_sessionVarMap.Add(SessionVariables.svTotalPages		, "TotalPages" );
				m_sessionVarMap.Add(SessionVariables.svCurrentError		, "CurrentError" );
				m_sessionVarMap.Add(SessionVariables.svSearchParams		, "SearchParams" );
				m_sessionVarMap.Add(SessionVariables.svHistoryParams	, "HistoryParams" );
				m_sessionVarMap.Add(SessionVariables.svCurrentStatus	, "CurrStatus" );
				m_sessionVarMap.Add(SessionVariables.svCurrentStatusImage , "CurrStatusImage" );
				m_sessionVarMap.Add(SessionVariables.svNTUsername		, "NTUsername");
				m_sessionVarMap.Add(SessionVariables.svNTDomain			, "NTDomain");
				m_sessionVarMap.Add(SessionVariables.svNTPassword		, "NTPassword");
			}
		}

		// Add session variable function
		public void AddToSession(SessionVariables varId, object var)
		{
			if (m_sessionVarMap.ContainsKey(varId) == true)
				appSession[(string)m_sessionVarMap[varId]] = var;
			else
				throw new Exception("Please add session variable to map");
		}

		// Retrieve session variable function, user must cast the object back to
		// the original type themselves or use one of the Get____FromSession methods
		public object GetFromSession(SessionVariables varId)
		{
			// Returns whatever the session holds under the mapped key, which is null when nothing
			// has been stored there yet.
			if (m_sessionVarMap.ContainsKey(varId) == true)
				return appSession[(string)m_sessionVarMap[varId]];
			else
				throw new Exception("Please add session variable to map");
		}
		#endregion

	}
}
