// Stand-in for the product's native RPC client library: the server, service, queue, alert,
// statistics, licence and spam-definition calls of the services and console managers, the native
// records they hand back, and the records of that part of the Array Manager stand-in's state.
// Times in the records are seconds relative to the time the data file was loaded (negative: before
// it); GetLoadTime gives that time (seconds since 1970 UTC).
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml.Serialization;

namespace LantaLia.RPCClient
{
	public partial interface IArraySession
	{
		/// <summary>When the data file was loaded (seconds since 1970 UTC); record times count from it.</summary>
		long GetLoadTime();
		/// <summary>False when the server does not offer that interface uuid, version and service type.</summary>
		bool ValidateInterface(string uuid, int version, int serviceType);
		List<ServerRecord> GetServers();
		ServerRecord GetServer(int serverId);
		void KillSenderMessage(int serverId, string messageName, bool notify);
		void ProcessDomainNow(int serverId, string domain, bool specialRoute);
		void DialNow(int serverId);
		List<AlertRecord> GetAlerts(bool activeOnly);
		StatisticsRecord GetStatistics();
		SpamDefinitionRecord GetSpamDefinitions();
		LicenceRecord GetLicence();
		ArrayStatusRecord GetArrayStatus();
	}

	public partial class ArrayState
	{
		[XmlArray("Servers"), XmlArrayItem("Server")] public List<ServerRecord> Servers = new List<ServerRecord>();
		[XmlArray("Alerts"), XmlArrayItem("Alert")] public List<AlertRecord> Alerts = new List<AlertRecord>();
		[XmlElement] public StatisticsRecord Statistics = new StatisticsRecord();
		[XmlElement] public SpamDefinitionRecord SpamDefinitions = new SpamDefinitionRecord();
		[XmlElement] public LicenceRecord Licence = new LicenceRecord();
		[XmlElement] public ArrayStatusRecord ArrayStatus = new ArrayStatusRecord();
		/// <summary>Seconds since 1970 UTC when the data file was read.</summary>
		[XmlIgnore] public readonly long LoadTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	/// <summary>One server of the array, with its services; a running receiver / sender has its record.</summary>
	[Serializable]
	public class ServerRecord
	{
		[XmlAttribute] public int Id;
		[XmlAttribute] public string Name = "", Description = "", Location = "", TimeZoneName = "", ProductVersion = "";
		[XmlAttribute] public string OSVersion = "", State = "", DisconnectedReason = "";
		[XmlAttribute] public int TimeZoneOffset;
		[XmlAttribute] public bool Active;
		[XmlAttribute] public int LastConnected, ConfigSaved;
		[XmlElement("Service")] public List<ServiceRecord> Services = new List<ServiceRecord>();
		[XmlElement] public ReceiverRecord Receiver;
		[XmlElement] public SenderRecord Sender;
	}

	[Serializable]
	public class ServiceRecord
	{
		/// <summary>MMServiceEnum value.</summary>
		[XmlAttribute] public int Id;
		[XmlAttribute] public string Name = "", Description = "", LastError = "";
		[XmlAttribute] public bool Running;
	}

	[Serializable]
	public class ReceiverRecord
	{
		[XmlAttribute] public int Started, ConfigLoaded, MessagesIn, MessagesOut, BytesPerSecondIn, BytesPerSecondOut, SecondsBehind;
		[XmlAttribute] public long BytesIn, BytesOut;
		[XmlElement("Thread")] public List<ReceiverThreadRecord> Threads = new List<ReceiverThreadRecord>();
	}

	[Serializable]
	public class ReceiverThreadRecord
	{
		[XmlAttribute] public int Id, BytesReceived, BytesPerSecond, State, Started;
		[XmlAttribute] public string Sender = "", Recipients = "", HeloName = "", DnsName = "", Address = "127.0.0.1";
	}

