using System;
using System.Collections;
using LantaLia.RPCClient;
using LantaLia.MailMarshal.DataAccess;

namespace MMWebInterface
{
	///<summary>
	///Which Array Manager interface a connection is validated against
	///</summary>
	public enum ServiceType
	{
		AuthenticatedAdmin = 0
	}

	public partial class ServerManager
	{
		static ServerManager()
		{
			ServiceManagerUuid = CServicesManager.InterfaceUuid;
		}

		///<summary>
		///Connects with the given credentials and checks that the server offers the interface uuid at
		///this library's version; false when the connection or the call fails, an RPCException with
		///code 1717 when the server does not offer the interface.
		///</summary>
		public static unsafe bool ValidateInterfaceAndVersion( string server, ushort port, string user, string domain, string password, string uuid, ServiceType serviceType )
		{
			ServerManager manager = new ServerManager();
			if( !Connect( (CRPCBinding*)manager.m_pSM, server, port, user, domain, password ) )
				return false;
			try
			{
				return manager.m_pSM->ValidateInterfaceAndVersion( uuid, MailMarshalRpcInterfaceVersion, (int)serviceType, manager.m_pErrorString );
			}
			catch( RPCClientException ex )
			{
				throw new RPCException( ex.Native );
			}
		}

		///<summary>
		///The security rights of the connected account
		///</summary>
		public unsafe MMSecurityRights CheckAccess()
		{
			int rights = 0;
			m_pCM->CheckAccess( &rights, m_pErrorString );
			return (MMSecurityRights)rights;
		}

		public unsafe MMServerInfo[] GetAllServers()
		{
			ServerInfo* servers;
			uint count;
			if( !m_pSM->GetAllServers( &servers, &count, m_pErrorString ) )
				return null;
			MMServerInfo[] result = new MMServerInfo[count];
			for( uint i = 0; i < count; i++ )
				result[i] = &servers[i];
			return result;
		}

		///<summary>
		///isRunning is set to 1 when the service runs on the server, 0 when not
		///</summary>
		public unsafe bool GetServiceStatus( int serverId, MMServiceEnum service, ref IntPtr isRunning )
		{
			int running;
			if( !m_pSM->GetServiceStatus( serverId, (int)service, &running, m_pErrorString ) )
				return false;
			isRunning = (IntPtr)running;
			return true;
		}

		public unsafe bool GetSenderDetails( int serverId, ref MMSenderDetails senderDetails )
		{
			ax* details;
			if( !m_pSM->GetSenderDetails( serverId, &details, m_pErrorString ) )
				return false;
			senderDetails = new MMSenderDetails( details );
			return true;
		}

		public unsafe bool GetReceiverDetails( int serverId, ref MMReceiverDetails receiverDetails )
		{
			av* details;
			if( !m_pSM->GetReceiverDetails( serverId, &details, m_pErrorString ) )
				return false;
			receiverDetails = new MMReceiverDetails( details );
			return true;
		}

		///<summary>
		///The domains queued for delivery by the server's Sender
		///</summary>
		public unsafe MMDomainInfo[] GetSenderDomainList( int serverId )
		{
			DomainInfo* domains;
			uint count;
			if( !m_pSM->GetSenderDomainList( serverId, &domains, &count, m_pErrorString ) )
				return null;
			MMDomainInfo[] result = new MMDomainInfo[count];
			for( uint i = 0; i < count; i++ )
				result[i] = &domains[i];
			return result;
		}

		public unsafe MMDomainDetails GetSenderDomainDetails( int serverId, string domain, bool specialRoute )
		{
			DomainDetails* details;
			if( !m_pSM->GetSenderDomainDetails( serverId, domain, specialRoute, &details, m_pErrorString ) )
				return null;
			return new MMDomainDetails( details );
		}

		///<summary>
		///Removes a message from the Sender's queue; notify tells its sender
		///</summary>
		public unsafe bool KillSenderMessage( int serverId, string messageName, bool notify )
		{
			return m_pSM->KillSenderMessage( serverId, messageName, notify, m_pErrorString );
		}

		public unsafe bool ProcessDomainNow( int serverId, string domain, bool specialRoute )
		{
			return m_pSM->ProcessDomainNow( serverId, domain, specialRoute, m_pErrorString );
		}

		public unsafe bool DialNow( int serverId )
		{
			return m_pSM->DialNow( serverId, m_pErrorString );
		}

		public unsafe bool GetArrayStats( DateTime since, ref MMArrayStats arrayStats )
		{
			be* stats;
			if( !m_pCM->GetArrayStats( ToTimet( since ), &stats, m_pErrorString ) )
				return false;
			arrayStats = new MMArrayStats( stats );
			return true;
		}

