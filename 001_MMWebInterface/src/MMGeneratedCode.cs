using System;
using System.Collections;

using LantaLia.RPCClient;
using LantaLia.MailMarshal.DataAccess;

namespace MMWebInterface
{
	#region Statistic types
	#region MMSenderDetails

	///<summary>
	///Contains statistical information about a MailMarshal SMTP Sender service
	///</summary>
	public class MMSenderDetails
	{
		private DateTime	m_uptime;
		private DateTime	m_lastConfigLoad;
		private int			m_noMessages;
		private int			m_noRecipients;
		private int			m_noSentMessagesIn;
		private int			m_noSentMessagesOut;
		private long		m_bytesSentIn;
		private long		m_bytesSentOut;
		private int			m_bytesPerSecondIn;
		private int			m_bytesPerSecondOut;
		private int			m_noThreads;
		private int			m_noDeadLetters;
		private int			m_noDelayed;
		private int			m_noUnReachable;
		private int			m_noUndeliverable;
		private bool		m_isDialUp;
		private bool		m_rasLinkUp;
		private DateTime	m_nextSendTime;
		private DateTime	m_nextPollTime;
		private MMSenderThreadDetails[] m_threadDetails;

		//Construct an SMTP Sender statistics object from a native structure.
		public unsafe MMSenderDetails( LantaLia.RPCClient.ax* copyFrom )
		{
			m_noMessages		= copyFrom->m_dwNoMessages;
			m_noRecipients		= copyFrom->m_dwNoRecipients;
			m_noSentMessagesIn	= copyFrom->m_dwNoSentMessagesIn;
			m_noSentMessagesOut = copyFrom->m_dwNoSentMessagesOut;
			m_bytesSentIn		= copyFrom->m_u64BytesSentIn;
			m_bytesSentOut		= copyFrom->m_u64BytesSentOut;
			m_bytesPerSecondIn	= copyFrom->m_dwCurrentBytesPerSecondIn;
			m_bytesPerSecondOut = copyFrom->m_dwCurrentBytesPerSecondOut;
			m_noThreads			= copyFrom->m_dwNoThreads;
			m_noDeadLetters		= copyFrom->m_dwNoApplicationFails;
			m_noDelayed			= copyFrom->m_dwNoDelayed;
			m_noUnReachable		= copyFrom->m_dwNoUnRetriableOther;
			m_noUndeliverable	= copyFrom->m_dwNoUnRetriableResponse;
			// A native flag counts as true for any non-zero value, not just 1.
			m_isDialUp			= copyFrom->m_bDialUpConnection == 0 ? false : true;
			m_rasLinkUp			= copyFrom->m_bRasLinkUp == 0 ? false : true;

			// The four native time values are converted with DateTimeUtils.TimetToDateTime, so all
			// of them must use the same encoding that helper expects.
			m_uptime			= DateTimeUtils.TimetToDateTime( copyFrom->m_uptime );
			m_lastConfigLoad	= DateTimeUtils.TimetToDateTime( copyFrom->m_lastConfigLoad );
			m_nextSendTime		= DateTimeUtils.TimetToDateTime( copyFrom->m_nextSendTime );
			m_nextPollTime		= DateTimeUtils.TimetToDateTime( copyFrom->m_nextPollTime );

			if( m_noThreads > 0 )
			{
				unsafe
				{
					// Thread records are built only when the count is positive. When it is zero or
					// negative, m_threadDetails stays null, and ThreadDetails checks m_noThreads
					// before touching it.
					m_threadDetails = new MMSenderThreadDetails[m_noThreads];
					int threadOffset = 0;
					LantaLia.RPCClient.ax* tmpPtr = copyFrom;
					for( int i = 0; i < m_noThreads; i++ )
					{
						// Each thread record is located by adding an element offset to
						// m_threadSender_ptr, so records must sit back to back. For example, with
						// 3 threads the offsets are 0, 1 and 2.
						m_threadDetails[i] = new MMSenderThreadDetails( threadOffset + tmpPtr->m_threadSender_ptr );
						// Pointer arithmetic advances in whole records, so the stride is one
						// record whatever the native record size.
						threadOffset += 1; //one ThreadSender struct
					}
				}
			}

		}

		///<summary>
		///Empty Constructor
		///</summary> 
		public MMSenderDetails()
		{
			m_noMessages = 0;
			m_noRecipients = 0;
			m_noSentMessagesIn = 0;
			m_noSentMessagesOut = 0;
			m_bytesSentIn = 0;
			m_bytesSentOut = 0;
			m_bytesPerSecondIn = 0;
			m_bytesPerSecondOut = 0;
			m_noThreads = 0;
			m_noDeadLetters = 0;
			m_noDelayed = 0;
			m_noUnReachable = 0;
			m_isDialUp = false;
			m_rasLinkUp = false;
			// The empty constructor sets a zero-length array, not null. Code that reads
			// m_threadDetails directly can then take its length without a null check.
			m_threadDetails = new MMSenderThreadDetails[0];
		}

