/*
 * Runs a mail search and shows one page of results in the SearchResults control, while the
 * FindMailOptions control holds the criteria for a repeat search. The criteria arrive in the
 * session from FindMail. GetSearchItems queries MMConsoleMails for a page, recovers when that page
 * is empty and sets the grid's virtual count. It then writes the page, page number and more-pages
 * flag back to the session, where later requests and the delete, restore and search-again actions
 * read them. InitGrid is called after GetSearchItems so the grid gets the fresh list and page
 * number.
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
	/// <summary>
	/// Page to hold find results.
	/// </summary>
	public class FindMailResults : MMPage
	{
		protected SearchResults		modSearchResults = new SearchResults();
		protected FindMailOptions	modFindOptions = new FindMailOptions();
		
		private MMConsoleMails		m_findMails = null;
		protected ArrayList			m_ALSearchResults = new ArrayList();
		/// <summary>
		/// Page number counted from 1, kept between requests in the session under svCurrentPage.
		/// </summary>
		private int					m_currPage = 0;
		//Tells the subsequent queries in case of redraw
		private bool				m_morePages = false;
		private ConsoleSearchParams	m_setParams = null;

		public int CurrentPage
		{
			get { return m_currPage; }
			set { m_currPage = value; }
		}

		private void Page_Load(object sender, EventArgs e)
		{
			PageNav				l_Direction = PageNav.pnSame;

			m_findMails = new MMConsoleMails(Session);

			modSearchResults.Visible = true;
			modSearchResults.PageSize = m_pageSize;

			modSearchResults.InHistory = false;
			modSearchResults.ParentObj = this;
			// Cast without a null check, so search parameters must already be in the session from
			// FindMail or SearchAgain.
			m_setParams = (ConsoleSearchParams)GetFromSession(SessionVariables.svSearchParams);
			modFindOptions.SearchParams = m_setParams;
			modFindOptions.m_classifications = 
				(Hashtable)GetFromSession(SessionVariables.svClassifications);
			if (!Page.IsPostBack)
			{
				// A first visit with no mode in the query string starts at page 1 with pnFirst. A
				// visit with mode reloads the saved page number and queries it with pnSame.
				if (Request.QueryString["mode"] == null)
				{
					m_currPage = 1;
					l_Direction = PageNav.pnFirst;
					MessageSearchParams l_searchParams = null;
					l_searchParams = m_setParams.SearchParams;
					GetSearchItems(l_Direction, l_searchParams);
					InitGrid();
					modSearchResults.ForceInitGrid = true;
				}
				else
				{
					m_currPage = (int)GetFromSession(SessionVariables.svCurrentPage);
					MessageSearchParams l_searchParams = m_setParams.SearchParams;
					GetSearchItems(l_Direction, l_searchParams);
					InitGrid();
				}
			}
			else
			{
				if (Request.Form["hidMode"] != null)
				{
					int mode = Convert.ToInt16(Request.Form["hidMode"].ToString());
					// A non-zero hidMode names a MailProcessAction. Zero means the grid itself is
					// sorting or paging, so only the saved page number is passed on and no query
					// runs here.
					if (mode != 0)
					{
						m_currPage = (int)GetFromSession(SessionVariables.svCurrentPage);
						ProcessAction((MailProcessAction)mode);
					}
					else
					{
						// Ok sort/paging or change in folder selection so need to re-do query
						m_currPage = (int)GetFromSession(SessionVariables.svCurrentPage);
						modSearchResults.CurrentPage = m_currPage;
					}
				}
			}
		}

		public void GetSearchItems(PageNav moveTo, MessageSearchParams findOptions)
		{
			PageNav			columnDirection = moveTo;
			ArrayList		l_searchItems = new ArrayList();

			l_searchItems = m_findMails.FindMails(	moveTo,
													ShowMailFrom.smfFind,
													ref findOptions,
													m_currPage,
													m_pageSize,
													ref	m_morePages);
			// An empty result is handled by direction. For pnNext the page number steps down, and
			// for pnPrev it is retried, until a page has items or no further pages are reported.
			// pnFirst keeps the empty list, and pnSame matches no case, so m_ALSearchResults keeps
			// its earlier value.
			if(l_searchItems.Count == 0)
			{
				switch(columnDirection)
				{
					case PageNav.pnNext:
						while (true)
						{
							--m_currPage;
							l_searchItems = m_findMails.FindMails(	PageNav.pnSame,
																	ShowMailFrom.smfFind,
																	ref findOptions,
																	m_currPage,
																	m_pageSize,
																	ref	m_morePages);
							if (l_searchItems.Count > 0 || !m_morePages)
							{
								m_ALSearchResults = l_searchItems;
								break;
							}
						}
						break;	// end of PageNav.pnNext
					case PageNav.pnFirst:
						m_ALSearchResults = l_searchItems;
						break;	// end of PageNav.pnFirst
					// Unlike pnNext, the first retry here uses the current page unchanged, and
					// each later retry moves the page number up by one.
					case PageNav.pnPrev:
						while (true)
						{
							l_searchItems = m_findMails.FindMails(	PageNav.pnSame,
																	ShowMailFrom.smfFind,
																	ref findOptions,
																	m_currPage,
																	m_pageSize,
																	ref	m_morePages);
							if (l_searchItems.Count > 0 || !m_morePages)
							{
								m_ALSearchResults = l_searchItems;
								break;
							}
							++m_currPage;
						}
						break;
				}	// end of switch
			}
			else
			{
				m_ALSearchResults = l_searchItems;
			}
			SetClassificationNames(m_ALSearchResults);
			AddFolderData(m_ALSearchResults);
			// VirtualItemCount sets how many pages the grid offers. With a page size of 20 on page
			// 3, more pages gives 61, so a page 4 link appears. pnPrev without more pages gives
			// 81, and any other case gives 60, making page 3 the last.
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
			AddToSession(SessionVariables.svSearchItems, m_ALSearchResults);
			AddToSession(SessionVariables.svCurrentPage, m_currPage);
			AddToSession(SessionVariables.svMorePages, m_morePages);
			// Clearing the folder and history lists leaves the search items as the only mail list
			// held in the session.
			AddToSession(SessionVariables.svMails, null);
			AddToSession(SessionVariables.svHistoryItems, null);
		}

		private void InitGrid()
		{
			modSearchResults.CurrentPage = m_currPage;
			modSearchResults.ResultSet = m_ALSearchResults;
		}

		private	void		ProcessAction(MailProcessAction mode)
		{
			switch(mode)
			{
				case MailProcessAction.paDelete:
					modSearchResults.DeleteMails(this, m_findMails, m_morePages, ShowMailFrom.smfFind);
					break;				
				case MailProcessAction.paRestore:
					modSearchResults.RestoreMails(this, m_findMails, m_morePages, ShowMailFrom.smfFind);
					break;				
				case MailProcessAction.paSearchAgain:
					SearchAgain();
					break;				
			}
			// After delete or restore the current page is queried again so the grid shows what is
			// left. SearchAgain runs its own query from page 1.
			if (mode != MailProcessAction.paSearchAgain)
			{
				GetSearchItems(PageNav.pnSame, m_setParams.SearchParams);
				InitGrid();
				modSearchResults.ForceInitGrid = true;
			}
		}

		private void SearchAgain()
		{
			PageNav				l_Direction = PageNav.pnSame;

			m_currPage = 1;
			l_Direction = PageNav.pnFirst;
			// New criteria are read from the options control, and the repeat search replaces the
			// stored criteria in the session before its query runs.
			MessageSearchParams l_searchParams = new MessageSearchParams();
			modFindOptions.GetSearchOptions(ref l_searchParams);
			m_setParams = new ConsoleSearchParams( );
			m_setParams.SearchParams		= l_searchParams;
			m_setParams.MsgArrivalFlag		= modFindOptions.m_msgArrivalFlag;
			m_setParams.MsgAddressFlag		= modFindOptions.m_msgAddressFlag;
			m_setParams.MsgSizeFlag			= modFindOptions.m_msgSizeFlag;
			m_setParams.MsgAddressTo		= modFindOptions.m_msgAddressTo;
			m_setParams.MsgAddressFrom		= modFindOptions.m_msgAddressFrom;
			m_setParams.MsgBlankSubject		= modFindOptions.m_msgBlankSubject;
			AddToSession(SessionVariables.svSearchParams, m_setParams);
			GetSearchItems(l_Direction, l_searchParams);
			InitGrid();
			modFindOptions.SearchParams = m_setParams;
			modSearchResults.ForceInitGrid = true;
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
	} // end of public class FindMailResults
} // end of namespace MMWebConsole
