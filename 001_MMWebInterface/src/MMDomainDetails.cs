/*
 * Copies a native domain detail record, including its MX entries and queued messages, into managed
 * arrays for display. The pointer constructor walks each native list up to its stored count. The
 * parameterless constructor gives an empty object whose name, last error and arrays are never
 * null.
 */
using System;

using LantaLia.RPCClient;

namespace MMWebInterface
{
	/// <summary>
	/// Summary description for MMDomainDetails.
	/// </summary>
	public partial class MMDomainDetails
	{
		private string m_name;
		private int m_retries;
		private DateTime m_nextRetryTime;
		private bool m_retryImmediately;
		private int m_activeThreads;
		private MMMXDetails[] m_mxDetails;
		private Message[] m_messageList;
		private string m_lastError;

		/// <summary>
		/// copyFrom must be non-null, and m_numMXList and m_noMessageList must not exceed the
		/// lengths of the native lists, because each list is indexed from 0 up to its count. A
		/// count of zero gives an empty array, and a raw retry value of zero sets RetryImmediately.
		/// </summary>
		public unsafe MMDomainDetails(LantaLia.RPCClient.DomainDetails* copyFrom)
		{
			// Get all the info
			m_name					 = new string(copyFrom->m_wStrName);
			m_retries				 = copyFrom->m_retries;
			m_nextRetryTime			 = FromJavaTime(copyFrom->m_nextRetryTime);
			m_retryImmediately		 = copyFrom->m_nextRetryTime == 0;
			m_activeThreads			 = copyFrom->m_activeThreads;
			m_mxDetails              = new MMMXDetails[copyFrom->m_numMXList];

			// Do details of the MX Details
			for (uint mx = 0;mx < copyFrom->m_numMXList;mx++)
			{
				m_mxDetails[mx]			 = new MMMXDetails(&copyFrom->m_pMXDetailsList[mx]);
			}

			// Do us the messages on queue
			m_messageList            = new Message[copyFrom->m_noMessageList];
			for (uint msg = 0;msg < copyFrom->m_noMessageList;msg++)
			{
				// Storing an entry's address in a Message slot relies on an implicit conversion
				// from the native message pointer to Message.
				m_messageList[msg]		 = &copyFrom->m_pMessageList[msg];
			}

			// Last error
			m_lastError              = new string(copyFrom->m_wStrLastConnectionError);
		}

		/// <summary>
		/// m_nextRetryTime stays at DateTime.MinValue and RetryImmediately is false, so
		/// StringRetryTime formats MinValue rather than printing Immediately.
		/// </summary>
		public MMDomainDetails() 
		{ 
			m_name		= "";
			m_retries	= 0;
			m_activeThreads = 0;
			m_mxDetails = new MMMXDetails[0];
			m_messageList = new Message[0];
			m_lastError = "";
		}

		public string DomainName
		{
			get
			{
				return m_name;
			}
		}

		public int Retries
		{
			get
			{
				return m_retries;
			}
		}

		public DateTime NextRetryTime
		{
			get
			{
				return m_nextRetryTime;
			}
		}

		public bool RetryImmediately
		{
			get
			{
				return m_retryImmediately;
			}
		}

		public string StringRetryTime
		{
			get
			{
				if (m_retryImmediately)
				{
					return "Immediately";
				}

				return m_nextRetryTime.ToString("G");
			}
		}


		public int ActiveThreads
		{
			get
			{
				return m_activeThreads;
			}
		}

		public MMMXDetails[] MXDetails
		{
			get
			{
				return m_mxDetails;
			}
		}

		public Message[] Messages
		{
			get
			{
				return m_messageList;
			}
		}

		public string LastError
		{
			get
			{
				return m_lastError;
			}
		}
	}
}