		///<summary>
		///Number of threads that this Sender service is running........
		///</summary> 
		public int NumberOfThreads
		{
			get { return m_noThreads; }
		}

		///<summary>
		///Array of MMSenderThreadDetail objects which hold details about Sender Threads - one per thread
		///</summary> 
		public ArrayList ThreadDetails
		{
			get
			{
				// Each call returns a new ArrayList, so callers can change the list without
				// changing this object. When the thread count is zero or less, the list is empty.
				ArrayList details = new ArrayList();
				if( m_noThreads > 0 )
				{
					details.AddRange( m_threadDetails );
				}
				return details;
			}
		}
		///<summary>
		///Number of messages sent by the Sender in today
		///</summary> 
		public int NoSentMessagesIn
		{
			get { return m_noSentMessagesIn; }
		}

		///<summary>
		///Number of messages sent by the Sender today
		///</summary> 
		public int NoSentMessagesOut
		{
			get { return m_noSentMessagesOut; }
		}
		///<summary>
		///Bytes of data sent in Messages today
		///</summary> 
		public long BytesSentIn
		{
			get { return m_bytesSentIn; }
		}

		///<summary>
		///Bytes of data sent today
		///</summary> 
		public long BytesSentOut
		{
			get { return m_bytesSentOut; }
		}
		///<summary>
		///Number of threads in the Sender.
		///</summary> 
		public int NoThreads
		{
			get { return m_noThreads; }
		}
		///<summary>
		///The number of messages currently in the queue for delivery.
		///</summary> 
		public int NoMessages
		{
			get { return m_noMessages; }
		}
	}

	#endregion

	#region MMReceiverDetails
	///<summary>
	///Contains statistical information about a MailMarshal SMTP Receiver service
	///</summary>
	public class MMReceiverDetails
	{
		private DateTime	m_uptime;
		private DateTime	m_lastConfigLoad;
		private int			m_noReceivedMessagesIn;
		private int			m_noReceivedMessagesOut;
		private long		m_bytesReceivedIn;
		private long		m_bytesReceivedOut;
		private int			m_bytesPerSecondIn;
		private int			m_bytesPerSecondOut;
		private int			m_noThreads;
		private MMReceiverThreadDetails[] m_threadDetails;
		private TimeSpan	m_engineTimeBehind;

		///<summary>
		///Detailed info on a Receiver  service
		///</summary> 
		public unsafe MMReceiverDetails( LantaLia.RPCClient.av* copyFrom )
		{
			m_noReceivedMessagesIn	 = copyFrom->m_dwNoReceivedMessagesIn;
			m_noReceivedMessagesOut = copyFrom->m_dwNoReceivedMessagesOut;
			m_bytesReceivedIn		 = copyFrom->m_u64BytesReceivedIn;
			m_bytesReceivedOut		 = copyFrom->m_u64BytesReceivedOut;
			m_bytesPerSecondIn		 = copyFrom->m_dwCurrentBytesPerSecondIn;
			m_bytesPerSecondOut		 = copyFrom->m_dwCurrentBytesPerSecondOut;
			m_noThreads				= copyFrom->m_dwNoThreads;

			m_uptime			= DateTimeUtils.TimetToDateTime( copyFrom->m_uptime );
			m_lastConfigLoad	= DateTimeUtils.TimetToDateTime( copyFrom->m_lastConfigLoad );
			// m_dwSecBehind is a count of seconds, so a value of 90 becomes a TimeSpan of 1 minute
			// 30 seconds.
			m_engineTimeBehind	= TimeSpan.FromSeconds( copyFrom->m_dwSecBehind );

			if( m_noThreads > 0 )
			{
				unsafe
				{
					m_threadDetails = new MMReceiverThreadDetails[m_noThreads];
					int threadOffset = 0;
					LantaLia.RPCClient.av* tmpPtr = copyFrom;
					for( int i = 0; i < m_noThreads; i++ )
					{
						// The same pointer-plus-offset walk as the Sender, with a stride of one
						// ThreadReceiver record. For example, with 2 threads the offsets are 0 and 1.
						m_threadDetails[i] = new MMReceiverThreadDetails( threadOffset + tmpPtr->m_threadReceiver_ptr );
						threadOffset += 1; //one ThreadReceiver struct
					}
				}
			}
		}