	/// <summary>The sender service and its queue of domains awaiting delivery.</summary>
	[Serializable]
	public class SenderRecord
	{
		[XmlAttribute] public int Started, ConfigLoaded, NextSend, NextPoll, MessagesIn, MessagesOut, BytesPerSecondIn, BytesPerSecondOut;
		[XmlAttribute] public int ApplicationFails, Delayed, UnreachableOther, UnreachableResponse;
		[XmlAttribute] public long BytesIn, BytesOut;
		[XmlAttribute] public bool DialUp, LinkUp;
		[XmlElement("Thread")] public List<SenderThreadRecord> Threads = new List<SenderThreadRecord>();
		[XmlElement("Domain")] public List<QueuedDomainRecord> Domains = new List<QueuedDomainRecord>();
	}

	[Serializable]
	public class SenderThreadRecord
	{
		[XmlAttribute] public int Id, Size, BytesSent, BytesPerSecond, State, Started;
		[XmlAttribute] public string Sender = "", Recipients = "", Domain = "", MessageName = "", Address = "127.0.0.1";
		[XmlAttribute] public bool Internal;
	}

	[Serializable]
	public class QueuedDomainRecord
	{
		[XmlAttribute] public string Name = "", LastError = "";
		[XmlAttribute] public bool SpecialRoute;
		[XmlAttribute] public int Retries, ActiveThreads;
		/// <summary>Relative seconds; 0 means retry immediately.</summary>
		[XmlAttribute] public int NextRetry;
		[XmlElement("MX")] public List<MXRecord> MXList = new List<MXRecord>();
		[XmlElement("Message")] public List<QueuedMessageRecord> Messages = new List<QueuedMessageRecord>();
	}

	[Serializable]
	public class MXRecord
	{
		[XmlAttribute] public string Name = "";
		/// <summary>MXType value.</summary>
		[XmlAttribute] public int Type, Priority;
		/// <summary>Seconds to live; 4294967295 never expires.</summary>
		[XmlAttribute] public uint Ttl;
		[XmlElement("Address")] public List<string> Addresses = new List<string>();
	}

	[Serializable]
	public class QueuedMessageRecord
	{
		[XmlAttribute] public string Name = "", Sender = "", Recipient = "", Subject = "";
		[XmlAttribute] public int Size, Arrived;
	}

	[Serializable]
	public class AlertRecord
	{
		[XmlAttribute] public int ServerId, Triggered;
		/// <summary>MMAlertType value.</summary>
		[XmlAttribute] public int Type;
		[XmlAttribute] public string TypeName = "", Node = "", Source = "", Description = "";
		[XmlAttribute] public bool Active;
	}

	/// <summary>Today's statistics of the array.</summary>
	[Serializable]
	public class StatisticsRecord
	{
		[XmlAttribute] public uint MessagesIn, MessagesOut, Spam, Virus, Quarantines, QuarantinesPerMessage;
		/// <summary>Counters by MMStatsLogThreatType.</summary>
		[XmlElement("Threat")] public List<CounterRecord> Threats = new List<CounterRecord>();
		/// <summary>Counters by quarantine folder.</summary>
		[XmlElement("Folder")] public List<CounterRecord> Folders = new List<CounterRecord>();
	}

	[Serializable]
	public class CounterRecord
	{
		[XmlAttribute] public int Id;
		[XmlAttribute] public string Name = "";
		[XmlAttribute] public uint Count;
	}

	[Serializable]
	public class SpamDefinitionRecord
	{
		[XmlAttribute] public string Version = "", FailureReason = "";
		[XmlAttribute] public bool UpdateFailed;
		[XmlAttribute] public int LastCheck, NextCheck, LastUpdate;
	}

	/// <summary>Licence details as plain data: no key, nothing is checked against it.</summary>
	[Serializable]
	public class LicenceRecord
	{
		/// <summary>MMLicenseType value.</summary>
		[XmlAttribute] public int Type;
		[XmlAttribute] public string TypeName = "", Product = "", Error = "";
		[XmlAttribute] public bool Unlimited;
		[XmlAttribute] public int Start, End, Users, SecondaryUsers;
		[XmlAttribute] public byte Flags;
	}

	[Serializable]
	public class ArrayStatusRecord
	{
		[XmlAttribute] public int ConfigSaved, UserCount;
		[XmlAttribute] public bool MailBatching, QuarantineCounts;
	}

