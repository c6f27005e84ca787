/*
 * Asks the alerts manager from the session-built base class for its alerts and copies the returned
 * array into an ArrayList.
 */
using System.Collections;
using System.Web.SessionState;

using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MMConsoleAlerts.
	/// </summary>
	public class MMConsoleAlerts : MMConsoleArrayMgr
	{
		public MMConsoleAlerts( HttpSessionState session ) : base( session )
		{
		}

		public ArrayList GetAllAlerts( bool activeOnly )
		{
			ConnectAlertsManager();

			ArrayList retval = new ArrayList();

			MMAlert[] arr = m_alertsManager.GetAllAlerts( activeOnly );
			if( arr != null )
			{
				retval.AddRange( arr );
			}
			else
			{
				// On failure the list comes back empty, and the manager's error text is kept in
				// m_errorMsg for the caller to read.
				m_errorMsg = m_alertsManager.ErrorMsg;
			}

			return retval;
		}
	}
}