		///<summary>
		///Empty Constructor
		///</summary> 
		public MMReceiverDetails()
		{
			m_noReceivedMessagesIn = 0;
			m_noReceivedMessagesOut = 0;
			m_bytesReceivedIn = 0;
			m_bytesReceivedOut = 0;
			m_bytesPerSecondIn = 0;
			m_bytesPerSecondOut = 0;
			m_noThreads = 0;
			m_threadDetails = new MMReceiverThreadDetails[0];
		}

		///<summary>
		///Number of threads running for this Receiver Service
		///</summary> 
		public int NumberOfThreads
		{
			get { return m_noThreads; }
		}
		///<summary>
		///An Array of ReceiverThreadDetail objects, one for each active Receiver thread
		///</summary> 
		public ArrayList ThreadDetails
		{
			get
			{
				// A fresh list is built on each call. It is empty when no threads were reported.
				ArrayList details = new ArrayList();
				if( m_noThreads > 0 )
				{
					details.AddRange( m_threadDetails );
				}
				return details;
			}
		}
		///<summary>
		///Number of messages received by this Receiver since 00:00:00 today
		///</summary> 
		public int NoReceivedMessagesIn
		{
			get { return m_noReceivedMessagesIn; }
		}
		///<summary>
		///Number of messages received by this Receiver forwarded since 00:00:00 today
		///</summary> 
		public int NoReceivedMessagesOut
		{
			get { return m_noReceivedMessagesOut; }
		}
		///<summary>
		///Bytes of data received today
		///</summary> 
		public long BytesReceivedIn
		{
			get { return m_bytesReceivedIn; }
		}
		///<summary>
		///Bytes of data forwarded today
		///</summary> 
		public long BytesReceivedOut
		{
			get { return m_bytesReceivedOut; }
		}
		///<summary>
		///The current number of Receiver threads
		///</summary> 
		public int NoThreads
		{
			get { return m_noThreads; }
		}
		///<summary>
		///If the Receiver receives a message when the Engine is out-of-service, the Receiver sends 
		///this notification to Engine. When the Engine server becomes active again, it returns a
		///signal to each Receiver server in the web farm that contains messages that have been in the 
		///Receiver's queue, waiting for the duration specified in seconds. This value is zeroed after
		///any messages are processed.
		///</summary> 
		public TimeSpan EngineTimeBehind
		{
			get { return m_engineTimeBehind; }
		}
	}
	#endregion

	#region MMServiceInfo
	///<summary>
	///Information about a MailMarshal service
	///</summary> 
	public partial class MMServiceInfo
	{
		private int		m_serviceId;
		private string	m_name;
		private string	m_description;
		private MMServiceState m_state;
		private string	m_lastError;

		public int ServiceId { get { return m_serviceId; } }

		///<summary>
		///The name of the service.
		///</summary> 
		public string ServiceName { get { return m_name; } }

		///<summary>
		///A consise description of the purpose and function of the service.
		///</summary> 
		public string ServiceDescription { get { return m_description; } }

		///<summary>
		///Meaningful denial of why a service isn't running. Relevant only when ServiceState is 
		///not ssRunning
		///</summary> 
		public string LastError { get { return m_lastError; } }

		public MMServiceState ServiceState { get{ return m_state; } }

	}

	#endregion

	#region MMServerInfo
	///<summary>
	///Information about a MailMarshal server
	///</summary> 
	public partial class MMServerInfo
	{
		private int		m_serverId;
		private string	m_serverName;
		private string	m_serverDescription;
		private string	m_serverLocation;
		private int		m_timeZoneOffset;
		private string	m_timeZoneName;
		private string	m_productVersion;
		private bool	m_isActive;
		private DateTime m_lastConnected;
		private DateTime m_configTimeStamp;
		private string	m_disconnectedReason;
		private string	m_osVersion;
		private MMServiceInfo[]		m_services;
		private string[]			m_stoppedServices;
		private string m_state;

		///<summary>
		///Name of the server
		///</summary> 
		public string ServerName{ get { return m_serverName; } }

		///<summary>
		///Version of the MailMarshal software
		///</summary> 
		public string ProductVersion{ get { return m_productVersion; } }

		///<summary>
		///A description of the location of the server. This may be a city or address.
		///</summary> 
		public string Location{ get { return m_serverLocation; } }

		///<summary>
		///A description of the server
		///</summary> 
		public string ServerDescription{ get { return m_serverDescription; } }

		///<summary>
		///If servers are not operational, this property will contain a meaningful message
		///</summary> 
		public string State{ get { return m_state; } }


		///<summary>
		///If servers are not operational, this property will contain a meaningful message
		///</summary> 
		public string[] StoppedServices{ get { return m_stoppedServices; } }