	/// <summary>A server as listed, with its services.</summary>
	public unsafe struct ServerInfo
	{
		public int m_serverId;
		public char* m_wStrName, m_wStrDescription, m_wStrLocation, m_wStrTimeZoneName, m_wStrProductVersion;
		public char* m_wStrOSVersion, m_wStrState, m_wStrDisconnectedReason;
		public int m_timeZoneOffset, m_isActive;
		public long m_lastConnected, m_configTimeStamp;
		public uint m_numServices;
		public ServiceInfo* m_pServices;
	}

	/// <summary>One service of a server.</summary>
	public unsafe struct ServiceInfo
	{
		public int m_serviceId, m_state;
		public char* m_wStrName, m_wStrDescription, m_wStrLastError;
	}

	/// <summary>One alert.</summary>
	public unsafe struct AlertInfo
	{
		public int m_alertType, m_serverId, m_active;
		public long m_triggered;
		public char* m_wStrAlertType, m_wStrNodeName, m_wStrSource, m_wStrDescription;
	}

	static unsafe class ServerRecords
	{
		/// <summary>An IPv4 address as held natively (network byte order in memory).</summary>
		public static uint Address(string ip)
		{
			return BitConverter.ToUInt32(IPAddress.Parse(ip).GetAddressBytes(), 0);
		}

		public static T* Array<T>(int count) where T : unmanaged
		{
			return (T*)NativeHelpers.Alloc(count * sizeof(T));
		}

		public static SenderRecord Sender(ServerRecord server)
		{
			if (server.Sender == null)
				throw new InvalidOperationException("The Sender service is not running on " + server.Name);
			return server.Sender;
		}

		public static QueuedDomainRecord Domain(SenderRecord sender, string name, bool specialRoute)
		{
			foreach (QueuedDomainRecord d in sender.Domains)
				if (string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase) && d.SpecialRoute == specialRoute)
					return d;
			throw new InvalidOperationException("The domain " + name + " is not queued");
		}

		public static int Queued(SenderRecord sender)
		{
			int n = 0;
			foreach (QueuedDomainRecord d in sender.Domains)
				n += d.Messages.Count;
			return n;
		}

		/// <summary>Milliseconds since 1970 UTC (Java time) of a relative time.</summary>
		public static long JavaTime(long loadTime, int relative)
		{
			return (loadTime + relative) * 1000;
		}

		public static void Fill(DomainInfo* info, QueuedDomainRecord d, long t0)
		{
			info->m_domainName = NativeHelpers.AllocString(d.Name);
			info->m_gotSpecialRoute = d.SpecialRoute ? 1 : 0;
			info->m_retries = d.Retries;
			info->m_activeThreads = d.ActiveThreads;
			info->m_noMessages = d.Messages.Count;
			info->m_nextRetryTime = d.NextRetry == 0 ? 0 : JavaTime(t0, d.NextRetry);
		}

		public static void Fill(MessageInfo* m, QueuedMessageRecord q, int serverId, long t0)
		{
			m->m_messageName = NativeHelpers.AllocString(q.Name);
			m->m_sender = NativeHelpers.AllocString(q.Sender);
			m->m_recipient = NativeHelpers.AllocString(q.Recipient);
			m->m_subject = NativeHelpers.AllocString(q.Subject);
			m->m_edition = m->m_description = m->m_classificationName = NativeHelpers.AllocString("");
			m->m_messageBody = m->m_folderName = NativeHelpers.AllocString("");
			m->m_size = q.Size;
			m->m_timeArrived = m->m_timeLogged = t0 + q.Arrived;
			m->m_serverId = serverId;
		}
	}

	public unsafe partial struct CServicesManager
	{
		/// <summary>The interface this client speaks, as the server must offer it.</summary>
		public const string InterfaceUuid = "5d0c9a3e-7b21-4f86-a1c4-2e9b6f30d871";
		public const int InterfaceVersion = 6;
		/// <summary>RPC_S_UNKNOWN_IF: the server does not offer the interface asked for.</summary>
		public const int UnknownInterface = 1717;

		/// <summary>False when the call fails; throws UnknownInterface when the server lacks the interface.</summary>
		public bool ValidateInterfaceAndVersion(string uuid, int version, int serviceType, ATL.CStringW* err)
		{
			bool known = false;
			if (!m_binding.Call(err, s => known = s.ValidateInterface(uuid, version, serviceType)))
				return false;
			if (!known)
				throw new RPCClientException(UnknownInterface, "The interface is unknown.");
			return true;
		}

