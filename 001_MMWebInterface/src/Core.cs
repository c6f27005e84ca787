/*
 * Wraps native RPC client records in managed classes. Most wrappers copy fields out of a native
 * struct pointer into managed fields, turning wide-character buffers into strings and nonzero
 * flags into bools, so the shown ones do not read the native memory after construction.
 * ArrayMgrConnection allocates an unmanaged ATL wide string for the last error, and its subclass
 * AlertsManager connects two native bindings one after the other. MessageDetailsContext,
 * MessageComponentData and MessageSearchParams work the other way: they allocate unmanaged blocks
 * with Marshal.AllocHGlobal and expose raw pointers for native calls to read or fill.
 * InitInterface calls the runtime's DLL initialize and terminate hooks and reports failure as a
 * return code, not as an exception.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;
using LantaLia.RPCClient;

// Using classes in managed code

namespace MMWebInterface
{
	/// <summary>
	/// Summary description for ArrayMgrConnection.
	/// </summary>
	public partial class ArrayMgrConnection
	{
		protected unsafe ATL.CStringW * m_pErrorString;

		protected unsafe ArrayMgrConnection()
		{
			// The CStringW lives in unmanaged memory from Marshal.AllocHGlobal, so the garbage
			// collector never moves it and its address can be handed to native code. Construct
			// runs the native constructor in place, because AllocHGlobal returns uninitialized
			// bytes.
			ATL.CStringW* pString = (ATL.CStringW*)Marshal.AllocHGlobal(sizeof(ATL.CStringW));
			if (pString != null)
			{
				pString->Construct();
			}
			m_pErrorString = pString;
		}
		
		public unsafe string ErrorMsg
		{
			get
			{ 
				// A null pointer yields null rather than an empty string; otherwise the native
				// buffer is copied into a new managed string on every read.
				if (m_pErrorString != null)
					return new string(m_pErrorString->GetString());
				return null;
			}
		}

		/// <summary>
		/// Suppresses finalization, so no finalizer runs for this object.
		/// </summary>
		protected void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	public class RPCException : System.ApplicationException
	{
		private string m_msg;
		private uint m_code;

		/// <summary>
		/// Copies the native exception's code and text at construction, so the managed exception
		/// stays usable after the native object is gone; rpcEx is dereferenced straight away and
		/// must be non-null.
		/// </summary>
		public unsafe RPCException(CRPCException *rpcEx)
		{
			m_code = (uint)rpcEx->m_dwCode;
			m_msg = new string(rpcEx->m_strwhat.GetString());
		}

		/// <summary>
		/// Overridden because the base ApplicationException is built without a message; this
		/// returns the text copied from the native exception.
		/// </summary>
		public override string Message
		{
			get
			{
				return m_msg;
			}
		}

		public uint Code
		{
			get
			{
				return m_code;
			}
		}
	}

	public partial class InitInterface
	{
		/// <summary>
		/// Returns 0 on success and 1 if __crt_dll_initialize throws; the exception is written to
		/// the console and not rethrown, so callers must check the return value.
		/// </summary>
		public static int minitialize()
		{
			int nRetVal = 0;
			try
			{
				__crt_dll_initialize();
			}
			catch(System.Exception ex)
			{
				System.Console.WriteLine(ex);
				nRetVal = 1;
			}
			return nRetVal;
		}
		/// <summary>
		/// Same contract as minitialize: 0 on success, 1 after printing any exception thrown by
		/// __crt_dll_terminate.
		/// </summary>
		public static int mterminate()
		{
			int nRetVal = 0;
			try
			{
				__crt_dll_terminate();
			}
			catch(System.Exception ex)
			{
				System.Console.WriteLine(ex);
				nRetVal = 1;
			}
			return nRetVal;
		}
	}

	/// <summary>
	/// Summary description for MMAlert.
	/// </summary>
	public partial class MMAlert
	{
		public MMAlert()
		{
		}
		int m_alertType;
		DateTime m_triggered;

		string m_description;

		public string Description
		{
			get
			{
				return m_description;
			}
		}

		string m_nodeName;

		/// <summary>
		/// Casts the stored integer straight to MMAlertType, so a value with no matching enum
		/// member passes through unchanged rather than being rejected.
		/// </summary>
		public MMAlertType AlertTypeId
		{
			get
			{
				return (MMAlertType)m_alertType;
			}
		}

		string m_source;

		/// <summary>
		/// The one property of MMAlert with a setter, so a caller can attach a node name to an
		/// alert after it is built.
		/// </summary>
		public string ServerNode
		{
			get
			{
				return m_nodeName;
			}
			set
			{
				m_nodeName = value;
			}
		}

		public string Source
		{
			get
			{
				return m_source;
			}
		}

		public DateTime Triggered
		{
			get
			{
				return m_triggered;
			}
		}

		String m_strAlertType;

		public String AlertTypeString
		{
			get
			{
				return m_strAlertType;
			}
		}

		bool m_active;

		public bool Active
		{
			get
			{
				return m_active;
			}
		}

		int m_serverId;

		public int ServerId
		{
			get
			{
				return m_serverId;
			}
		}
	}

	/// <summary>
	/// Summary description for AlertsManager.
	/// </summary>
	public partial class AlertsManager : ArrayMgrConnection
	{
		/// <summary>
		/// Uses the same credentials for both bindings, console manager first and services manager
		/// second. If the first connection fails it returns false without trying the second, so
		/// true means both succeeded. Both pointers are cast to CRPCBinding so that one static
		/// Connect serves both.
		/// </summary>
		public unsafe bool Connect(
			string server, ushort port, string user, 
			string domain, string password)
		{
			if (!ArrayMgrConnection.Connect((CRPCBinding*)m_pCM, server, port, user, domain, password))
			{
				return false;
			}
			return ArrayMgrConnection.Connect((CRPCBinding*)m_pSM, server, port, user, domain, password);
		}

		private unsafe CServicesManager *m_pSM;

		private unsafe CConsoleManager *m_pCM;

		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Summary description for MessageProps.
	/// </summary>
	public partial class MessageProps
	{
		private string m_messageName;
		private string m_edition;
		private long m_blockNo;
		private int m_serverID;
		private int m_folderID;
		private System.DateTime m_timeLogged;
		private string m_Recipient;

		/// <summary>
		/// Field-by-field copy. Strings are shared by reference, which is harmless because .NET
		/// strings are immutable; copyFrom must not be null.
		/// </summary>
		public MessageProps(MessageProps copyFrom)
		{
			m_messageName = copyFrom.m_messageName;
			m_edition = copyFrom.m_edition;
			m_Recipient = copyFrom.m_Recipient;
			m_blockNo = copyFrom.m_blockNo;
			m_serverID = copyFrom.m_serverID;
			m_folderID = copyFrom.m_folderID;
			m_timeLogged = copyFrom.m_timeLogged;
		}

		public string MessageName
		{
			get
			{
				return m_messageName;
			}
			set
			{
				m_messageName = value;
			}
		}

		public string Edition
		{
			get
			{
				return m_edition;
			}
			set
			{
				m_edition = value;
			}
		}

		public int ServerID
		{
			get
			{
				return m_serverID;
			}
			set
			{
				m_serverID = value;
			}
		}

		public int FolderID
		{
			get
			{
				return m_folderID;
			}
			set
			{
				m_folderID = value;
			}
		}

		public long BlockNumber
		{
			get
			{
				return m_blockNo;
			}
			set
			{
				m_blockNo = value;
			}
		}

		public DateTime TimeLogged
		{
			get
			{
				return m_timeLogged;
			}
			set
			{
				m_timeLogged = value;
			}
		}

		public string Recipient
		{
			get
			{
				return m_Recipient;
			}
			set
			{
				m_Recipient = value;
			}
		}
	}
	
	/// <summary>
	/// Summary description for Message.
	/// </summary>
	public partial class Message
	{
		private int m_blockRecipientIndex;
		private long m_blockNumber;
		private string m_messageName;
		private string m_edition;
		private string m_recipient;
		private string m_sender;
		private string m_subject;
		private string m_description;
		private string m_classificationName;
		private string m_displaySize;
		private int m_size;
		private DateTime m_timeArrived;
		private DateTime m_timeLogged;
		private int m_actionType;
		private int m_classification;
		private int m_serverId;
		private int m_folderId;
		private int m_sessionNumber;
		private MessageDeletedValue m_deleted;

		private bool m_hasAttachments;
		private string m_messageBody;
		private string m_folderName;

		public string MessageName
		{
			get
			{
				return m_messageName;
			}
		}

		public string Edition
		{
			get
			{
				return m_edition;
			}
		}

		public long BlockNumber
		{
			get
			{
				return m_blockNumber;
			}
		}

		public string Recipient
		{
			get
			{
				return m_recipient;
			}
		}

		public string Sender
		{
			get
			{
				return m_sender;
			}
		}

		public string Subject
		{
			get
			{
				return m_subject;
			}
		}

		public string Description
		{
			get
			{
				return m_description;
			}
		}

		/// <summary>
		/// ClassificationName and FolderName are the only settable properties of Message, so
		/// callers can fill in display names after the message is built.
		/// </summary>
		public string ClassificationName
		{
			get
			{
				return m_classificationName;
			}
			set
			{
				m_classificationName = value;
			}
		}

		public int BlockRecipientIndex
		{
			get
			{
				return m_blockRecipientIndex;
			}
		}

		public int Size
		{
			get
			{
				return m_size;
			}
		}

		public int ActionType
		{
			get
			{
				return m_actionType;
			}
		}

		public int Classification
		{
			get
			{
				return m_classification;
			}
		}

		public int ServerId
		{
			get
			{
				return m_serverId;
			}
		}

		public int FolderId
		{
			get
			{
				return m_folderId;
			}
		}

		public int SessionNumber
		{
			get
			{
				return m_sessionNumber;
			}
		}

		public DateTime TimeArrived
		{
			get
			{
				return m_timeArrived;
			}
		}

		public DateTime TimeLogged
		{
			get
			{
				return m_timeLogged;
			}
		}

		public bool HasAttachments
		{
			get
			{
				return m_hasAttachments;
			}
		}

		public string MessageBody
		{
			get
			{
				return m_messageBody;
			}
		}

		public string DisplaySize
		{
			get
			{
				return m_displaySize;
			}
		}

		public MessageDeletedValue Deleted
		{
			get
			{
				return m_deleted;
			}
		}

		public string FolderName
		{
			get
			{
				return m_folderName;
			}
			set
			{
				m_folderName = value;
			}
		}

		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Summary description for MessageComponent.
	/// </summary>
	public class MessageComponent
	{
		private string m_name;
		private uint m_size;
		private string m_type;
		private string m_mimeType;
		private string m_path;
		private uint m_nesting;
		private bool m_topLevel;

		/// <summary>
		/// global:: selects the native struct of the same name rather than this managed class; the
		/// copy itself is done by op_Assign.
		/// </summary>
		public unsafe MessageComponent(global::MessageComponent * that)
		{
			op_Assign(this, that);
		}

		/// <summary>
		/// Leaves every string null and every number zero.
		/// </summary>
		public MessageComponent()
		{
		}

		/// <summary>
		/// Copies every native field into This and returns the same object. Each wide-character
		/// buffer must be null-terminated and becomes a new managed string, and any nonzero
		/// topLevel, for example 2, maps to true.
		/// </summary>
		public unsafe static MessageComponent op_Assign(MessageComponent This, global::MessageComponent * That)
		{
			This.m_name = new string(That->m_name);
			This.m_path = new string(That->m_path);
			This.m_size = That->m_size;
			This.m_type = new string(That->m_type);
			This.m_mimeType = new string(That->m_mimeType);
			This.m_nesting = That->nesting;
			This.m_topLevel = (That->topLevel != 0);
			return This;
		}

		public string Path
		{
			get
			{
				return m_path;
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public uint Size
		{
			get
			{
				return m_size;
			}
		}

		public string Type
		{
			get
			{
				return m_type;
			}
		}

		public string MimeType
		{
			get
			{
				return m_mimeType;
			}
		}

		public uint Nesting
		{
			get
			{
				return m_nesting;
			}
		}

		public bool TopLevel
		{
			get
			{
				return m_topLevel;
			}
		}
	}

	/// <summary>
	/// Summary description for MessageDetails.
	/// </summary>
	public partial class MessageDetails
	{
		private string m_from;
		private string m_recipients;
		private string m_subject;
		private uint m_size;
		private DateTime m_date;
		private string m_msgPath;
		private string m_body;
		private string m_whyHistory;
		private uint m_numComponents;
		private bool m_isHistory;
		private bool m_hasVirus;
		private MessageComponent[] m_pComponents;

		/// <summary>
		/// Fills the managed copy through op_Assign; the parameterless constructor below leaves
		/// m_pComponents null.
		/// </summary>
		public unsafe MessageDetails(global::MessageDetails * that)
		{
			op_Assign(this, that);
		}

		public MessageDetails()
		{
		}

		public string From
		{
			get
			{
				return m_from;
			}
		}

		public string Recipients
		{
			get
			{
				return m_recipients;
			}
		}

		public string Subject
		{
			get
			{
				return m_subject;
			}
		}

		public uint Size
		{
			get
			{
				return m_size;
			}
		}

		public DateTime Date
		{
			get
			{
				return m_date;
			}
		}

		public string Path
		{
			get
			{
				return m_msgPath;
			}
		}

		public string Body
		{
			get
			{
				return m_body;
			}
		}

		public uint NumComponents
		{
			get
			{
				return m_numComponents;
			}
		}

		public bool IsHistory
		{
			get
			{
				return m_isHistory;
			}
		}

		public string WhyHistory
		{
			get
			{
				return m_whyHistory;
			}
		}

		public bool HasVirus
		{
			get
			{
				return m_hasVirus;
			}
		}

		/// <summary>
		/// IndexerName exposes this indexer as Components to languages that call it by name. It
		/// reads m_pComponents directly: an index at or past the array length throws
		/// IndexOutOfRangeException, and on an object from the parameterless constructor any index
		/// throws NullReferenceException.
		/// </summary>
		[IndexerName("Components")]
		public MessageComponent this[uint index]
		{
			get
			{
				return m_pComponents[index];
			}
		}
	}
	
	/// <summary>
	/// Summary description for MessageDetailsContext.
	/// </summary>
	public partial class MessageDetailsContext
	{
		/// <summary>
		/// Allocates one pointer-sized unmanaged slot and stores null in it, so Context reads null
		/// until a pointer is written.
		/// </summary>
		public MessageDetailsContext()
		{
			unsafe
			{
				m_pContext = (int**)Marshal.AllocHGlobal(IntPtr.Size);
				*m_pContext = null;
			}
		}

		/// <summary>
		/// Address of the slot. It stays fixed because the garbage collector does not move
		/// unmanaged memory, which lets ContextPtr be passed to native code that writes a new
		/// context into it.
		/// </summary>
		private unsafe int ** m_pContext;

		/// <summary>
		/// Reads and writes the pointer held in the slot, so a value stored through ContextPtr
		/// shows up here, and the reverse.
		/// </summary>
		public unsafe int * Context
		{
			get
			{
				return *m_pContext;
			}
			set
			{
				*m_pContext = value;
			}
		}

		public unsafe int ** ContextPtr
		{
			get
			{
				return m_pContext;
			}
		}

		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Summary description for MessageComponentData.
	/// </summary>
	public partial class MessageComponentData
	{
		private uint m_sizeMax;
		private unsafe uint * m_pSizeUsed;
		private unsafe byte * m_pData;

		/// <summary>
		/// Allocates a 4-byte counter and a maxSize-byte buffer in unmanaged memory and zeroes only
		/// the counter, so the buffer contents are undefined until written. For example, maxSize
		/// 4096 gives SizeMax 4096 and SizeUsed 0 until the counter is updated through SizeUsedPtr.
		/// </summary>
		public unsafe MessageComponentData(uint maxSize)
		{
			m_sizeMax = maxSize;
			m_pSizeUsed = (uint*)Marshal.AllocHGlobal(4);
			m_pData = (byte*)Marshal.AllocHGlobal((int)maxSize);
			*m_pSizeUsed = 0;
		}

		public uint SizeMax
		{
			get
			{
				return m_sizeMax;
			}
		}

		public unsafe uint SizeUsed
		{
			get
			{
				return *m_pSizeUsed;
			}
		}

		/// <summary>
		/// Decodes only the first SizeUsed bytes through the sbyte* string constructor and ignores
		/// the rest of the buffer; with SizeUsed 0 it returns an empty string.
		/// </summary>
		public unsafe string Data
		{
			get
			{
				return new string((sbyte*)m_pData, 0, (int)*m_pSizeUsed);
			}
		}

		/// <summary>
		/// Copies the first SizeUsed bytes into a new managed array, so the result stays valid if
		/// the unmanaged buffer is rewritten later; for example, SizeUsed 3 yields the three bytes
		/// at offsets 0 to 2.
		/// </summary>
		public unsafe byte[] Bytes
		{
			get
			{
				byte[] ret = new byte[*m_pSizeUsed];
				ret.Initialize();
				for (uint index = 0;index < *m_pSizeUsed;index++)
				{
					ret[index] = m_pData[index];
				}
				return ret;
			}
		}

		/// <summary>
		/// SizeUsedPtr and DataPtr expose the raw blocks for a native call to fill. A writer must
		/// keep the count no larger than SizeMax, because Data and Bytes read SizeUsed bytes
		/// without checking that count against the buffer size.
		/// </summary>
		public unsafe uint * SizeUsedPtr()
		{
			return m_pSizeUsed;
		}

		public unsafe byte* DataPtr()
		{
			return m_pData;
		}

		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Summary description for MessageSearchParams.
	/// </summary>
	public partial class MessageSearchParams
	{
		/// <summary>
		/// Public fields hold the raw criteria. The integers m_startTime and m_endTime are separate
		/// from the DateTime values behind StartTime and EndTime.
		/// </summary>
		public int m_folderId;
		public string m_messageName;
		public int m_actionType;
		public int m_classification;
		public int m_startTime;
		public int m_endTime;
		public string m_fromUser;
		public string m_fromDomain;
		public bool m_toOrFrom;
		public string m_toUser;
		public string m_toDomain;
		public int m_minSize;
		public int m_maxSize;
		public string m_subject;
		public bool m_searchHistory;
		public bool m_forwards;
		public long m_blockNumber;
		public bool m_searchBlankSubject;

		private DateTime m_consoleStartTime;
		private DateTime m_consoleEndTime;

		/// <summary>
		/// Copies every field, including the private console times; string fields are shared by
		/// reference.
		/// </summary>
		public MessageSearchParams(MessageSearchParams copyFrom)
		{
			m_folderId = copyFrom.m_folderId;
			m_messageName = copyFrom.m_messageName;
			m_actionType = copyFrom.m_actionType;
			m_classification = copyFrom.m_classification;
			m_startTime = copyFrom.m_startTime;
			m_endTime = copyFrom.m_endTime;
			m_fromUser = copyFrom.m_fromUser;
			m_fromDomain = copyFrom.m_fromDomain;
			m_toOrFrom = copyFrom.m_toOrFrom;
			m_toUser = copyFrom.m_toUser;
			m_toDomain = copyFrom.m_toDomain;
			m_minSize = copyFrom.m_minSize;
			m_maxSize = copyFrom.m_maxSize;
			m_subject = copyFrom.m_subject;
			m_searchHistory = copyFrom.m_searchHistory;
			m_forwards = copyFrom.m_forwards;
			m_blockNumber = copyFrom.m_blockNumber;
			m_consoleStartTime = copyFrom.m_consoleStartTime;
			m_consoleEndTime = copyFrom.m_consoleEndTime;
			m_searchBlankSubject = copyFrom.m_searchBlankSubject;
		}

		/// <summary>
		/// Builds a native SearchParams block with AllocHGlobal, and nothing here frees it, so the
		/// caller owns the returned pointer. Scalars are copied directly, some under other native
		/// names: m_forwards goes to m_forwardsOnly and m_searchBlankSubject to
		/// m_blankSubjectSearch. ConvertToWCharString writes each string into its native field
		/// through the field's address.
		/// </summary>
		public unsafe static implicit operator SearchParams *(MessageSearchParams copyFrom)
		{
			SearchParams* pRetVal = (SearchParams *)Marshal.AllocHGlobal(sizeof(SearchParams));
			pRetVal->m_blockNumber = copyFrom.m_blockNumber;
			pRetVal->m_actionType = copyFrom.m_actionType;
			pRetVal->m_classification = copyFrom.m_classification;
			pRetVal->m_endTime = copyFrom.m_endTime;
			pRetVal->m_folderId = copyFrom.m_folderId;
			pRetVal->m_forwardsOnly = copyFrom.m_forwards;
			ConvertToWCharString(copyFrom.m_fromDomain, &pRetVal->m_fromDomain);
			ConvertToWCharString(copyFrom.m_fromUser, &pRetVal->m_fromUser);
			pRetVal->m_maxSize = copyFrom.m_maxSize;
			ConvertToWCharString(copyFrom.m_messageName, &pRetVal->m_messageName);
			pRetVal->m_minSize = copyFrom.m_minSize;
			pRetVal->m_searchHistory = copyFrom.m_searchHistory;
			pRetVal->m_startTime = copyFrom.m_startTime;
			ConvertToWCharString(copyFrom.m_subject, &pRetVal->m_subject);
			ConvertToWCharString(copyFrom.m_toDomain, &pRetVal->m_toDomain);
			pRetVal->m_toOrFrom = copyFrom.m_toOrFrom;
			ConvertToWCharString(copyFrom.m_toUser, &pRetVal->m_toUser);
			pRetVal->m_blankSubjectSearch = copyFrom.m_searchBlankSubject;

			return pRetVal;
		}

		/// <summary>
		/// EndTime and StartTime change only the DateTime fields. The native conversion still takes
		/// the integer m_endTime and m_startTime, so setting these properties does not affect a
		/// search block made from this object.
		/// </summary>
		public DateTime EndTime
		{
			get
			{
				return m_consoleEndTime;
			}
			set
			{
				m_consoleEndTime = value;
			}
		}

		public DateTime StartTime
		{
			get
			{
				return m_consoleStartTime;
			}
			set
			{
				m_consoleStartTime = value;
			}
		}
	}
}