		///<summary>
		///Identifies whether the server is active or not.
		///</summary> 
		public bool Active{ get { return m_isActive; } }

		///<summary>
		///The system identifier of the ssm server
		///</summary> 
		public int ServerId{ get { return m_serverId; } }

		///<summary>
		///Information about the various MailMarshal services installed on each server
		///</summary> 
		public MMServiceInfo[] Services { get { return m_services; } }

		///<summary>
		///Time stamp of when the configuration was last saved on the server - shows time sync as well as config changes.
		///</summary> 
		public DateTime ConfigTimeStamp { get { return m_configTimeStamp; } }

		///<summary>
		///When the server last connected to the SSM.
		///</summary> 
		public DateTime LastConnected { get { return m_lastConnected; } }

		///<summary>
		///When the server last connected to messages this server may report the reason.
		///</summary> 
		public string DisconnectedReason { get { return m_disconnectedReason; } }
	}

	#endregion

	#region MMStatsCount
	///<summary>
	///Used by StatsManager to return statistical information about email activity
	///</summary>
	public class MMStatsCount
	{
		private int		m_id;
		private string	m_name;
		private uint	m_count;

		public unsafe MMStatsCount( StatsCount* statsCount )
		{
			unsafe
			{
				m_id	= statsCount->m_dwId;
				// The name is copied into a managed string, so the object does not depend on the
				// native buffer after construction.
				m_name	= new string( statsCount->m_pName );
				// The count is stored as uint but returned by Count as int. Values above
				// int.MaxValue will appear negative through Count.
				m_count = (uint)statsCount->m_count;
			}
		}

		///<summary>
		///The systemwide unique id of the item
		///</summary> 
		public int		ID { get { return m_id; } }

		///<summary>
		///The name of the item counted
		///</summary> 
		public string	Name { get { return m_name; } }

		///<summary>
		///The number of occurences
		///</summary> 
		public int		Count { get { return (int)m_count; } }
	}
	#endregion

	#region MMArrayStats
	///<summary>
	///Used by StatsManager to return statistical information about email activity
	///</summary>
	public class MMArrayStats
	{
		private uint	m_msgsIn;
		private uint	m_msgsOut;
		private uint	m_msgsSpam;
		private uint	m_msgsVirus;
		private MMStatsCount[] m_pThreats;
		private uint			m_numQuarantined;
		private uint			m_numQuarantinesPerMsg;
		private MMStatsCount[] m_pFolders;

		public unsafe MMArrayStats( LantaLia.RPCClient.be* arrayStats )
		{
			m_msgsIn	= (uint)arrayStats->m_msgsIn;
			m_msgsOut	= (uint)arrayStats->m_msgsOut;
			m_msgsSpam	= (uint)arrayStats->m_msgsSpam;
			m_msgsVirus = (uint)arrayStats->m_msgsVirus;

			// The array length comes from m_numThreats and must match the number of StatsCount
			// records at m_pStatsThreats.
			m_pThreats  = new MMStatsCount[(uint)arrayStats->m_numThreats];

			unsafe
			{
				int offset = 0;
				LantaLia.RPCClient.be* pArrayStats = arrayStats;
				StatsCount* pStructStatsCount = pArrayStats->m_pStatsThreats;
				for( uint i=0; i<(uint)arrayStats->m_numThreats; i++ )
				{
					// The record address is built by adding a byte offset to the base pointer.
					m_pThreats[i] = new MMStatsCount( (StatsCount*)((byte*)pStructStatsCount + offset) );
					// The stride is the size of one StatsCount record. For example, the third
					// record starts two records after the first.
					offset += sizeof(StatsCount);
				}
			}

			m_numQuarantined		= (uint)arrayStats->m_numQuarantines;
			m_numQuarantinesPerMsg  = (uint)arrayStats->m_numQuarantinesPerMsg;

			// The folder counters use the same layout and stride as the threat counters, with
			// their length taken from m_numFolders.
			m_pFolders = new MMStatsCount[(uint)arrayStats->m_numFolders];

			unsafe
			{
				int offset = 0;
				LantaLia.RPCClient.be* pArrayStats = arrayStats;
				StatsCount* pStructStatsCount = pArrayStats->m_pStatsFolders;
				for( uint i=0; i<(uint)arrayStats->m_numFolders; i++ )
				{
					// The offset arithmetic matches the threat loop.
					m_pFolders[i] = new MMStatsCount( (StatsCount*)((byte*)pStructStatsCount + offset) );
					offset += sizeof(StatsCount);
				}
			}
		}