		public bool GetAllServers(ServerInfo** servers, uint* count, ATL.CStringW* err)
		{
			List<ServerRecord> list = null;
			long t0 = 0;
			if (!m_binding.Call(err, s => { list = s.GetServers(); t0 = s.GetLoadTime(); }))
				return false;
			ServerInfo* p = ServerRecords.Array<ServerInfo>(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				ServerRecord r = list[i];
				p[i].m_serverId = r.Id;
				p[i].m_wStrName = NativeHelpers.AllocString(r.Name);
				p[i].m_wStrDescription = NativeHelpers.AllocString(r.Description);
				p[i].m_wStrLocation = NativeHelpers.AllocString(r.Location);
				p[i].m_wStrTimeZoneName = NativeHelpers.AllocString(r.TimeZoneName);
				p[i].m_wStrProductVersion = NativeHelpers.AllocString(r.ProductVersion);
				p[i].m_wStrOSVersion = NativeHelpers.AllocString(r.OSVersion);
				p[i].m_wStrState = NativeHelpers.AllocString(r.State);
				p[i].m_wStrDisconnectedReason = NativeHelpers.AllocString(r.DisconnectedReason);
				p[i].m_timeZoneOffset = r.TimeZoneOffset;
				p[i].m_isActive = r.Active ? 1 : 0;
				p[i].m_lastConnected = t0 + r.LastConnected;
				p[i].m_configTimeStamp = t0 + r.ConfigSaved;
				p[i].m_numServices = (uint)r.Services.Count;
				p[i].m_pServices = ServerRecords.Array<ServiceInfo>(r.Services.Count);
				for (int j = 0; j < r.Services.Count; j++)
				{
					ServiceInfo* svc = &p[i].m_pServices[j];
					svc->m_serviceId = r.Services[j].Id;
					svc->m_state = r.Services[j].Running ? 2 : 1;
					svc->m_wStrName = NativeHelpers.AllocString(r.Services[j].Name);
					svc->m_wStrDescription = NativeHelpers.AllocString(r.Services[j].Description);
					svc->m_wStrLastError = NativeHelpers.AllocString(r.Services[j].LastError);
				}
			}
			*servers = p;
			*count = (uint)list.Count;
			return true;
		}

		public bool GetServiceStatus(int serverId, int serviceId, int* isRunning, ATL.CStringW* err)
		{
			ServerRecord server = null;
			if (!m_binding.Call(err, s => server = s.GetServer(serverId)))
				return false;
			*isRunning = 0;
			foreach (ServiceRecord svc in server.Services)
				if (svc.Id == serviceId && svc.Running)
					*isRunning = 1;
			return true;
		}

