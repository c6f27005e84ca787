/*
 * Snapshots one native sender thread record into a managed object, copying its counters, strings,
 * internal flag, state and start time.
 */
using System;
using LantaLia.RPCClient;

namespace MMWebInterface
{
	/// <summary>
	/// Summary description for MMSenderThreadDetails.
	/// </summary>
	public partial class MMSenderThreadDetails
	{
		int m_threadId;
		string m_sender;
		string m_recipients;
		string m_domain;
		uint   m_domainIP;
		string m_message;
		int m_size;
		int m_bytesSent;
		int m_bytesPerSecond;
		DateTime m_active;
		bool m_internal;
		MMSenderThreadState m_state;

		public unsafe MMSenderThreadDetails(SenderThreadDetails* copyFrom)
		{
			m_threadId  = copyFrom->m_threadId;
			m_sender    = new string(copyFrom->m_wStrSender);
			m_recipients= new string(copyFrom->m_wStrRecipients);
			m_domain    = new string(copyFrom->m_wStrDomain);
			// Copied as-is with no byte-order conversion, unlike the sender address in
			// MMReceiverThreadDetails.
			m_domainIP	= copyFrom->m_domainIP;
			m_message	= new string(copyFrom->m_wStrMessageName);
			m_size		= copyFrom->m_size;
			m_bytesSent	= copyFrom->m_bytesSent;
			m_bytesPerSecond = copyFrom->m_bytesPerSecond;
			// Any nonzero m_isInternal counts as internal, so 1 and 255 both give true.
			m_internal	= (copyFrom->m_isInternal != 0);
			m_active = FromJavaTime(copyFrom->m_startTime);
			// The state integer is cast without validation, so an unknown native value passes
			// through as an unnamed enum value.
			m_state = (MMSenderThreadState)copyFrom->m_state;
		}

		public string Sender
		{
			get
			{
				return m_sender;
			}
		}

		public string Recipients
		{
			get
			{
				return m_recipients;
			}
		}

		public int Size
		{
			get
			{
				return m_size;
			}
		}

		public string Domain
		{
			get
			{
				return m_domain;
			}
		}

		public string MessageName
		{
			get
			{
				return m_message;
			}
		}

		public DateTime StartTime
		{
			get
			{
				return m_active;
			}
		}
	}
}