		///<summary>
		///Default Constructor
		///</summary>
		public MMArrayStats()
		{
			m_msgsIn	= 0;
			m_msgsOut	= 0;
			m_msgsSpam	= 0;
			m_msgsVirus = 0;

			// Zero-length arrays let Threats and Folders iterate without null checks on a
			// default-constructed object.
			m_pThreats  = new MMStatsCount[0];

			m_numQuarantined		= 0;
			m_pFolders = new MMStatsCount[0];
			m_numQuarantinesPerMsg = 0;
		}


		///<summary>
		///The number of messages successfully received
		///</summary> 
		public uint			MsgsIn		 { get { return m_msgsIn; } }
		///<summary>
		///The number of messages successfully transmitted
		///</summary> 
		public uint			MsgsOut		 { get { return m_msgsOut; } }
		///<summary>
		///Total messages handled - MsgsIn + MsgsOut
		///</summary> 
		public uint         MsgsTotal { get { return m_msgsOut + m_msgsIn; } }
		///<summary>
		///Messages handled that were considered spam
		///</summary> 
		public uint			MsgsSpam	 { get { return m_msgsSpam; } }
		///<summary>
		///Messages handled that were considered viri
		///</summary> 
		public uint			MsgsVirus	 { get { return m_msgsVirus; } }


		///<summary>
		///SPAM and AntiVir counter totals
		///</summary> 
		public ArrayList	Threats { get { ArrayList counters = new ArrayList( m_pThreats.Length );
											  // Counters are copied into a new list, so changes to
											  // the returned list do not affect this object.
											  for( int i=0; i<m_pThreats.Length; i++ )
											  	counters.Add( m_pThreats[i] );
											  return counters; } }
		///<summary>
		///The number of quarantines occurring
		///</summary> 
		public uint			NumQuarantined { get { return m_numQuarantined; } }
		///<summary>
		///The number of quarantines per message occurring
		///</summary> 
		public uint			NumQuarantinedPerMsg { get { return m_numQuarantinesPerMsg; } }
		///<summary>
		///Quarantine folder counter totals
		///</summary> 
		public ArrayList    Folders { get { ArrayList counters = new ArrayList( m_pFolders.Length );
											  for( int i=0; i<m_pFolders.Length; i++ )
												  counters.Add( m_pFolders[i] );
											  return counters; } }
		}
	#endregion

	#region MMLicenseDetails
	///<summary>
	///Return from calls to web interface get license functions
	///</summary>
	public class MMLicenseDetails
	{
		private MMLicenseType	licenseType;
		private string			licenseTypeStr;
		private string			licenseKey;
		private bool			unlimitedTime;
		private DateTime		startTime;
		private DateTime		endTime;
		private int				users;
		private int				secondaryUsers;
		private string			product;
		private byte			flags;
		private bool			isExpired;
		private string			errorStr;

		public unsafe MMLicenseDetails( LantaLia.RPCClient.at* licenseDetails )
		{
			unsafe
			{
				// The native integer is cast straight to MMLicenseType. An unexpected value
				// becomes an undefined enum member, not an error.
				licenseType		= (MMLicenseType)licenseDetails->m_license;
				licenseTypeStr  = new string( licenseDetails->m_pLicenseType );
				licenseKey		= new string( licenseDetails->m_pLicenseKey );
				unlimitedTime	= licenseDetails->m_unlimitedTime == 0 ? false : true;
				startTime		= DateTimeUtils.TimetToDateTime( licenseDetails->m_taStart );
				endTime			= DateTimeUtils.TimetToDateTime( licenseDetails->m_taEnd );
				users			= licenseDetails->m_users;
				secondaryUsers	= licenseDetails->m_secondaryUsers;
				product			= new string( licenseDetails->m_pProductName );
				flags			= licenseDetails->m_flags;
				isExpired		= licenseDetails->m_isExpired == 0 ? false : true;
				errorStr		= new string( licenseDetails->m_pErrorStr );
			}
		}

		///<summary>
		///Empty constructor
		///</summary>
		public MMLicenseDetails()
		{
			// The default license type is ltWebTrial, the zero value. startTime and endTime are
			// not set here, so they stay at DateTime.MinValue.
			licenseType =		MMLicenseType.ltWebTrial;
			licenseTypeStr =	"";
			licenseKey =		"";
			unlimitedTime =		false;
			users =				0;
			secondaryUsers =	0;
			product =			"";
			flags =				0;
			isExpired =			false;
			errorStr =			"";
		}

		///<summary>
		///Number of licenses
		///</summary> 
		public int	 Users		 { get { return users; } }
		///<summary>
		///Is the license valid for all time - true means no expiry date
		///</summary> 
		public bool  UnlimitedTime  { get { return unlimitedTime; } }
		///<summary>
		///Date/Time for license to expire
		///</summary> 
		public DateTime  EndTime  { get { return endTime; } }
		///<summary>
		///Has the license expired.
		///</summary> 
		public bool IsExpired  { get { return isExpired; } }
	}
	#endregion