		///<summary>
		///The licence details; empty details when they cannot be read
		///</summary>
		public unsafe MMLicenseDetails GetLicense()
		{
			at* licence;
			if( !m_pCM->GetLicense( &licence, m_pErrorString ) )
				return new MMLicenseDetails();
			return new MMLicenseDetails( licence );
		}

		///<summary>
		///The SpamCensor definition status; empty details when it cannot be read
		///</summary>
		public unsafe MMSpamCensorDetails GetSpamCensorData()
		{
			bool updateFailed;
			ATL.c failedReason, version;
			int lastCheck, nextCheck, lastUpdate;
			if( !m_pCM->GetSpamCensorData( &updateFailed, &failedReason, &lastCheck, &nextCheck, &lastUpdate, &version, m_pErrorString ) )
				return new MMSpamCensorDetails();
			return new MMSpamCensorDetails( &updateFailed, &failedReason, &lastCheck, &nextCheck, &lastUpdate, &version );
		}

		public unsafe int GetUserCount()
		{
			int count;
			m_pCM->GetUserCount( &count, m_pErrorString );
			return count;
		}

		public unsafe bool GetCurrentConfigTimeStamp( ref DateTime timeStamp )
		{
			long time;
			if( !m_pCM->GetCurrentConfigTimeStamp( &time, m_pErrorString ) )
				return false;
			timeStamp = DateTimeUtils.TimetToDateTime( time );
			return true;
		}

		public unsafe bool IsMailBatchingEnabled()
		{
			bool enabled;
			m_pCM->IsMailBatchingEnabled( &enabled, m_pErrorString );
			return enabled;
		}

		public unsafe bool IsQuarantineCountsEnabled()
		{
			bool enabled;
			m_pCM->IsQuarantineCountsEnabled( &enabled, m_pErrorString );
			return enabled;
		}
	}

	public partial class MMServerInfo
	{
		///<summary>
		///Copies the native server record with its services; the stopped services are the
		///services that are not running.
		///</summary>
		public static unsafe implicit operator MMServerInfo( ServerInfo* pCopyFrom )
		{
			MMServerInfo info = new MMServerInfo();
			info.m_serverId				= pCopyFrom->m_serverId;
			info.m_serverName			= new string( pCopyFrom->m_wStrName );
			info.m_serverDescription	= new string( pCopyFrom->m_wStrDescription );
			info.m_serverLocation		= new string( pCopyFrom->m_wStrLocation );
			info.m_timeZoneOffset		= pCopyFrom->m_timeZoneOffset;
			info.m_timeZoneName			= new string( pCopyFrom->m_wStrTimeZoneName );
			info.m_productVersion		= new string( pCopyFrom->m_wStrProductVersion );
			info.m_isActive				= pCopyFrom->m_isActive != 0;
			info.m_lastConnected		= DateTimeUtils.TimetToDateTime( pCopyFrom->m_lastConnected );
			info.m_configTimeStamp		= DateTimeUtils.TimetToDateTime( pCopyFrom->m_configTimeStamp );
			info.m_disconnectedReason	= new string( pCopyFrom->m_wStrDisconnectedReason );
			info.m_osVersion			= new string( pCopyFrom->m_wStrOSVersion );
			info.m_state				= new string( pCopyFrom->m_wStrState );
			info.m_services				= new MMServiceInfo[pCopyFrom->m_numServices];
			ArrayList stopped = new ArrayList();
			for( uint i = 0; i < pCopyFrom->m_numServices; i++ )
			{
				info.m_services[i] = &pCopyFrom->m_pServices[i];
				if( info.m_services[i].ServiceState != MMServiceState.ssRunning )
					stopped.Add( info.m_services[i].ServiceName );
			}
			info.m_stoppedServices = (string[])stopped.ToArray( typeof(string) );
			return info;
		}

		///<summary>
		///When the server's configuration was last saved
		///</summary>
		public string Configuration { get { return m_configTimeStamp.ToString( "G" ); } }
	}

	public partial class MMServiceInfo
	{
		public static unsafe implicit operator MMServiceInfo( ServiceInfo* pCopyFrom )
		{
			MMServiceInfo info = new MMServiceInfo();
			info.m_serviceId	= pCopyFrom->m_serviceId;
			info.m_name			= new string( pCopyFrom->m_wStrName );
			info.m_description	= new string( pCopyFrom->m_wStrDescription );
			info.m_state		= (MMServiceState)pCopyFrom->m_state;
			info.m_lastError	= new string( pCopyFrom->m_wStrLastError );
			return info;
		}
	}

	public partial class MMSenderThreadDetails
	{
		///<summary>
		///Empty thread record, for a list without threads
		///</summary>
		public MMSenderThreadDetails()
		{
		}
	}

	public partial class MMReceiverThreadDetails
	{
		///<summary>
		///Empty thread record, for a list without threads
		///</summary>
		public MMReceiverThreadDetails()
		{
		}
	}
}