		public bool GetSenderDetails(int serverId, ax** details, ATL.CStringW* err)
		{
			SenderRecord r = null;
			long t0 = 0;
			if (!m_binding.Call(err, s => { r = ServerRecords.Sender(s.GetServer(serverId)); t0 = s.GetLoadTime(); }))
				return false;
			ax* p = NativeHelpers.New<ax>();
			p->m_dwNoMessages = p->m_dwNoRecipients = ServerRecords.Queued(r);
			p->m_dwNoSentMessagesIn = r.MessagesIn;
			p->m_dwNoSentMessagesOut = r.MessagesOut;
			p->m_dwCurrentBytesPerSecondIn = r.BytesPerSecondIn;
			p->m_dwCurrentBytesPerSecondOut = r.BytesPerSecondOut;
			p->m_dwNoThreads = r.Threads.Count;
			p->m_dwNoApplicationFails = r.ApplicationFails;
			p->m_dwNoDelayed = r.Delayed;
			p->m_dwNoUnRetriableOther = r.UnreachableOther;
			p->m_dwNoUnRetriableResponse = r.UnreachableResponse;
			p->m_u64BytesSentIn = r.BytesIn;
			p->m_u64BytesSentOut = r.BytesOut;
			p->m_bDialUpConnection = r.DialUp ? 1 : 0;
			p->m_bRasLinkUp = r.LinkUp ? 1 : 0;
			p->m_uptime = t0 + r.Started;
			p->m_lastConfigLoad = t0 + r.ConfigLoaded;
			p->m_nextSendTime = t0 + r.NextSend;
			p->m_nextPollTime = t0 + r.NextPoll;
			p->m_threadSender_ptr = ServerRecords.Array<SenderThreadDetails>(r.Threads.Count);
			for (int i = 0; i < r.Threads.Count; i++)
			{
				SenderThreadRecord t = r.Threads[i];
				SenderThreadDetails* d = &p->m_threadSender_ptr[i];
				d->m_threadId = t.Id;
				d->m_wStrSender = NativeHelpers.AllocString(t.Sender);
				d->m_wStrRecipients = NativeHelpers.AllocString(t.Recipients);
				d->m_wStrDomain = NativeHelpers.AllocString(t.Domain);
				d->m_wStrMessageName = NativeHelpers.AllocString(t.MessageName);
				d->m_domainIP = ServerRecords.Address(t.Address);
				d->m_size = t.Size;
				d->m_bytesSent = t.BytesSent;
				d->m_bytesPerSecond = t.BytesPerSecond;
				d->m_isInternal = t.Internal ? 1 : 0;
				d->m_state = t.State;
				d->m_startTime = ServerRecords.JavaTime(t0, t.Started);
			}
			*details = p;
			return true;
		}

		public bool GetReceiverDetails(int serverId, av** details, ATL.CStringW* err)
		{
			ReceiverRecord r = null;
			long t0 = 0;
			if (!m_binding.Call(err, s =>
			{
				ServerRecord server = s.GetServer(serverId);
				if (server.Receiver == null)
					throw new InvalidOperationException("The Receiver service is not running on " + server.Name);
				r = server.Receiver;
				t0 = s.GetLoadTime();
			}))
				return false;
			av* p = NativeHelpers.New<av>();
			p->m_dwNoReceivedMessagesIn = r.MessagesIn;
			p->m_dwNoReceivedMessagesOut = r.MessagesOut;
			p->m_dwCurrentBytesPerSecondIn = r.BytesPerSecondIn;
			p->m_dwCurrentBytesPerSecondOut = r.BytesPerSecondOut;
			p->m_dwNoThreads = r.Threads.Count;
			p->m_u64BytesReceivedIn = r.BytesIn;
			p->m_u64BytesReceivedOut = r.BytesOut;
			p->m_uptime = t0 + r.Started;
			p->m_lastConfigLoad = t0 + r.ConfigLoaded;
			p->m_dwSecBehind = r.SecondsBehind;
			p->m_threadReceiver_ptr = ServerRecords.Array<ReceiverThreadDetails>(r.Threads.Count);
			for (int i = 0; i < r.Threads.Count; i++)
			{
				ReceiverThreadRecord t = r.Threads[i];
				ReceiverThreadDetails* d = &p->m_threadReceiver_ptr[i];
				d->m_threadId = t.Id;
				d->m_wStrSender = NativeHelpers.AllocString(t.Sender);
				d->m_wStrRecipients = NativeHelpers.AllocString(t.Recipients);
				d->m_wStrHelloName = NativeHelpers.AllocString(t.HeloName);
				d->m_wStrDNSPtrName = NativeHelpers.AllocString(t.DnsName);
				d->m_senderIP = ServerRecords.Address(t.Address);
				d->m_bytesReceived = t.BytesReceived;
				d->m_bytesPerSecond = t.BytesPerSecond;
				d->m_state = t.State;
				d->m_startTime = ServerRecords.JavaTime(t0, t.Started);
			}
			*details = p;
			return true;
		}

		public bool GetSenderDomainList(int serverId, DomainInfo** domains, uint* count, ATL.CStringW* err)
		{
			SenderRecord r = null;
			long t0 = 0;
			if (!m_binding.Call(err, s => { r = ServerRecords.Sender(s.GetServer(serverId)); t0 = s.GetLoadTime(); }))
				return false;
			DomainInfo* p = ServerRecords.Array<DomainInfo>(r.Domains.Count);
			for (int i = 0; i < r.Domains.Count; i++)
				ServerRecords.Fill(&p[i], r.Domains[i], t0);
			*domains = p;
			*count = (uint)r.Domains.Count;
			return true;
		}

