/*
 * Turns native domain queue and MX records into managed objects with display-ready properties.
 * MMDomainInfo is built through an implicit conversion from a native DomainInfo pointer, which
 * copies counters and the name and treats a raw next-retry value of zero as retry now. MMMXDetails
 * holds a name, MX type, priority, time to live and address list, and renders the time to live as
 * readable text.
 */
using System;

using LantaLia.RPCClient;
using Microsoft.VisualC;

namespace MMWebInterface
{
	/// <summary>
	/// Summary description for MMDomainInfo.
	/// </summary>
	public partial class MMDomainInfo
	{
		/// <summary>
		/// Lets any DomainInfo* be assigned to an MMDomainInfo; pCopyFrom must be non-null and
		/// m_domainName a null-terminated wide string. The raw retry value is tested for zero on
		/// its own, so zero sets RetryImmediately whatever FromJavaTime returns for it.
		/// </summary>
		public static unsafe implicit operator MMDomainInfo(DomainInfo* pCopyFrom)
		{
			MMDomainInfo retVal = new MMDomainInfo();
			retVal.m_name				 = new string(pCopyFrom->m_domainName);
			retVal.m_bSpecialRoute		 = (pCopyFrom->m_gotSpecialRoute != 0);
			retVal.m_retries			 = pCopyFrom->m_retries;
			retVal.m_nextRetryTime		 = FromJavaTime(pCopyFrom->m_nextRetryTime);
			retVal.m_retryImmediately	 = pCopyFrom->m_nextRetryTime == 0;
			retVal.m_activeThreads		 = pCopyFrom->m_activeThreads;
			retVal.m_noMessages			 = pCopyFrom->m_noMessages;
			return retVal;
		}

		private string       m_name;
		private bool         m_bSpecialRoute;
		private int          m_retries	;
		private DateTime     m_nextRetryTime;
		private bool         m_retryImmediately;
		private int		   m_activeThreads;
		private int			 m_noMessages;

		public string DomainName
		{
			get
			{
				return m_name;
			}
		}

		public bool SpecialRoute
		{
			get
			{
				return m_bSpecialRoute;
			}
		}

		public System.DateTime NextRetryTime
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

		/// <summary>
		/// A raw retry value of zero prints Immediately; any other value prints the converted time
		/// in the current culture's general "G" pattern.
		/// </summary>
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

		public int QueuedMessages
		{
			get
			{
				return m_noMessages;
			}
		}

		public int NoRetries
		{
			get
			{
				return m_retries;
			}
		}
	}

	/// <summary>
	/// Summary description for MMMXDetails.
	/// </summary>
	public partial class MMMXDetails
	{
		private string     m_name;
		private MXType     m_type;
		private int        m_priority;
		private TimeSpan   m_ttl;
		private uint[]     m_addresses;

		/// <summary>
		/// Leaves m_ttl at TimeSpan.Zero, so TimeToLiveString reports Expired for a default object,
		/// and Addresses returns an empty array rather than null.
		/// </summary>
		public MMMXDetails()
		{
			m_name   = "";
			m_type   = MXType.mxDNS;
			m_priority = 0;
			uint[] adr = new uint[0];
			adr.Initialize();
			m_addresses = adr;
		}

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public MXType Type
		{
			get
			{
				return m_type;
			}
		}

		public int Priority
		{
			get
			{
				return m_priority;
			}
		}

		public TimeSpan TimeToLive 
		{
			get
			{
				return m_ttl;
			}
		}

		/// <summary>
		/// MaxValue means no expiry, and zero or less means expired. Days are shown only from 1
		/// day up, so a TTL of 3 hours 5 minutes prints as "3 Hours, 5 Mins".
		/// </summary>
		public string TimeToLiveString 
		{
			get
			{
				if (m_ttl == TimeSpan.MaxValue)
				{
					return "Never Expires";
				}

				if (m_ttl > TimeSpan.Zero)
				{
					String strFmt;
					// The hours-only format skips placeholder {0}, so Days is still passed but not
					// printed. A TTL of 2 days 4 hours 10 minutes prints "2 Days, 4 Hours, 10
					// Mins".
					if (m_ttl.Days >= 1)
						strFmt = "{0} Days, {1} Hours, {2} Mins";
					else
						strFmt = "{1} Hours, {2} Mins";

					return System.String.Format(strFmt, m_ttl.Days, 
						m_ttl.Hours, m_ttl.Minutes);
				}

				return "Expired";
			}
		}

		public uint[] Addresses
		{
			get
			{
				return m_addresses;
			}
		}
	}
}