	#region MMSpamCensorDetails
	public class MMSpamCensorDetails
	{
		private string		m_spamCensorUpdateFailedReason;
		private DateTime	m_spamCensorLastChk;
		private DateTime	m_spamCensorNextChk;
		private DateTime	m_spamCensorLastUpdate;
		private bool		m_spamCensorUpdateFailed;
		private string		m_spamCensorVersion;

		public unsafe MMSpamCensorDetails(bool* updateFailed, ATL.c* updateFailedReason, int* lastCheckTime, int* nextCheckTime, int* lastUpdateTime, ATL.c* lastVersion)
		{
			this.m_spamCensorLastChk	= DateTimeUtils.TimetToDateTime( *lastCheckTime );
			this.m_spamCensorNextChk	= DateTimeUtils.TimetToDateTime( *nextCheckTime );
			this.m_spamCensorLastUpdate = DateTimeUtils.TimetToDateTime( *lastUpdateTime );
			// The native bool is read as one byte, and any non-zero byte counts as failed.
			this.m_spamCensorUpdateFailed	= *(byte*)updateFailed != 0 ? true:false;
			// Both ATL strings are read through NativeHelpers.GetStringBuffer and copied into
			// managed strings before the constructor returns.
			this.m_spamCensorUpdateFailedReason	= new string( NativeHelpers.GetStringBuffer( (ATL.cc*)updateFailedReason ) );
			this.m_spamCensorVersion = new string( NativeHelpers.GetStringBuffer( (ATL.cc*)lastVersion ) );
		}

		///<summary>
		///Default constructor
		///</summary>
		public MMSpamCensorDetails( )
		{
			// Only the failure flag and reason are set here. The dates stay at DateTime.MinValue
			// and the version stays null.
			m_spamCensorUpdateFailed	= false;
			m_spamCensorUpdateFailedReason  = "";
		}

		///<summary>
		///Date/Time of last check for updated SpamCensor definitions
		///</summary> 
		public DateTime LastCheck{ get { return m_spamCensorLastChk; } }

		///<summary>
		///Date/Time of next scheduled check for SpamCensor updates
		///</summary> 
		public DateTime NextCheck{ get { return m_spamCensorNextChk; } }

		///<summary>
		///Date/Time of the last SpamCensor definition update
		///</summary> 
		public DateTime LastUpdate{ get { return m_spamCensorLastUpdate; } }

		///<summary>
		///Was the last Spam Censor binary or definition update unsuccessful
		///</summary> 
		public bool IsUpdateFailure{ get { return m_spamCensorUpdateFailed; } }

		///<summary>
		///If the SpamCensor update failed - the reason for the failure
		///</summary> 
		public string UpdateFailureReason{ get { return m_spamCensorUpdateFailedReason; } }

		///<summary>
		///The version of the SpamCensor definition
		///</summary> 
		public string SpamCensorVersion{ get { return m_spamCensorVersion; } }
	}
	#endregion

	#endregion

	#region ServerManager
	///<summary>
	///Communicate with the MailMarshal Service Manager (SM)
	///For Help: Review the MailMarshal SE Administration Guide chapter on the Web Service
	///		 or the methods available in the C++ object CConsoleManager in Console.dll
	///</summary>
	public partial class ServerManager : ArrayMgrConnection
	{
		/// <summary>
		/// This is a static field and not readonly, so one value is shared by every ServerManager
		/// instance.
		/// </summary>
		public static string ServiceManagerUuid;
		public const int MailMarshalRpcInterfaceVersion = 6;

		unsafe private LantaLia.RPCClient.CServicesManager*	m_pSM;
		unsafe private LantaLia.RPCClient.CConsoleManager*	m_pCM;

		///<summary>
		///Supply connection data to RPC Service to establish a connection to the server
		///</summary> 
		public bool Connect( string server,  ushort port, string user, string domain, string password )
		{
			unsafe
			{
				// The console manager binding is connected first. If it fails, the service manager
				// is never attempted, so false means neither binding was opened by this call.
				if( !Connect( (CRPCBinding*)m_pCM, server, port, user, domain, password ) )
					return false;

				// A false result here can still leave the console manager binding connected from
				// the step above.
				return Connect( (CRPCBinding*)m_pSM, server, port, user, domain, password );
			}
		}
	}
	#endregion

