/*
 * Loads the current search parameters into the fields that the find-mail options form shows, and
 * builds the lists it offers. Page_Load splits the start and end times into day, month, year, hour
 * and minute, and moves the hours to a 12-hour clock with AdjustTimeBoundary. It then filters and
 * sorts the classifications and walks the folder tree from the root into one flat, indented list
 * with AddFolders. SearchParams must be set before Load runs, and m_consoleFolder must be created
 * before AddFolders is called.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MMWebInterface;
using System.Text;
using System.Collections;

namespace MMWebConsole.Modules
{
	public partial class FindMailOptions : System.Web.UI.UserControl
	{
		protected static string[] m_months = null;
		protected int		m_count;

		/// <summary>
		/// Filled by Page_Load from the search times. Hours run 1 to 12, and m_startAm and m_endAm
		/// hold 1 for AM and 2 for PM.
		/// </summary>
		protected int		m_startDay;
		protected int		m_startMonth;
		protected int		m_startYear;
		protected int		m_startHour;
		protected int		m_startMin;
		protected int		m_startAm;
		protected int		m_endDay;
		protected int		m_endMonth;
		protected int		m_endYear;
		protected int		m_endHour;
		protected int		m_endMin;
		protected int		m_endAm;

		public	Hashtable	m_classifications;
		protected int		m_from;
		protected ArrayList			m_classificationsToDisplay = new ArrayList();
		protected ConsoleSearchParams m_searchParams;
		private MMConsoleFolder m_consoleFolder;

		protected int		m_inResults;
		public	string		m_msgName;
		public	string		m_msgSubject;
		public	string		m_msgAddressTo;
		public	string		m_msgAddressFrom;
		public  int			m_msgArrivalFlag;
		public  int			m_msgAddressFlag;
		public  int			m_msgSizeFlag;
		public  int			m_msgBlankSubject;
		public	DateTime	m_msgArrivalFrom;
		public	DateTime	m_msgArrivalTo;
		public  int			m_msgClassification;
		public	int			m_msgFolderId;
		public int			m_msgSizeMin;

		public int			m_msgSizeMax;
		protected  ArrayList	m_folderEntries = new ArrayList();
		/// <summary>
		/// One row of the flattened folder list: display is the folder name prefixed with one pair
		/// of &amp;nbsp; per nesting level, and id is that folder's ID.
		/// </summary>
		protected struct FolderEntry
		{
			public FolderEntry(string display, int id) { this.display = display; this.id = id; }
			public string display;
			public int id;
		}
		/// <summary>
		/// Page_Load reads the start and end times from this value without a null check, so the
		/// host page must assign it before Load.
		/// </summary>
		public ConsoleSearchParams SearchParams {set { m_searchParams = value;}}
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The page's type name is compared in lower case, and m_inResults stays 0 on any other
			// hosting page.
			if (this.Page.GetType().Name.ToLower() == "findmailresults_aspx")
				m_inResults = 1;
			m_startYear = m_searchParams.SearchParams.StartTime.Year;
			m_startMonth = m_searchParams.SearchParams.StartTime.Month;
			m_startDay = m_searchParams.SearchParams.StartTime.Day;
			m_startHour = m_searchParams.SearchParams.StartTime.Hour;
			m_startMin = m_searchParams.SearchParams.StartTime.Minute;
			// With bSet false the 24-hour value is converted in place, for example 17:30 becomes
			// m_startHour 5 with m_startAm 2.
			AdjustTimeBoundary(ref m_startHour, m_startMin, ref m_startAm, false);

			m_endYear = m_searchParams.SearchParams.EndTime.Year;
			m_endMonth = m_searchParams.SearchParams.EndTime.Month;
			m_endDay = m_searchParams.SearchParams.EndTime.Day;
			m_endHour = m_searchParams.SearchParams.EndTime.Hour;
			m_endMin = m_searchParams.SearchParams.EndTime.Minute;
			AdjustTimeBoundary(ref m_endHour, m_endMin, ref m_endAm, false);

			// Copy or move and forward-to classifications are left out of the list.
			if (m_classifications != null)
			{
				foreach (MMClassification classification in m_classifications.Values)
				{
					if (classification.Type != ActionType.atCopyOrMove && classification.Type != ActionType.atForwardTo)
						m_classificationsToDisplay.Add(classification);
				}
			}
			// ArrayList.Sort without a comparer relies on the elements' own IComparable ordering.
			m_classificationsToDisplay.Sort();

			m_consoleFolder = new MMConsoleFolder(Session);
			MailFolder folders = m_consoleFolder.PopulateFolders();
			// The root folder goes in at indent 0, so it is listed first and has no padding.
			AddFolders(folders, 0);

			// A missing "from" parameter defaults to 1; a present one must parse as a 16-bit
			// integer.
			if (Request.QueryString["from"] == null)
				m_from = 1;
			else
				m_from = Convert.ToInt16(Request.QueryString["from"]);
		}

		/// <summary>
		/// Builds a depth-first, pre-order list: each folder is added before its children, and the
		/// children are sorted with MMFolderSorter before recursing. For example, a folder two
		/// levels below the root gets indent 2, so its display text starts with four &amp;nbsp;.
		/// </summary>
		private void AddFolders(MailFolder folder, int indent)
		{
			StringBuilder buffer = new StringBuilder();
			for (int i =0; i < indent; ++i)
				buffer.Append("&nbsp;&nbsp;");
			buffer.Append(folder.FolderName);
			m_folderEntries.Add(new FolderEntry(buffer.ToString(), folder.FolderID));
			++indent;
			ArrayList folders = m_consoleFolder.GetFolders(folder.FolderID);
			folders.Sort(new MMFolderSorter());
			foreach (MailFolder subFolder in folders)
				AddFolders(subFolder, indent);
		}
		            /// <summary>
		            /// Converts an hour in either direction. With bSet true, a 12-hour value plus
		            /// am (1 AM, 2 PM) becomes 0 to 23, for example 3 with am 2 gives 15. With bSet
		            /// false, 0 to 23 becomes 1 to 12 and sets am.
		            /// </summary>
		            private void AdjustTimeBoundary(ref int hour, int min, ref int am, bool bSet)            {
			if (bSet)
			{
				if (hour == 12)
				{
					// 12 AM is midnight and becomes hour 0; 12 PM stays 12 and is not shifted by
					// 12.
					if (am == 1)
						hour = 0;
				}
				else
				if (am == 2)
					hour += 12;
			}
			else
			{
				// Hours 1 to 11 stay unchanged with am 1.
				if (hour > 12)
				{
					hour -= 12;
					am = 2;  // PM
				}
				else if (hour == 0)
				{
					hour = 12;
					am = 1;
				}
				else if (hour == 12)
					am = 2;
				else
					am = 1;
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
