// Stand-in for the product's native RPC client library: the native structures that the interop
// library (001_MMWebInterface) reads through pointers, laid out as it reads them. The stand-in client
// (Client.cs) fills them in unmanaged memory from what the Array Manager stand-in sends back.
using System;
using System.Runtime.InteropServices;

namespace ATL
{
	/// <summary>Native wide string object: one pointer to a null-terminated UTF-16 buffer.</summary>
	public unsafe struct CStringW
	{
		public char* m_pszData;

		public void Construct()
		{
			m_pszData = null;
			SetString("");
		}

		public char* GetString()
		{
			return m_pszData;
		}

		public void SetString(string value)
		{
			if (m_pszData != null)
				Marshal.FreeHGlobal((IntPtr)m_pszData);
			m_pszData = LantaLia.RPCClient.NativeHelpers.AllocString(value);
		}
	}

	/// <summary>Native string object handed out for out-parameters; same layout as cc.</summary>
	public unsafe struct c
	{
		public char* m_pszData;
	}

	/// <summary>The string buffer view of a c.</summary>
	public unsafe struct cc
	{
		public char* m_pszData;
	}

	/// <summary>Native growable array header (data pointer, element count); same layout as bp.</summary>
	public unsafe struct cu
	{
		public IntPtr m_pData;
		public int m_nSize;
	}
}

/// <summary>One part (body, attachment, nested mail) of a quarantined message.</summary>
public unsafe struct MessageComponent
{
	public char* m_name;
	public char* m_path;
	public char* m_type;
	public char* m_mimeType;
	public uint m_size;
	public uint nesting;
	public int topLevel;
}

/// <summary>Header, body and component list of one quarantined message.</summary>
public unsafe struct MessageDetails
{
	public char* m_from;
	public char* m_recipients;
	public char* m_subject;
	public uint m_size;
	public long m_date;
	public char* m_msgPath;
	public char* m_body;
	public char* m_whyHistory;
	public int m_isHistory;
	public int m_hasVirus;
	public uint m_numComponents;
	public MessageComponent* m_pComponents;
}

namespace LantaLia.RPCClient
{
	/// <summary>Native exception: error code and text.</summary>
	public unsafe struct CRPCException
	{
		public int m_dwCode;
		public ATL.CStringW m_strwhat;
	}

	/// <summary>Sender service statistics.</summary>
	public unsafe struct ax
	{
		public int m_dwNoMessages, m_dwNoRecipients, m_dwNoSentMessagesIn, m_dwNoSentMessagesOut;
		public int m_dwCurrentBytesPerSecondIn, m_dwCurrentBytesPerSecondOut, m_dwNoThreads;
		public int m_dwNoApplicationFails, m_dwNoDelayed, m_dwNoUnRetriableOther, m_dwNoUnRetriableResponse;
		public long m_u64BytesSentIn, m_u64BytesSentOut;
		public int m_bDialUpConnection, m_bRasLinkUp;
		public long m_uptime, m_lastConfigLoad, m_nextSendTime, m_nextPollTime;
		public SenderThreadDetails* m_threadSender_ptr;
	}

	/// <summary>Receiver service statistics.</summary>
	public unsafe struct av
	{
		public int m_dwNoReceivedMessagesIn, m_dwNoReceivedMessagesOut;
		public int m_dwCurrentBytesPerSecondIn, m_dwCurrentBytesPerSecondOut, m_dwNoThreads;
		public long m_u64BytesReceivedIn, m_u64BytesReceivedOut;
		public long m_uptime, m_lastConfigLoad;
		public int m_dwSecBehind;
		public ReceiverThreadDetails* m_threadReceiver_ptr;
	}

	/// <summary>One sending thread.</summary>
	public unsafe struct SenderThreadDetails
	{
		public int m_threadId;
		public char* m_wStrSender, m_wStrRecipients, m_wStrDomain, m_wStrMessageName;
		public uint m_domainIP;
		public int m_size, m_bytesSent, m_bytesPerSecond, m_isInternal, m_state;
		public long m_startTime;
	}

	/// <summary>One receiving thread.</summary>
	public unsafe struct ReceiverThreadDetails
	{
		public int m_threadId;
		public char* m_wStrSender, m_wStrRecipients, m_wStrHelloName, m_wStrDNSPtrName;
		public uint m_senderIP;
		public int m_bytesReceived, m_bytesPerSecond, m_state;
		public long m_startTime;
	}

