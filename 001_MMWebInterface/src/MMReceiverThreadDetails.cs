/*
 * Snapshots one native receiver thread record into a managed object, copying its counters,
 * strings, state and start time.
 */
using System;
using System.Net;
using LantaLia.RPCClient;

namespace MMWebInterface
{
	/// <summary>
	/// Summary description for MMReceiverThreadDetails.
	/// </summary>
	public partial class MMReceiverThreadDetails
	{
		int m_threadId;
		string m_sender;
		string m_recipients;
		uint   m_senderIP;
		string m_helloName;
		string m_dnsPtrName;
		int m_bytesReceived;
		int m_bytesPerSecond;
		DateTime m_active;
		MMReceiverThreadState m_state;

		public unsafe MMReceiverThreadDetails(ReceiverThreadDetails* copyFrom)
		{
			m_threadId      = copyFrom->m_threadId;
			m_sender        = new string(copyFrom->m_wStrSender);
			m_recipients    = new string(copyFrom->m_wStrRecipients);
			// The native address is in network byte order, and NetworkToHostOrder reorders it for
			// this machine; the int round trip keeps all 32 bits. On a little-endian host, a raw
			// 0x0100007F becomes 0x7F000001, the loopback address 127.0.0.1.
			m_senderIP      = (uint)IPAddress.NetworkToHostOrder((int)copyFrom->m_senderIP);
			m_helloName     = new string(copyFrom->m_wStrHelloName);
			m_dnsPtrName    = new string(copyFrom->m_wStrDNSPtrName);
			m_bytesReceived = copyFrom->m_bytesReceived;
			m_bytesPerSecond = copyFrom->m_bytesPerSecond;
			m_active = FromJavaTime(copyFrom->m_startTime);
			// The state integer is cast without validation, so an unknown native value passes
			// through as an unnamed enum value.
			m_state = (MMReceiverThreadState)copyFrom->m_state;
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

		public string HELOName
		{
			get
			{
				return m_helloName;
			}
		}

		public string DNSPtrName
		{
			get
			{
				return m_dnsPtrName;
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
