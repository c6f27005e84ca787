/*
 * Puts a thin layer over the server manager for the console pages: each method first calls
 * ConnectServerManager, then forwards to the method of the same name on m_serverManager. Calls
 * that report success as a bool or a non-null result copy the manager's ErrorMsg into m_errorMsg
 * when they fail, so a caller checks the return value and then reads the error text. The license,
 * spam censor, user count and feature-flag calls pass the result straight through and record no
 * error.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;

using Microsoft.VisualC;

using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MMConsoleServers.
	/// </summary>
	public class MMConsoleServers : MMConsoleArrayMgr
	{
		public MMConsoleServers( HttpSessionState session ) : base( session )
		{
		}

		public ArrayList GetAllServers()
		{
			ConnectServerManager();

			// Stays null on failure rather than becoming an empty list, unlike
			// GetSenderDomainList, so a caller can tell a failed query from an array with no
			// servers.
			ArrayList retval = null;

			MMServerInfo[] arrServers = m_serverManager.GetAllServers();
			if( arrServers != null )
			{
				retval = new ArrayList();
				retval.AddRange( arrServers );
			}
			else
			{
				m_errorMsg = m_serverManager.ErrorMsg;
			}

			return retval;
		}

		public bool GetServiceStatus( int serverId, MMServiceEnum serviceId, ref bool isRunning )
		{
			ConnectServerManager();

			// The manager writes the running state into this pointer-sized value, which starts at
			// 0 and is read back as an int below.
			IntPtr nptrIsRunning = (IntPtr) 0;
			// Cleared before the call, so a failed query leaves the caller's flag false.
			isRunning = false;
			if( m_serverManager.GetServiceStatus( serverId, serviceId, ref nptrIsRunning ) == false )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
				return false;
			}

			// Only the value 1 counts as running; 0 or any other number leaves isRunning false
			// while the method still returns true.
			if( nptrIsRunning.ToInt32() == 1 )
			{
				isRunning = true;
			}
			return true;			
		}

		public bool GetSenderDetails( int serverId, ref MMSenderDetails senderDetails )
		{
			ConnectServerManager();

			if( m_serverManager.GetSenderDetails( serverId, ref senderDetails ) == false )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
				return false;
			}

			return true;
		}

		public bool GetReceiverDetails( int serverId, ref MMReceiverDetails receiverDetails )
		{
			ConnectServerManager();

			if( m_serverManager.GetReceiverDetails( serverId, ref receiverDetails ) == false )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
				return false;
			}
			
			return true;
		}

		public ArrayList GetSenderDomainList( int serverId )
		{
			ConnectServerManager();

			// Created before the call, so a failure yields an empty list plus m_errorMsg rather
			// than null.
			ArrayList retval = new ArrayList();

			MMDomainInfo[] arr = m_serverManager.GetSenderDomainList( serverId );
			if( arr != null )
			{
				retval.AddRange( arr );
			}
			else
			{
				m_errorMsg = m_serverManager.ErrorMsg;
			}

			return retval;
		}

		public MMDomainDetails GetSenderDomainDetails( int serverId, string domain, bool bSpecialRoute )
		{
			ConnectServerManager();
			
			// A null result means the lookup failed; the null is returned as is after the error
			// text is saved.
			MMDomainDetails retval = m_serverManager.GetSenderDomainDetails( serverId, domain, bSpecialRoute );
			if( retval == null )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
			}

			return retval;
		}

		public bool KillSenderMessage( int serverId, string messageName, bool notifySender )
		{
			bool retval = true;

			ConnectServerManager();

			if( m_serverManager.KillSenderMessage( serverId, messageName, notifySender ) == false )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
				retval = false;
			}

			return retval;
		}

		public bool ProcessDomainNow( int serverId, string domainName, bool specialRoute )
		{
			bool retval = true;

			ConnectServerManager();

			if( m_serverManager.ProcessDomainNow( serverId, domainName, specialRoute ) == false )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
				retval = false;
			}

			return retval;
		}

		public bool GetArrayStats( DateTime sinceTime, ref MMArrayStats arrayStats )
		{
			bool retval = true;

			ConnectServerManager();

			if( m_serverManager.GetArrayStats( sinceTime, ref arrayStats ) == false )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
				retval = false;
			}

			return retval;
		}

		public MMLicenseDetails GetLicense()
		{
			ConnectServerManager();

			return m_serverManager.GetLicense();
		}

		public MMSpamCensorDetails GetSpamCensorData()
		{
			ConnectServerManager();

			return m_serverManager.GetSpamCensorData();
		}

		public int GetUserCount()
		{
			ConnectServerManager();

			return m_serverManager.GetUserCount();
		}

		public bool GetCurrentConfigTimeStamp( ref DateTime timeStamp )
		{
			bool retval = true;

			ConnectServerManager();

			if( m_serverManager.GetCurrentConfigTimeStamp( ref timeStamp ) == false )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
				retval = false;
			}

			return retval;
		}

		public bool DialNow( int serverId )
		{
			bool retval = true;

			ConnectServerManager();

			if( m_serverManager.DialNow( serverId ) == false )
			{
				m_errorMsg = m_serverManager.ErrorMsg;
				retval = false;
			}
			
			return retval;
		}

		public bool IsMailBatchingEnabled()
		{
			ConnectServerManager();
			return m_serverManager.IsMailBatchingEnabled();
		}

		public bool IsQuarantineCountsEnabled()
		{
			ConnectServerManager();
			return m_serverManager.IsQuarantineCountsEnabled();
		}
	}
}
