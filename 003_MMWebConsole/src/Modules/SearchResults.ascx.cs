/*
 * Shows a page of mail results in the dgHistory grid, either as history or as find results,
 * depending on InHistory, which selects the session key, the parent page type and the form name.
 * The host page sets CurrentPage, PageSize, ResultSet, VirtualItemCount and ParentObj. Page_Load
 * then binds through InitGrid on first load or when ForceInitGrid is set. Paging asks the parent
 * page to fetch the new page into session and rebinds. Sorting re-sorts the session list with
 * MailComparer. DeleteMails and RestoreMails turn the posted chkMail values into message IDs and
 * pass them to MMConsoleMails.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MMWebInterface;
using System.Text.RegularExpressions;

namespace MMWebConsole.Modules
{
	public class SearchResults : System.Web.UI.UserControl
	{
		/// <summary>
		/// A 1-based page number; the grid's CurrentPageIndex is always set to this value minus
		/// one.
		/// </summary>
		protected int		m_currPage = 0;
		/// <summary>
		/// The number of real rows bound; it stays 0 when only the empty placeholder row is shown.
		/// </summary>
		protected int		m_Rows = 0;
		protected int		m_pageSize = 0;
		protected int		m_idx = 0;
		protected int		m_Iterate = 0;
		protected ArrayList	m_ALResults = null;
	
		private MMWebConsoleSession		sessionVar = null;
		private bool					m_forceInitGrid = false;

		protected bool					m_inHistory = true;
		protected string				m_mainFormName = "document.frmHistory";
		private MMPage					m_parentObj = null;

		protected string				m_SortExpression = string.Empty;
		protected bool					m_SortAscending = true;

		protected ShowMailFrom			m_getList;

		public DataGrid dgHistory;

		/// <summary>
		/// Comma-joined IDs of read-only folders, for example "4,9", rebuilt by GetReadOnlyFolders.
		/// </summary>
		protected string 		m_archiveFolders;

		private ArrayList		m_readOnlyFoldersList = new ArrayList();
		
		public int CurrentPage {set {m_currPage = value;}}
		public int PageSize {set {m_pageSize = value;}}
		public ArrayList ResultSet {set {m_ALResults = value;}}
		public bool ForceInitGrid {set {m_forceInitGrid = value;}}
		public int VirtualItemCount {set {dgHistory.VirtualItemCount = value;}}
		public MMPage ParentObj {set {m_parentObj = value;}}
		public int Rows {get {return m_Rows;}}

		/// <summary>
		/// Setting this also switches m_getList and the client form name, so it must be set before
		/// paging or deleting.
		/// </summary>
		public bool InHistory {
			set {
						m_inHistory = value;
						m_getList = m_inHistory ? ShowMailFrom.smfHistory : ShowMailFrom.smfFind;
						m_mainFormName = m_inHistory ? "document.frmHistory" : "document.frmFindResults";
					}
			}

		private void Page_Load(object sender,System.EventArgs e)
		{
			m_SortExpression = Request.Form["hidSortExpression"];
			// A missing hidSortAscending counts as ascending; otherwise its text is parsed by
			// Convert.ToBoolean.
			m_SortAscending = Request.Form["hidSortAscending"] == null || Convert.ToBoolean(Request.Form["hidSortAscending"]);
			sessionVar = new MMWebConsoleSession(Session);
			if (!IsPostBack || m_forceInitGrid)
			{
				dgHistory.CurrentPageIndex = m_currPage - 1;
				InitGrid();
			}	

			GetReadOnlyFolders();
		}

		private void GetReadOnlyFolders()
		{
			// Reads the folder table from session and keeps the IDs of read-only folders as
			// strings, so DeleteMails can compare them with the posted folder IDs.
			Hashtable m_folders = (Hashtable)MMPage.GetFromSession(Session, Response, 
				SessionVariables.svFolders, true);
			foreach (MailFolder mailFolder in m_folders.Values)
			{
				if (mailFolder.IsReadOnly)
					m_readOnlyFoldersList.Add(mailFolder.FolderID.ToString());
			}
			m_archiveFolders = String.Join(",", (string[])(m_readOnlyFoldersList.ToArray(typeof(string))));
		}
	
		public void InitGrid()
		{
			m_idx = 0;
			dgHistory.PageSize = m_pageSize;
			dgHistory.DataSource = m_ALResults;
			// Paging is turned off when every item fits on one page, so VirtualItemCount must be
			// set before this runs.
			if (dgHistory.VirtualItemCount <= m_pageSize)
				dgHistory.AllowPaging = false;
						
			if (m_ALResults.Count > 0)
			{
				// The list is sorted in place before binding, using the order kept in the hidden
				// form fields.
				if (m_SortExpression != null && m_SortExpression.Length > 0)
					m_ALResults.Sort(new MailComparer(m_SortExpression, m_SortAscending));
				dgHistory.DataBind();
				m_Rows = dgHistory.Items.Count;
			}
			else
			{
				// An empty result set is replaced by one blank Message so the grid still binds,
				// while m_Rows keeps 0 to report that no real rows exist.
				m_Rows = 0;
				m_ALResults = new ArrayList();
				m_ALResults.Add (new Message());
				dgHistory.DataSource = m_ALResults;
				dgHistory.DataBind();
			}
		}

		private void dgHistory_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			PageNav				onPage = PageNav.pnNext;
			int					currPage = m_currPage;
			// e.NewPageIndex is 0-based. The grid gets it unchanged, and m_currPage is then raised
			// to 1-based. For example, on page 2, clicking the first page gives index 0 and
			// m_currPage 1; because 2 > 1 the direction becomes pnPrev.
			m_currPage = e.NewPageIndex;
			dgHistory.CurrentPageIndex = m_currPage++;

			if (currPage == m_currPage)
			{
				if (m_inHistory)
					m_ALResults = (ArrayList)sessionVar.GetFromSession(SessionVariables.svHistoryItems);
				else
					m_ALResults = (ArrayList)sessionVar.GetFromSession(SessionVariables.svSearchItems);
			}
			else if (currPage > m_currPage)
			{
				onPage = PageNav.pnPrev;
			}
			if (m_inHistory)
			{
				((History)m_parentObj).CurrentPage = m_currPage;
				((History)m_parentObj).GetHistoryItems(onPage);
				m_ALResults = (ArrayList)sessionVar.GetFromSession(SessionVariables.svHistoryItems);
			}
			else
			{
				ConsoleSearchParams searchParams =(ConsoleSearchParams)sessionVar.GetFromSession(SessionVariables.svSearchParams);
				
				((FindMailResults)m_parentObj).CurrentPage = m_currPage;
				((FindMailResults)m_parentObj).GetSearchItems(onPage, searchParams.SearchParams);

				m_ALResults = (ArrayList)sessionVar.GetFromSession(SessionVariables.svSearchItems);
				
				// Adjust the pageindex incase a message has been deleted and we have to go back a page
				m_currPage = ((FindMailResults)m_parentObj).CurrentPage;
				dgHistory.CurrentPageIndex = m_currPage - 1;
			}
			// The resulting page number is stored in session for later requests.
			sessionVar.AddToSession(SessionVariables.svCurrentPage, m_currPage);

			InitGrid();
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
			this.dgHistory.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgHistory_PageIndexChanged);
			this.dgHistory.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.dgHistory_SortCommand);
		}
		#endregion

		private void dgHistory_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			if (m_inHistory)
				m_ALResults = (ArrayList)sessionVar.GetFromSession(SessionVariables.svHistoryItems);
			else
				m_ALResults = (ArrayList)sessionVar.GetFromSession(SessionVariables.svSearchItems);

			m_SortExpression = Request.Form["hidSortExpression"];
			m_SortAscending = Request.Form["hidSortAscending"] == null || Convert.ToBoolean(Request.Form["hidSortAscending"]);
			// Clicking the column already sorted flips the direction; a new column always starts
			// ascending. For example, Subject ascending becomes Subject descending.
			if (m_SortExpression == e.SortExpression)
				m_SortAscending = !m_SortAscending;
			else
			{
				m_SortExpression = e.SortExpression;
				m_SortAscending = true;
			}

			m_ALResults.Sort(new MailComparer(m_SortExpression, m_SortAscending));
			dgHistory.DataSource = m_ALResults;
			dgHistory.DataBind();
			m_Rows = dgHistory.Items.Count;
		}

		public void DeleteMails(MMPage page, MMConsoleMails mails, bool morePages, ShowMailFrom smf)
		{
			GetReadOnlyFolders();

			// Checkbox values that share one name post as a single comma-joined string of
			// msgId,folderId,deletedValue triples. The split keeps the captured triples and leaves
			// empty pieces, which the loop skips. For example, "12,3,0,15,3,1" yields "", "12,3,0"
			// and "15,3,1".
			string		selectedMails = Request.Form["chkMail"];
			string[]	mailID = Regex.Split(selectedMails, @"(\d+,\d+,\d+),");
			bool		bInc = false;
			ArrayList	alUnDeletedLocal	= new ArrayList();
			ArrayList	alUnDeletedArchive	= new ArrayList();

			foreach (string id in mailID)
			{
				if (id.Length > 0)
				{
					string[] idArray = id.Split(',');
					MessageDeletedValue delValue = (MessageDeletedValue)Convert.ToInt32(idArray[2]);
					string msgId = idArray[0];
					string folderId = idArray[1];
					// Messages in folder "0" or in a read-only folder are left out of deletion.
					if (folderId != "0" && !m_readOnlyFoldersList.Contains(folderId))
					{
						switch (delValue)
						{
							case MessageDeletedValue.delNormal:
								alUnDeletedLocal.Add(msgId);
								break;
							case MessageDeletedValue.delTrash:
								alUnDeletedArchive.Add(msgId);
								break;
						}
					}
				}
			}
			DelMessageFlag rdFlag;
			string[] strSelMailsArray;
			// If any normal messages are selected, only those are moved to trash and
			// already-trashed ones are ignored for this call. Only when none are normal are the
			// trashed ones deleted for good.
			if (alUnDeletedLocal.Count == 0)
			{
				rdFlag = DelMessageFlag.dmfDelete ;
				strSelMailsArray = (string[])alUnDeletedArchive.ToArray(typeof(string));
			}
			else
			{
				rdFlag = DelMessageFlag.dmfTrash;
				strSelMailsArray = (string[])alUnDeletedLocal.ToArray(typeof(string));
			}
			MessageProps[]	msgPropsArrayDel = null;
			// CreateMessageProps fills the message properties and bInc, and AdjustPageIndex then
			// uses bInc and morePages to update m_currPage.
			page.CreateMessageProps(strSelMailsArray, m_currPage, smf, ref msgPropsArrayDel, ref bInc);
			mails.DeleteMessages(msgPropsArrayDel, rdFlag);
			page.AdjustPageIndex(bInc, morePages, ref m_currPage);
		}

		public void RestoreMails(MMPage page, MMConsoleMails mails, bool morePages, ShowMailFrom smf)
		{
			string		selectedMails = Request.Form["chkMail"];
			string[]	mailID = Regex.Split(selectedMails, @"(\d+,\d+,\d+),");
			bool		bInc = false;
			MessageProps[]	msgPropsArrayDel = null;
			string[] strMsgIdArray = MMPage.MakeMailIDArray(mailID);
			// Restoring goes through DeleteMessages with dmfRestore, and unlike DeleteMails, no
			// folders are filtered out first.
			DelMessageFlag rdFlag = DelMessageFlag.dmfRestore;
			page.CreateMessageProps(strMsgIdArray, m_currPage, smf, ref msgPropsArrayDel, ref bInc);
			mails.DeleteMessages(msgPropsArrayDel, rdFlag);
			page.AdjustPageIndex(bInc, morePages, ref m_currPage);
		}
	}
}
