/*
 * Lists history items one page at a time in the SearchResults control and applies delete and
 * restore actions to them. The first page is a search with folder, action type and classification
 * set to 0 over the last 3650 days. GetHistoryItems saves the search parameters, results, page
 * number and more-pages flag in the session, and later pages reuse those saved parameters. It also
 * clears the mail, day folder and search lists, so the history list is the only one cached. The
 * grid is filled only on first load or after an action, and other postbacks rely on the control's
 * own state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MMWebInterface;
using MMWebConsole.Modules;

namespace MMWebConsole
{
	public class History : MMPage
	{
		protected SearchResults		modSearchResults = new SearchResults();
		private MMConsoleMails		m_historyItems = null;
		protected ArrayList			m_ALHistory = new ArrayList();
		protected int				m_currPage = 0;

		//Tells the subsequent queries in case of redraw
		private int					m_Mode = 0;
		private bool				m_morePages = false;

		public int CurrentPage
		{
            set { m_currPage = value; }
		}

		private void Page_Load(object sender, EventArgs e)
		{
			PageNav		l_Direction = PageNav.pnSame;

			m_historyItems = new MMConsoleMails(Session);
			Hashtable		l_Classifications;

			// Classifications are fetched only when the session has none cached.
			if (GetFromSession(SessionVariables.svClassifications, false) == null)
			{
				l_Classifications = m_historyItems.GetClassifications();
				AddToSession(SessionVariables.svClassifications, l_Classifications);
			}
			modSearchResults.PageSize = m_pageSize;
			modSearchResults.InHistory = true;
			modSearchResults.ParentObj = this;
			m_Mode = (Request.Form["hidMode"] != null ? Convert.ToInt16(Request.Form["hidMode"]) : 0);
			// Only a non-postback request with a tree parameter and no mode starts over at page 1
			// and resets the current folder to 0. Every other request reuses the page number saved
			// in the session, which then has to exist for the int cast.
			if ((m_Mode == 0) && !(Page.IsPostBack) && (Request.QueryString["tree"] != null))
			{
				AddToSession(SessionVariables.svCurrentFolder, 0);
				m_currPage = 1;
				l_Direction = PageNav.pnFirst;
			}
			else
			{
				m_currPage = ((int)GetFromSession(SessionVariables.svCurrentPage));
				modSearchResults. CurrentPage = m_currPage;
			}
            // Modes from paDelete to paDeleteSelected all re-query the page, but only paDelete and
            // paRestore change mails in ProcessAction's switch.
            if ((m_Mode >= (int)MailProcessAction.paDelete) &&
				(m_Mode <= (int)MailProcessAction.paDeleteSelected))
			{
				ProcessAction();
			}
			if (!(Page.IsPostBack))
			{
				GetHistoryItems(l_Direction);
				InitGrid();
			}
		}

		public void GetHistoryItems(PageNav moveTo)
		{
			MessageSearchParams	l_searchParams = new MessageSearchParams();
			TimeSpan			oneWeek = new TimeSpan(3650, 0,0,0,0);
			// defaulting values so that it searches up to ten years and of not counts /classification

			if(moveTo == PageNav.pnFirst)
			{
				// Zero folder, action type and classification, with the history flag set, form the
				// default query for a first page.
				l_searchParams.m_folderId = 0;
				l_searchParams.m_actionType = 0;
				l_searchParams.m_classification = 0;
				l_searchParams.m_searchHistory = true;
				l_searchParams.EndTime = DateTime.Now;
				l_searchParams.StartTime = l_searchParams.EndTime - oneWeek;
		}
		else
			l_searchParams = (MessageSearchParams)
				GetFromSession(SessionVariables.svHistoryParams);

			// When moveTo is not pnFirst, l_searchParams comes from svHistoryParams as saved by an
			// earlier call. FindMails receives it by ref before it is saved again below.
			m_ALHistory = m_historyItems.FindMails(moveTo, ShowMailFrom.smfHistory, ref l_searchParams, m_currPage, m_pageSize, ref m_morePages);
  		    	AddFolderData(m_ALHistory);
			SetClassificationNames(m_ALHistory);
			// Same virtual count rule as the search results page. Page size 20 on page 2 gives 41
			// with more pages, 61 for pnPrev without more pages, and 40 otherwise.
			if (m_morePages)
			{
				modSearchResults.VirtualItemCount = m_pageSize * m_currPage + 1;
			}
			else if (moveTo == PageNav.pnPrev)
			{
				modSearchResults.VirtualItemCount = m_pageSize * (m_currPage + 1) + 1;
			}
			else
			{
				modSearchResults.VirtualItemCount = m_pageSize * m_currPage;
			}
			AddToSession(SessionVariables.svHistoryParams, l_searchParams);
			AddToSession(SessionVariables.svHistoryItems, m_ALHistory);
			AddToSession(SessionVariables.svCurrentPage, m_currPage);
			AddToSession(SessionVariables.svMorePages, m_morePages);
			AddToSession(SessionVariables.svMails, null);
			AddToSession(SessionVariables.svCurrentDayFolder, null);
			AddToSession(SessionVariables.svSearchItems, null);
		}
			
		private void InitGrid()
		{
			modSearchResults.CurrentPage = m_currPage;
			modSearchResults.ResultSet = m_ALHistory;
		}

		private void ProcessAction()
		{
			switch((MailProcessAction)m_Mode)
			{
				case MailProcessAction.paDelete:
					modSearchResults.DeleteMails(this, m_historyItems, m_morePages, ShowMailFrom.smfHistory);
					break;
				case MailProcessAction.paRestore:
					modSearchResults.RestoreMails(this, m_historyItems, m_morePages, ShowMailFrom.smfHistory);
					break;
			}
			GetHistoryItems(PageNav.pnSame);
			modSearchResults.ForceInitGrid = true;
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	} // end of class History
} // end of namespace MMWebConsole