	#region MailFolder
	///<summary>
	///Accessed by QuarantineManager methods
	///Describes an quarantine folder and it's properties
	///</summary>
	public class MailFolder
	{
		private int		m_folderId;
		private int		m_parentId;
		private string	m_pName;
		private string	m_pPath;
		private int		m_numFiles;
		private int		m_folderType; //MMConsoleFolderType
		private int		m_retention; //days
		private bool	m_isDeleted;
		private int		m_iconIndex;
		private ushort	m_rights;
		private bool	m_isReadOnly;
		private bool	m_isPassThru;

		public static unsafe implicit operator MailFolder(RuleFolderItem* pCopyFrom)
		{
			unsafe
			{
				MailFolder folder = new MailFolder();

				folder.m_folderId	= pCopyFrom->m_folderId;
				folder.m_parentId	= pCopyFrom->m_parentId;
				// Name and path are copied into managed strings, so the MailFolder remains valid
				// after the native item is freed.
				folder.m_pName		= new string( pCopyFrom->m_name );
				folder.m_pPath		= new string( pCopyFrom->m_path );
				folder.m_numFiles	= pCopyFrom->m_numFilesTotal;
				folder.m_folderType = pCopyFrom->m_type;
				// Retention is always in days, as the server sends it.
				folder.m_retention	= pCopyFrom->m_retention; //number of days before removed - always 'days' serverside
				folder.m_isDeleted	= pCopyFrom->m_isDeleted == 0 ? false : true;
				folder.m_iconIndex	= pCopyFrom->m_iIcon;
				folder.m_isReadOnly = pCopyFrom->m_isReadOnly == 0 ? false : true;
				// m_rights is not copied from the native item and stays 0 until SetRights is
				// called.
				folder.m_isPassThru = pCopyFrom->m_PassThrough == 0 ? false : true;

				return folder;
			}
		}


		public static MailFolder MakeRootFolder()
		{
			MailFolder folder = new MailFolder(); //root

			// The root is a synthetic container whose parent is fidNone. Real folders can attach
			// to it through fidRoot.
			folder.m_folderId	= (int)MMWellKnownFolderId.fidRoot;
			folder.m_parentId	= (int)MMWellKnownFolderId.fidNone;
			folder.m_pName		= "Folders";
			folder.m_pPath		= "";
			folder.m_numFiles	= 0;
			folder.m_folderType = (int)MMConsoleFolderType.ftContainer; //MMConsoleFolderType
			// The root retention is fixed at 7 days and does not come from the server.
			folder.m_retention	= 7; //days
			folder.m_isDeleted	= false;
			folder.m_iconIndex	= 0;
			folder.m_rights		= 0;
			folder.m_isReadOnly	= false;
			folder.m_isPassThru = false;

			return folder;
		}

		///<summary>
		///Readable name of the folder - does not include parent folder path
		///</summary> 
		public string FolderName { get { return m_pName; } }
		///<summary>
		///Full folder path including name of folder
		///</summary> 
		public string FolderPath { get { return m_pPath; } }
		///<summary>
		///System assigned unique folder id
		///</summary> 
		public int FolderID { get { return m_folderId; } }
		///<summary>
		///ID of this folders parent folder
		///</summary> 
		public int ParentFolderID { get { return m_parentId; } }
		///<summary>
		///Can be container, standard, special, parking or deleted
		///See MMConsoleFolderType
		///</summary> 
		public int FolderType { get { return m_folderType; } }
		///<summary>
		///Number of days that messages in this folder are kept prior to removal
		///</summary> 
		public int FolderRetentionDays { get { return m_retention; } }
		///<summary>
		///Number of Messages in this folder
		///</summary> 
		public int NumFiles { get { return m_numFiles; } }

		///<summary>
		///Flag indicates whether this folder is no longer used and can be deleted
		///</summary> 
		public bool IsDeleted { get { return m_isDeleted; } }

		///<summary>
		///Future use - not populated
		///</summary> 
		public int IconIndex { get { return m_iconIndex; } }

		///<summary>
		///Access rights of the connected account to the folder (FolderRights), set by QuarantineManager.GetAllFolders
		///</summary> 
		public ushort Rights { get { return m_rights; } }

		///<summary>
		///Flag to indicate whether this folder cannot contain messages
		///any attempt to add a message to this type of folder will fail
		///</summary> 
		public bool IsReadOnly { get { return m_isReadOnly; } }

		///<summary>
		///Sets the access rights that the Array Manager reports for the connected account
		///</summary> 
		public void SetRights( ushort rights )
		{
			m_rights = rights;
		}

		///<summary>
		///Flag to indicate if messages in this folder (submitted to rules) will
		///bypass rule processing and be put straight into this folder
		///</summary> 
		public bool IsPassThru{ get { return m_isPassThru; } }
	}
	#endregion

