using System;
using MMWebInterface;

namespace MMWebConsole.Modules
{
	public partial class FindMailOptions
	{
		/// <summary>
		/// Reads the posted search form into the parameters and into the m_msg* fields the callers
		/// keep. Form fields (plain HTML inputs of FindMailOptions.ascx):
		/// txtMsgName, txtSubject, chkBlankSubject;
		/// radArrival (0 any time, 1 the last day, 2 the last 7 days, 3 between start and end),
		/// startDay / startMonth / startYear / startHour / startMin / startAm (1 AM, 2 PM), the same for end;
		/// cmbToFrom (1 recipient, 2 sender, 3 both) with txtMailTo / txtMailFrom (user@domain);
		/// cmbMsgSize (1 any, 2 smaller than txtSizeMax, 3 larger than txtSizeMin, 4 between), sizes in KB;
		/// cmbClassification (0 all), cmbFolder (folder id); from (2: also search the mail history).
		/// </summary>
		public void GetSearchOptions(ref MessageSearchParams searchParams)
		{
			m_msgName = Field("txtMsgName");
			m_msgSubject = Field("txtSubject");
			m_msgBlankSubject = Request.Form["chkBlankSubject"] != null ? 1 : 0;
			m_msgArrivalFlag = Number("radArrival", 0);
			m_msgAddressFlag = Number("cmbToFrom", 3);
			m_msgAddressTo = Field("txtMailTo");
			m_msgAddressFrom = Field("txtMailFrom");
			m_msgSizeFlag = Number("cmbMsgSize", 1);
			m_msgSizeMin = Number("txtSizeMin", 0);
			m_msgSizeMax = Number("txtSizeMax", 0);
			m_msgClassification = Number("cmbClassification", 0);
			m_msgFolderId = Number("cmbFolder", 0);

			DateTime now = DateTime.Now;
			switch (m_msgArrivalFlag)
			{
				case 1:
					m_msgArrivalFrom = now.AddDays(-1);
					m_msgArrivalTo = now;
					break;
				case 2:
					m_msgArrivalFrom = now.AddDays(-7);
					m_msgArrivalTo = now;
					break;
				case 3:
					m_msgArrivalFrom = PostedTime("start");
					m_msgArrivalTo = PostedTime("end");
					break;
				default:
					m_msgArrivalFrom = now.AddDays(-3650);
					m_msgArrivalTo = now;
					break;
			}

			searchParams.m_folderId = m_msgFolderId;
			searchParams.m_messageName = m_msgName;
			searchParams.m_subject = m_msgSubject;
			searchParams.m_searchBlankSubject = (m_msgBlankSubject == 1);
			searchParams.m_classification = m_msgClassification;
			// FindMail.aspx?from=2 (from the mail history) searches the history too.
			searchParams.m_searchHistory = (Field("from") == "2");
			searchParams.StartTime = m_msgArrivalFrom;
			searchParams.EndTime = m_msgArrivalTo;
			if (m_msgAddressFlag != 2)
				SplitAddress(m_msgAddressTo, out searchParams.m_toUser, out searchParams.m_toDomain);
			if (m_msgAddressFlag != 1)
				SplitAddress(m_msgAddressFrom, out searchParams.m_fromUser, out searchParams.m_fromDomain);
			if (m_msgSizeFlag == 3 || m_msgSizeFlag == 4)
				searchParams.m_minSize = m_msgSizeMin * 1024;
			if (m_msgSizeFlag == 2 || m_msgSizeFlag == 4)
				searchParams.m_maxSize = m_msgSizeMax * 1024;
		}

		private string Field(string name)
		{
			string value = Request.Form[name];
			return value == null ? "" : value.Trim();
		}

		private int Number(string name, int defaultValue)
		{
			int value;
			return int.TryParse(Field(name), out value) ? value : defaultValue;
		}

		private DateTime PostedTime(string prefix)
		{
			int hour = Number(prefix + "Hour", 12);
			int am = Number(prefix + "Am", 1);
			int min = Number(prefix + "Min", 0);
			AdjustTimeBoundary(ref hour, min, ref am, true);
			return new DateTime(Number(prefix + "Year", DateTime.Now.Year), Number(prefix + "Month", 1),
			                    Number(prefix + "Day", 1), hour, min, 0);
		}

		private static void SplitAddress(string address, out string user, out string domain)
		{
			int at = address.IndexOf('@');
			user = at < 0 ? address : address.Substring(0, at);
			domain = at < 0 ? "" : address.Substring(at + 1);
		}
	}
}
