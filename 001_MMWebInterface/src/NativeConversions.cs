/*
 * Links the managed wrapper classes to the native RPC client. Constructors create the native
 * manager objects that each wrapper's calls go through. Conversion members copy native records
 * into managed objects: strings through new string, times through TimetToDateTime or Java
 * milliseconds. Going the other way, MessageProps fills a native key record for the native calls
 * that take a message key. ToTimet and JavaTimeToDateTime are the shared time conversions, and
 * InitInterface starts and stops the RPC runtime.
 */
using System;
using System.Runtime.InteropServices;
using LantaLia.RPCClient;
using LantaLia.MailMarshal.DataAccess;

namespace MMWebInterface
{
	public partial class ArrayMgrConnection
	{
		/// <summary>
		/// Connects one native binding; false when the server refuses the credentials, an
		/// RPCException when it cannot be reached.
		/// </summary>
		protected static unsafe bool Connect(CRPCBinding* binding, string server, ushort port, string user, string domain, string password)
		{
			try
			{
				return binding->Connect(server, port, user, domain, password);
			}
			catch (RPCClientException ex)
			{
				// The native error is rethrown as RPCException, so callers catch one type
				// whichever binding failed.
				throw new RPCException(ex.Native);
			}
		}

		/// <summary>Seconds since 1970 UTC as sent by the native side, for values going back to it.</summary>
		internal static long ToTimet(DateTime time)
		{
			// The time is moved to UTC before subtracting, so a local DateTime and its UTC
			// equivalent give the same value; 1970-01-01 00:01:40.9 UTC gives 100, since the cast
			// drops the fraction.
			return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		/// <summary>Milliseconds since 1970 UTC (Java time), as local time.</summary>
		internal static DateTime JavaTimeToDateTime(long time)
		{
			// 86400000 ms is 1970-01-02 00:00 UTC, then shifted to the machine's local zone.
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(time).ToLocalTime();
		}
	}

	public partial class InitInterface
	{
		static void __crt_dll_initialize()
		{
			// Paired with __crt_dll_terminate, which stops the same runtime.
			RPCRuntime.Initialize();
		}

		static void __crt_dll_terminate()
		{
			RPCRuntime.Terminate();
		}
	}

	public partial class AlertsManager
	{
		public unsafe AlertsManager()
		{
			// GetAllAlerts calls through m_pCM; m_pSM is the services manager.
			m_pSM = NativeHelpers.New<CServicesManager>();
			m_pCM = NativeHelpers.New<CConsoleManager>();
		}
	}

	public partial class ServerManager
	{
		public unsafe ServerManager()
		{
			m_pSM = NativeHelpers.New<CServicesManager>();
			m_pCM = NativeHelpers.New<CConsoleManager>();
		}
	}

	public partial class QuarantineManager
	{
		public unsafe QuarantineManager()
		{
			// Only one native manager is needed; every quarantine call goes through m_pQM.
			m_pQM = NativeHelpers.New<CQuarantineManager>();
		}
	}

	public partial class SpamManager
	{
		public unsafe SpamManager()
		{
			m_pSM = NativeHelpers.New<CSpamManager>();
		}
	}

	public partial class MessageProps
	{
		public MessageProps()
		{
		}

		/// <summary>Writes this message's key into one native key record.</summary>
		public static unsafe void op_ProcessMessageKey(MessageProps This, IntPtr That)
		{
			MessageKeyItem* key = (MessageKeyItem*)That;
			// The key record gets unmanaged copies made by NativeHelpers.AllocString, not pointers
			// into the managed strings.
			key->m_messageName = NativeHelpers.AllocString(This.m_messageName);
			key->m_edition = NativeHelpers.AllocString(This.m_edition);
			key->m_recipient = NativeHelpers.AllocString(This.m_Recipient);
			key->m_blockNumber = This.m_blockNo;
			// ToTimet turns the local time logged back into seconds since 1970 UTC.
			key->m_timeLogged = ArrayMgrConnection.ToTimet(This.m_timeLogged);
			key->m_serverId = This.m_serverID;
			key->m_folderId = This.m_folderID;
		}
	}

