/*
 * Holds a MessageSearchParams for the search page together with the extra choices its controls
 * need, each kept in a private field that starts with a default. The integer flag setters check
 * their range and throw a plain Exception, leaving the stored value unchanged, when the value is
 * out of range. The address strings accept any value, null included.
 */
using System;

using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// ConsoleSearchParams maps directly to MMWebInterface.MessageSearchParams with extra fields
	/// to support the controls on MMSearch.aspx
	/// </summary>
	public class ConsoleSearchParams
	{
		#region MessageSearchParams
		private MessageSearchParams m_searchParams = new MessageSearchParams();
		private int m_radArrival = 0;
		private int m_cmbToFrom = 3;
		private int m_cmbMsgSize = 1;
		private int m_msgBlankSubject = 0;
		private string m_mailTo = "";
		private string m_mailFrom = "";
		#endregion

		#region constructor
		public ConsoleSearchParams()
		{
			// Starts and ends the search window at the same moment, so a new object describes an
			// empty time range until the caller sets one.
			m_searchParams.EndTime = m_searchParams.StartTime = System.DateTime.Now;
		}
		#endregion

		public MessageSearchParams SearchParams
		{
			set 
			{ 
				// A null assignment is ignored, and the field starts with a new instance, so the
				// getter never returns null.
				if (value != null) 
					m_searchParams = value; 
			}

			get 
			{ 
				return m_searchParams; 
			}
		}
		public int MsgArrivalFlag
		{
			set 
			{ 
				// Ensure value is between 0 and 3
				if (value >= 0 && value <= 3)
					m_radArrival = value;
				else
					throw new Exception("The message arrival choice is invalid\n"); 
			}

			get { return m_radArrival; }
		}
		public int MsgAddressFlag
		{
			set 
			{ 
				// Ensure value is between 1 and 3
				if (value >= 1 && value <= 3)
					m_cmbToFrom = value;
				else
					throw new Exception("The message address choice is invalid\n"); 
			}

			get { return m_cmbToFrom; }
		}
		public int MsgSizeFlag
		{
			set 
			{ 
				// Ensure value is between 1 and 4
				if (value >= 1 && value <= 4)
					m_cmbMsgSize = value;
				else
					throw new Exception("The message size choice is invalid\n"); 
			}

			get { return m_cmbMsgSize; }
		}
		public string MsgAddressTo
		{
			set { m_mailTo = value; }
			get { return m_mailTo; }
		}
		public string MsgAddressFrom
		{
			set { m_mailFrom = value; }
			get { return m_mailFrom; }
		}
		public int MsgBlankSubject
		{
			// Only 0 and 1 pass, so this works as an on/off switch; a value such as 2 or -1 throws
			// and keeps the old setting.
			set
			{
				// Ensure value is between 0 and 1
				if( value < 0 || value > 1 )
				{
					throw new Exception("Invalid value for blank subject option.\n");
				}
				else
				{
					m_msgBlankSubject = value;
				}
			}

			get { return m_msgBlankSubject; }
		}
	}
}