		public bool GetSenderDomainDetails(int serverId, string domain, bool specialRoute, DomainDetails** details, ATL.CStringW* err)
		{
			QueuedDomainRecord d = null;
			long t0 = 0;
			if (!m_binding.Call(err, s => { d = ServerRecords.Domain(ServerRecords.Sender(s.GetServer(serverId)), domain, specialRoute); t0 = s.GetLoadTime(); }))
				return false;
			DomainDetails* p = NativeHelpers.New<DomainDetails>();
			p->m_wStrName = NativeHelpers.AllocString(d.Name);
			p->m_wStrLastConnectionError = NativeHelpers.AllocString(d.LastError);
			p->m_retries = d.Retries;
			p->m_activeThreads = d.ActiveThreads;
			p->m_nextRetryTime = d.NextRetry == 0 ? 0 : ServerRecords.JavaTime(t0, d.NextRetry);
			p->m_numMXList = (uint)d.MXList.Count;
			p->m_pMXDetailsList = ServerRecords.Array<MXDetails>(d.MXList.Count);
			for (int i = 0; i < d.MXList.Count; i++)
			{
				MXRecord mx = d.MXList[i];
				MXDetails* m = &p->m_pMXDetailsList[i];
				m->m_wStrName = NativeHelpers.AllocString(mx.Name);
				m->m_type = mx.Type;
				m->m_priority = mx.Priority;
				m->m_ttl = mx.Ttl;
				m->m_numAddresses = (uint)mx.Addresses.Count;
				m->m_pAddresses = ServerRecords.Array<uint>(mx.Addresses.Count);
				for (int a = 0; a < mx.Addresses.Count; a++)
					m->m_pAddresses[a] = ServerRecords.Address(mx.Addresses[a]);
			}
			p->m_noMessageList = (uint)d.Messages.Count;
			p->m_pMessageList = ServerRecords.Array<MessageInfo>(d.Messages.Count);
			for (int i = 0; i < d.Messages.Count; i++)
				ServerRecords.Fill(&p->m_pMessageList[i], d.Messages[i], serverId, t0);
			*details = p;
			return true;
		}

		public bool KillSenderMessage(int serverId, string messageName, bool notify, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.KillSenderMessage(serverId, messageName, notify));
		}