	public partial class Message
	{
		public static unsafe implicit operator Message(MessageInfo* that)
		{
			Message m = new Message();
			m.m_blockRecipientIndex = that->m_blockRecipientIndex;
			m.m_blockNumber = that->m_blockNumber;
			m.m_messageName = new string(that->m_messageName);
			m.m_edition = new string(that->m_edition);
			m.m_recipient = new string(that->m_recipient);
			m.m_sender = new string(that->m_sender);
			m.m_subject = new string(that->m_subject);
			m.m_description = new string(that->m_description);
			m.m_classificationName = new string(that->m_classificationName);
			m.m_size = that->m_size;
			// With integer division, sizes from 1024 up round up to whole KB: 1025 bytes gives
			// (1025 + 1023) / 1024 = 2 KB, 1024 gives 1 KB, and 1023 stays "1023 bytes".
			m.m_displaySize = (that->m_size < 1024) ? that->m_size + " bytes" : ((that->m_size + 1023) / 1024) + " KB";
			m.m_timeArrived = DateTimeUtils.TimetToDateTime(that->m_timeArrived);
			m.m_timeLogged = DateTimeUtils.TimetToDateTime(that->m_timeLogged);
			m.m_actionType = that->m_actionType;
			m.m_classification = that->m_classification;
			m.m_serverId = that->m_serverId;
			m.m_folderId = that->m_folderId;
			m.m_sessionNumber = that->m_sessionNumber;
			m.m_deleted = (MessageDeletedValue)that->m_deleted;
			// Nonzero means the message has attachments.
			m.m_hasAttachments = that->m_hasAttachments != 0;
			m.m_messageBody = new string(that->m_messageBody);
			m.m_folderName = new string(that->m_folderName);
			return m;
		}
	}

	public partial class MessageDetails
	{
		/// <summary>Copies the native header, body and every component.</summary>
		public static unsafe MessageDetails op_Assign(MessageDetails This, global::MessageDetails* That)
		{
			This.m_from = new string(That->m_from);
			This.m_recipients = new string(That->m_recipients);
			This.m_subject = new string(That->m_subject);
			This.m_size = That->m_size;
			This.m_date = DateTimeUtils.TimetToDateTime(That->m_date);
			This.m_msgPath = new string(That->m_msgPath);
			This.m_body = new string(That->m_body);
			This.m_whyHistory = new string(That->m_whyHistory);
			This.m_isHistory = That->m_isHistory != 0;
			This.m_hasVirus = That->m_hasVirus != 0;
			This.m_numComponents = That->m_numComponents;
			// The array is sized from the native count; zero components gives an empty array and
			// the loop does not run.
			This.m_pComponents = new MessageComponent[That->m_numComponents];
			for (uint i = 0; i < That->m_numComponents; i++)
			{
				// Each component is built from a pointer to element i of the native array.
				This.m_pComponents[i] = new MessageComponent(&That->m_pComponents[i]);
			}
			// The object passed in is filled in place and returned, so the caller's instance and
			// the result are the same.
			return This;
		}
	}

	public partial class MessageSearchParams
	{
		public MessageSearchParams()
		{
		}

		/// <summary>A new unmanaged wide-character copy of str, or null for a null or empty string.</summary>
		static unsafe void ConvertToWCharString(string str, char** dest)
		{
			*dest = string.IsNullOrEmpty(str) ? null : NativeHelpers.AllocString(str);
		}
	}

	public partial class MMDomainInfo
	{
		static DateTime FromJavaTime(long time)
		{
			return ArrayMgrConnection.JavaTimeToDateTime(time);
		}
	}

	public partial class MMDomainDetails
	{
		static DateTime FromJavaTime(long time)
		{
			return ArrayMgrConnection.JavaTimeToDateTime(time);
		}
	}

	public partial class MMReceiverThreadDetails
	{
		static DateTime FromJavaTime(long time)
		{
			return ArrayMgrConnection.JavaTimeToDateTime(time);
		}
	}

	public partial class MMSenderThreadDetails
	{
		static DateTime FromJavaTime(long time)
		{
			return ArrayMgrConnection.JavaTimeToDateTime(time);
		}
	}

	public partial class MMMXDetails
	{
		/// <summary>Copies one native MX record; a TTL of uint.MaxValue seconds never expires.</summary>
		public unsafe MMMXDetails(MXDetails* that)
		{
			m_name = new string(that->m_wStrName);
			m_type = (MXType)that->m_type;
			m_priority = that->m_priority;
			// Any other TTL is a plain count of seconds: 3600 gives one hour.
			m_ttl = that->m_ttl == uint.MaxValue ? TimeSpan.MaxValue : TimeSpan.FromSeconds(that->m_ttl);
			// The addresses are copied element by element into a managed array of the native
			// length.
			m_addresses = new uint[that->m_numAddresses];
			for (uint i = 0; i < that->m_numAddresses; i++)
			{
				m_addresses[i] = that->m_pAddresses[i];
			}
		}
	}
}