	#region MailDayFolder
	///<summary>
	///Accessed by QuarantineManager.GetMessage method
	///Contains details about a specific 'day' of messages
	///</summary>
	public partial class MailDayFolder
	{
		private DateTime m_startTime;
		private DateTime m_endTime;
		private int	    m_numFiles;

		public MailDayFolder()
		{
			m_numFiles = 0;
			// Both times start as the current local time, with a zero file count.
			m_startTime = DateTime.Now;
			m_endTime	= DateTime.Now;
		}

		///<summary>
		///The start of the day in terms of 0 hours 0 minutes 0 seconds
		///e.g 2006/31/06 00:00:00
		///</summary> 
		public DateTime StartTime { get { return m_startTime; } }
		///<summary>
		///The end of the day in terms of 23 hours 59 minutes 59 seconds
		///e.g. 2006/31/06 23:59:59
		///</summary> 
		public DateTime EndTime { get { return m_endTime; } }

		///<summary>
		///The total number of messages in the folder on this day
		///</summary> 
		public int NumFiles { get { return m_numFiles; } }
	}
	#endregion

	#region QuarantineManager
	///<summary>
	///Communicate with the MailMarshal Service Manager (SM) 
	///For Help: Review the MailMarshal SE Administration Guide chapter on the Web Service
	///		 or the methods available in the C++ object CQuarantineManager in Console.dll
	///</summary>
	public partial class QuarantineManager  : ArrayMgrConnection
	{
		unsafe private LantaLia.RPCClient.CQuarantineManager*  m_pQM;

		///<summary>
		///Supply connection data to RPC Service to establish a connection to the server
		///</summary> 
		public bool Connect( string server,  ushort port, string user, string domain, string password )
		{
			unsafe
			{
				return Connect( (CRPCBinding*)m_pQM, server, port, user, domain, password );
			}
		}

		private unsafe void MakeMessagePropsArray( bp* msgProps, MessageProps[] managedMsgProps )
		{
			int dwNumProps = managedMsgProps.Length;

			// The native array is resized to hold exactly the managed count before any element is
			// written.
			NativeHelpers.SetArrayCount( (ATL.cu*)msgProps, (uint)dwNumProps, -1 );

			unsafe
			{
				for( int i=0; i<dwNumProps; i++ )
				{
					// This guard stops a write past the native array if the resize produced fewer
					// elements than requested. In that case an HRESULT error is thrown.
					if( (uint)i >= (uint)msgProps->m_nSize )
					{
						NativeHelpers.ThrowHResult( -0x7ff8ffa9 );
						return;
					}
					// Elements are addressed with a stride of one native message key.
					IntPtr arr_mem = msgProps->m_p + i * sizeof(MessageKeyItem);
					MessageProps.op_ProcessMessageKey( managedMsgProps[i], arr_mem );
				}
			}
		}

		/// <summary>
		/// Only non-zero string fields are freed. Each field must be owned by this search structure
		/// and must not have been freed already.
		/// </summary>
		private unsafe void FreeSearchParams( SearchParams* search )
		{
			unsafe
			{
				if( search->m_FileName != 0 )
					NativeHelpers.FreeString( search->m_FileName );

				if( search->m_PartialKey != 0 )
					NativeHelpers.FreeString( search->m_PartialKey );

				if( search->m_SenderPrinciple != 0 )
					NativeHelpers.FreeString( search->m_SenderPrinciple );

				if( search->m_SenderSearch != 0 )
					NativeHelpers.FreeString( search->m_SenderSearch );

				if( search->m_RecipientSearch != 0 )
					NativeHelpers.FreeString( search->m_RecipientSearch );

				if( search->m_DateTime != 0 )
					NativeHelpers.FreeString( search->m_DateTime );
			}
		}
	}
	#endregion

	#region SpamManager
	///<summary>
	///Communicate with the MailMarshal Service Manager (SM) 
	///For Help: Review the MailMarshal SE Administration Guide chapter on the Web Service
	///		 or the methods available in the C++ object CSpamManager in Console.dll
	///</summary>
	public partial class SpamManager : ArrayMgrConnection
	{
		private unsafe LantaLia.RPCClient.CSpamManager* m_pSM;

		///<summary>
		///Supply connection data to RPC Service to establish a connection to the server
		///</summary> 
		public bool Connect( string server,  ushort port, string user, string domain, string password )
		{
			unsafe
			{
				return Connect( (CRPCBinding*)m_pSM, server, port, user, domain, password );
			}
		}
	}
	#endregion

	#region SpamAlias
	///<summary>
	///Accessed by SpamManager methods
	///Describes an email alias
	///</summary>
	public class SpamAlias
	{
		public string		m_alias;
		public bool			m_fromAD;
		public bool			m_isPrimary;
	}
	#endregion

}