		public bool ProcessDomainNow(int serverId, string domain, bool specialRoute, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.ProcessDomainNow(serverId, domain, specialRoute));
		}

		public bool DialNow(int serverId, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.DialNow(serverId));
		}
	}

	public unsafe partial struct CConsoleManager
	{
		/// <summary>The connected account's MMSecurityRights bits.</summary>
		public bool CheckAccess(int* rights, ATL.CStringW* err)
		{
			int r = 0;
			bool ok = m_binding.Call(err, s => r = s.GetRights());
			*rights = r;
			return ok;
		}

		/// <summary>The array's statistics; the stand-in keeps today's only, whatever since says.</summary>
		public bool GetArrayStats(long since, be** stats, ATL.CStringW* err)
		{
			StatisticsRecord r = null;
			if (!m_binding.Call(err, s => r = s.GetStatistics()))
				return false;
			be* p = NativeHelpers.New<be>();
			p->m_msgsIn = r.MessagesIn;
			p->m_msgsOut = r.MessagesOut;
			p->m_msgsSpam = r.Spam;
			p->m_msgsVirus = r.Virus;
			p->m_numQuarantines = r.Quarantines;
			p->m_numQuarantinesPerMsg = r.QuarantinesPerMessage;
			p->m_numThreats = (uint)r.Threats.Count;
			p->m_pStatsThreats = Counters(r.Threats);
			p->m_numFolders = (uint)r.Folders.Count;
			p->m_pStatsFolders = Counters(r.Folders);
			*stats = p;
			return true;
		}

		static StatsCount* Counters(List<CounterRecord> list)
		{
			StatsCount* p = ServerRecords.Array<StatsCount>(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				p[i].m_dwId = list[i].Id;
				p[i].m_pName = NativeHelpers.AllocString(list[i].Name);
				p[i].m_count = list[i].Count;
			}
			return p;
		}

		/// <summary>Licence details as data; the key is never handed out.</summary>
		public bool GetLicense(at** licence, ATL.CStringW* err)
		{
			LicenceRecord r = null;
			long t0 = 0;
			if (!m_binding.Call(err, s => { r = s.GetLicence(); t0 = s.GetLoadTime(); }))
				return false;
			at* p = NativeHelpers.New<at>();
			p->m_license = r.Type;
			p->m_pLicenseType = NativeHelpers.AllocString(r.TypeName);
			p->m_pLicenseKey = NativeHelpers.AllocString("");
			p->m_pProductName = NativeHelpers.AllocString(r.Product);
			p->m_pErrorStr = NativeHelpers.AllocString(r.Error);
			p->m_unlimitedTime = r.Unlimited ? 1 : 0;
			p->m_taStart = t0 + r.Start;
			p->m_taEnd = t0 + r.End;
			p->m_isExpired = !r.Unlimited && p->m_taEnd < (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds ? 1 : 0;
			p->m_users = r.Users;
			p->m_secondaryUsers = r.SecondaryUsers;
			p->m_flags = r.Flags;
			*licence = p;
			return true;
		}

		public bool GetSpamCensorData(bool* updateFailed, ATL.c* failedReason, int* lastCheck, int* nextCheck, int* lastUpdate, ATL.c* version, ATL.CStringW* err)
		{
			SpamDefinitionRecord r = null;
			long t0 = 0;
			if (!m_binding.Call(err, s => { r = s.GetSpamDefinitions(); t0 = s.GetLoadTime(); }))
				return false;
			*updateFailed = r.UpdateFailed;
			NativeHelpers.SetString(failedReason, r.FailureReason);
			*lastCheck = (int)(t0 + r.LastCheck);
			*nextCheck = (int)(t0 + r.NextCheck);
			*lastUpdate = (int)(t0 + r.LastUpdate);
			NativeHelpers.SetString(version, r.Version);
			return true;
		}

		public bool GetUserCount(int* count, ATL.CStringW* err)
		{
			int n = 0;
			bool ok = m_binding.Call(err, s => n = s.GetArrayStatus().UserCount);
			*count = n;
			return ok;
		}

		public bool GetCurrentConfigTimeStamp(long* time, ATL.CStringW* err)
		{
			long t = 0;
			bool ok = m_binding.Call(err, s => t = s.GetLoadTime() + s.GetArrayStatus().ConfigSaved);
			*time = t;
			return ok;
		}

		public bool IsMailBatchingEnabled(bool* enabled, ATL.CStringW* err)
		{
			bool b = false;
			bool ok = m_binding.Call(err, s => b = s.GetArrayStatus().MailBatching);
			*enabled = b;
			return ok;
		}

		public bool IsQuarantineCountsEnabled(bool* enabled, ATL.CStringW* err)
		{
			bool b = false;
			bool ok = m_binding.Call(err, s => b = s.GetArrayStatus().QuarantineCounts);
			*enabled = b;
			return ok;
		}

		public bool GetAllAlerts(bool activeOnly, AlertInfo** alerts, uint* count, ATL.CStringW* err)
		{
			List<AlertRecord> list = null;
			long t0 = 0;
			if (!m_binding.Call(err, s => { list = s.GetAlerts(activeOnly); t0 = s.GetLoadTime(); }))
				return false;
			AlertInfo* p = ServerRecords.Array<AlertInfo>(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				AlertRecord r = list[i];
				p[i].m_alertType = r.Type;
				p[i].m_serverId = r.ServerId;
				p[i].m_active = r.Active ? 1 : 0;
				p[i].m_triggered = t0 + r.Triggered;
				p[i].m_wStrAlertType = NativeHelpers.AllocString(r.TypeName);
				p[i].m_wStrNodeName = NativeHelpers.AllocString(r.Node);
				p[i].m_wStrSource = NativeHelpers.AllocString(r.Source);
				p[i].m_wStrDescription = NativeHelpers.AllocString(r.Description);
			}
			*alerts = p;
			*count = (uint)list.Count;
			return true;
		}
	}
}