	/// <summary>One named counter.</summary>
	public unsafe struct StatsCount
	{
		public int m_dwId;
		public char* m_pName;
		public uint m_count;
	}

	/// <summary>Array statistics.</summary>
	public unsafe struct be
	{
		public uint m_msgsIn, m_msgsOut, m_msgsSpam, m_msgsVirus;
		public uint m_numThreats, m_numQuarantines, m_numQuarantinesPerMsg, m_numFolders;
		public StatsCount* m_pStatsThreats;
		public StatsCount* m_pStatsFolders;
	}

	/// <summary>Licence details (data only).</summary>
	public unsafe struct at
	{
		public int m_license;
		public char* m_pLicenseType, m_pLicenseKey, m_pProductName, m_pErrorStr;
		public int m_unlimitedTime, m_isExpired;
		public long m_taStart, m_taEnd;
		public int m_users, m_secondaryUsers;
		public byte m_flags;
	}

	/// <summary>Native array of message keys (same layout as ATL.cu).</summary>
	public unsafe struct bp
	{
		public IntPtr m_p;
		public int m_nSize;
	}

	/// <summary>The key of one quarantined message, as held in a bp array.</summary>
	public unsafe struct MessageKeyItem
	{
		public char* m_messageName, m_edition, m_recipient;
		public long m_blockNumber;
		public long m_timeLogged;
		public int m_serverId, m_folderId;
	}

	/// <summary>One quarantined (or queued) message as listed.</summary>
	public unsafe struct MessageInfo
	{
		public int m_blockRecipientIndex;
		public long m_blockNumber;
		public char* m_messageName, m_edition, m_recipient, m_sender, m_subject, m_description;
		public char* m_classificationName, m_messageBody, m_folderName;
		public int m_size;
		public long m_timeArrived, m_timeLogged;
		public int m_actionType, m_classification, m_serverId, m_folderId, m_sessionNumber;
		public int m_deleted, m_hasAttachments;
	}

	/// <summary>One MX record of a queued domain.</summary>
	public unsafe struct MXDetails
	{
		public char* m_wStrName;
		public int m_type, m_priority;
		/// <summary>Seconds to live; uint.MaxValue means never expires.</summary>
		public uint m_ttl;
		public uint m_numAddresses;
		public uint* m_pAddresses;
	}

	/// <summary>One queued domain with its MX records and messages.</summary>
	public unsafe struct DomainDetails
	{
		public char* m_wStrName, m_wStrLastConnectionError;
		public int m_retries, m_activeThreads;
		public long m_nextRetryTime;
		public uint m_numMXList, m_noMessageList;
		public MXDetails* m_pMXDetailsList;
		public MessageInfo* m_pMessageList;
	}

	/// <summary>One queued domain as listed.</summary>
	public unsafe struct DomainInfo
	{
		public char* m_domainName;
		public int m_gotSpecialRoute, m_retries, m_activeThreads, m_noMessages;
		public long m_nextRetryTime;
	}

	/// <summary>One classification.</summary>
	public unsafe struct ClassificationInfo
	{
		public int m_code, m_id, m_type;
		public char* m_wStrName;
	}

	/// <summary>One quarantine folder, with the rights of the connected account on it.</summary>
	public unsafe struct RuleFolderItem
	{
		public int m_folderId, m_parentId, m_numFilesTotal, m_type, m_retention, m_iIcon;
		public char* m_name, m_path;
		public int m_isDeleted, m_isReadOnly, m_PassThrough;
		public int m_rights;
	}

	/// <summary>Search filter of a message search.</summary>
	public unsafe struct SearchParams
	{
		public long m_blockNumber;
		public int m_actionType, m_classification, m_endTime, m_folderId, m_maxSize, m_minSize, m_startTime;
		public bool m_forwardsOnly, m_searchHistory, m_toOrFrom, m_blankSubjectSearch;
		public char* m_fromDomain, m_fromUser, m_messageName, m_subject, m_toDomain, m_toUser;
		public int m_FileName, m_PartialKey, m_SenderPrinciple, m_SenderSearch, m_RecipientSearch, m_DateTime;
	}
}

namespace LantaLia.MailMarshal.DataAccess
{
	public static class DateTimeUtils
	{
		/// <summary>Seconds since 1970-01-01 UTC, as local time.</summary>
		public static DateTime TimetToDateTime(long t)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(t).ToLocalTime();
		}
	}
}
