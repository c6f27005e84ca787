using System;
using System.Collections;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for Mails.
	/// </summary>
	public class Mails : MMPage
	{
		protected System.Web.UI.WebControls.DataGrid dgMails;
		protected int m_folderId = 0;
		protected System.Collections.ArrayList m_ALMails = new System.Collections.ArrayList();
		protected int m_currPage = 0;
		protected int m_Rows = 0;
		protected int m_Iterate = 0;
		protected int m_idx = 0;
		protected int m_totalMessages = 0;		
		protected bool m_isRecycleBin = false;
		protected bool m_doSync = false;
		protected string m_folderDescription = "";
		protected string m_SortExpression = string.Empty;
		protected bool m_SortAscending = true;
		protected bool m_folderIsReadOnly = false;
		protected string m_treePath;

		private string m_dayFolderId = "";

		private MMConsoleMails m_mails = null;
		private int m_Mode = 0;
		private bool m_morePages = false;

		private void Page_Load(object sender, System.EventArgs e)
		{
			PageNav moveTo = PageNav.pnSame;

			//Put user code to initialize the page here
			m_mails = new MMConsoleMails(Session);
			//reset default mode every request
			m_Mode = (Request.Form["hidMode"] != null)?Convert.ToInt16(Request.Form["hidMode"]):0;
			m_SortExpression = Request.Form["hidSortExpression"];
			// A missing sort direction counts as ascending; a present one must parse as a boolean
			// or Convert throws.
			m_SortAscending = (Request.Form["hidSortAscending"] == null) || Convert.ToBoolean(Request.Form["hidSortAscending"]);
			
			// Only a fresh GET with a folder id starts a new listing at page 1; every postback
			// restores folder, day folder, page and more-pages state from the session.
			if((m_Mode == 0) && (Request.QueryString["folderid"] != null) && (!Page.IsPostBack))
			{
				m_currPage = 1;
				m_folderId = Convert.ToInt32(Request.Params["folderid"]);

				if(Request.Params["dayfolderid"] != null)
				{
					m_dayFolderId = Request.Params["dayfolderid"].ToString();
				}

				moveTo = PageNav.pnFirst;
				// Omitting the sync query parameter is what turns syncing on.
				if(Request.QueryString["sync"] == null)
				{
					m_doSync = true;
				}
			}
			else
			{
				// Assign current folder id
				m_folderId = (int) GetFromSession(SessionVariables.svCurrentFolder);
				// Assign current dayfolder id
				m_dayFolderId = (string) GetFromSession(SessionVariables.svCurrentDayFolder);
				// Assign current page variable
				m_currPage = (int)GetFromSession(SessionVariables.svCurrentPage);
				// Assign morepages variable
				m_morePages = (bool)GetFromSession(SessionVariables.svMorePages);
			}

			//Check if the folder is a recycle bin
			CheckIfRecycleBin(m_folderId, ref m_isRecycleBin);

			//Get the folder types database
			MMConsoleFolder consoleFolder = new MMConsoleFolder(Session);	
			MMWebInterface.MailFolder currFolder = consoleFolder.GetFolder(m_folderId);

			// Actions run before the listing is fetched, so the grid below shows the folder after
			// the delete, restore or empty has taken effect.
			switch(m_Mode)
			{
				case (int)MailProcessAction.paDelete:
				case (int)MailProcessAction.paRestore:
				case (int)MailProcessAction.paForward:
				case (int)MailProcessAction.paRelease:
				case (int)MailProcessAction.paEmptyRecycleBin:
				case (int)MailProcessAction.paSearchAgain:
					ProcessAction();
					break;
			}

			if(m_isRecycleBin)
			{
				m_totalMessages = currFolder.NumFiles;

				// We need to add a column as we are showing an aggregate of recyle bins
				System.Web.UI.WebControls.BoundColumn folderColumn	= new System.Web.UI.WebControls.BoundColumn();
				folderColumn.HeaderText								= "Folder";
				folderColumn.DataField								= "FolderName";
				folderColumn.SortExpression							= "Folder";
				// Inserted at position 6, so the grid's declared columns must have at least six
				// entries ahead of it.
				dgMails.Columns.AddAt(6, folderColumn);

				m_treePath = "Folders," + GetRecycleBinName();
			}
			else
			{
				// For non-recycle folders the total and tree path stay at their defaults when the
				// day folder is not found.
				MMWebInterface.MailDayFolder dayFolder = GetDayFolder(m_dayFolderId);
				if(dayFolder != null)
				{
					m_totalMessages = dayFolder.NumFiles;
					m_treePath = consoleFolder.GetTreePath(currFolder) + "," + dayFolder.StartTime.ToShortDateString();
				}
			}

			m_folderIsReadOnly = currFolder.IsReadOnly;
			// Get the folder name
			m_folderDescription = GetCurrentFolderName(m_folderId, m_dayFolderId);				
			// Get emails
			GetMailsInFolder(moveTo);
			// Set the current page index
			dgMails.CurrentPageIndex = m_currPage - 1;			
		
			// Initialize grid
			InitGrid();

			// Save session variables
			AddToSession(SessionVariables.svCurrentFolder, m_folderId);
			AddToSession(SessionVariables.svCurrentDayFolder, m_dayFolderId);
		}

		/// <summary>
		/// Get the mails in the folder.
		/// </summary>
		private void GetMailsInFolder(PageNav moveTo)
		{
			System.Collections.ArrayList alMails = new System.Collections.ArrayList();

			alMails = m_mails.GetMails(moveTo, m_dayFolderId, m_folderId, m_currPage, m_pageSize, ref m_morePages);

			// An empty page while moving forward or back means the stored position overran the
			// data, so the loop steps back toward pages that still hold mail.
			if(alMails.Count == 0)
			{
				switch(moveTo)
				{
					case PageNav.pnNext:
					{
						do
						{
							// Each pass moves back one page before refetching; the next pass
							// moves back again if that page is still empty while more pages remain.
							m_currPage--;

							alMails = m_mails.GetMails(PageNav.pnSame, m_dayFolderId, m_folderId, m_currPage, m_pageSize, ref m_morePages);

							// Stops on the first non-empty page or when the service reports no
							// further pages, which ends the loop even on an empty result.
							if(alMails.Count > 0 || !m_morePages)
							{
								m_ALMails = alMails;
								break;
							}
						} while(alMails.Count == 0);

						break;
					}
					case PageNav.pnFirst:
					{
						m_ALMails = alMails;
						break;
					}
					case PageNav.pnPrev:
					{
						do
						{
							alMails = m_mails.GetMails(PageNav.pnSame, m_dayFolderId, m_folderId, m_currPage, m_pageSize, ref m_morePages);

							if(alMails.Count > 0 || !m_morePages)
							{
								m_ALMails = alMails;
								break;
							}
							// Moving backwards overshot, so step forward one page and refetch the
							// same position.
							m_currPage++;
						} while(alMails.Count == 0);
					
						break;
					}
				}
			}
			else
				m_ALMails = alMails;


			if(m_isRecycleBin)
			{
				AddFolderData(m_ALMails);
			}

			// Paging is virtual: the grid only learns of one extra row when more pages exist. With
			// page size 20 on page 3, 61 items lets the pager offer page 4.
			if(m_morePages) 
			{
				dgMails.VirtualItemCount = (m_pageSize*m_currPage) + 1;
			} 
			else 
			{
				if(moveTo == PageNav.pnPrev) 
				{
					// After a backward move with no more pages, one extra page is still claimed so
					// the following page stays reachable. Page size 20 on page 2 gives 61.
					dgMails.VirtualItemCount = (m_pageSize*(m_currPage+1)) + 1;
				}
				else 
				{
					dgMails.VirtualItemCount = (m_pageSize*m_currPage);
				}
			}	            

			// Session variables
			AddToSession(SessionVariables.svMails, m_ALMails);
			// Current page needed to be saved as it may have decremented several times
			AddToSession(SessionVariables.svCurrentPage, m_currPage);
			// Save morepages variable
			AddToSession(SessionVariables.svMorePages, m_morePages);

			// Clearing these makes first/last key lookups for history and search start again after
			// a plain folder listing.
			AddToSession(SessionVariables.svHistoryItems, null);
			AddToSession(SessionVariables.svSearchItems, null);

		}	

		/// <summary>
		/// Method to initialize the grid
		/// </summary>
		private void InitGrid()
		{
			// Set IDX to 0			
			m_idx = 0;
			dgMails.PageSize = m_pageSize;
			dgMails.DataSource = m_ALMails;
			// allow paging
			if(dgMails.VirtualItemCount <= m_pageSize) 
			{
				dgMails.AllowPaging = false;
			}

			if(m_ALMails.Count > 0)
			{
				if(m_SortExpression!= null && m_SortExpression.Length>0)
				{
					// Sorting only reorders the current page in memory; the service returns pages
					// in time order.
					m_ALMails.Sort(new MailComparer(m_SortExpression, m_SortAscending));
				}
 
				dgMails.DataBind();

				m_Rows = dgMails.Items.Count;

			}
			else
			{
				// An empty list still binds one blank Message so the grid renders its header;
				// m_Rows stays 0 to show there is no real data.
				m_Rows = 0;
				m_ALMails = new ArrayList();
				m_ALMails.Add(new MMWebInterface.Message());
				dgMails.DataSource = m_ALMails;
				dgMails.DataBind();
			}
		}


		private void dgMails_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{			
			PageNav moveTo = PageNav.pnNext;

			int currpage = m_currPage;
			// NewPageIndex is zero based; the post-increment keeps the grid index zero based and
			// leaves m_currPage one based.
			m_currPage = e.NewPageIndex;
			dgMails.CurrentPageIndex = m_currPage++;

			// Same page clicked: reuse the cached list from the session instead of asking the
			// service again.
			if(currpage == m_currPage)
			{
				m_ALMails = (System.Collections.ArrayList)GetFromSession(SessionVariables.svMails);
			} 
			else if(currpage > m_currPage) 
			{
				moveTo = PageNav.pnPrev;
			}

			if(currpage != m_currPage)
			{
				GetMailsInFolder(moveTo);
				dgMails.CurrentPageIndex = m_currPage - 1;			
			}

			// Current page needed to be saved as it may have decrement several times
			AddToSession(SessionVariables.svCurrentPage, m_currPage);			

			// Initialize grid
			InitGrid();
		}

		private void DeleteMails(string[] mailID)
		{
			MMWebInterface.MessageProps[] messages = new MMWebInterface.MessageProps[0];
			MMWebInterface.DelMessageFlag flag = MMWebInterface.DelMessageFlag.dmfTrash;
			bool hasMoreMails = false;

			// Message props are built from the current page and show whether more mail exists,
			// which decides how the page index is adjusted afterwards.
			CreateMessageProps(mailID, m_currPage, ShowMailFrom.smfMails, ref messages, ref hasMoreMails);

			//Check if mail is deleted from recycle bin , if yes then Physically delete & set del flag as DELETE_PHYSICALLY
			if(m_isRecycleBin)
			{
				// In the recycle bin a delete removes mail permanently; elsewhere it only moves it
				// to the bin.
				flag = MMWebInterface.DelMessageFlag.dmfDelete;
			}			

			m_mails.DeleteMessages(messages, flag);

			messages = null;

			AdjustPageIndex(hasMoreMails, m_morePages, ref m_currPage);
		}

		private void RestoreMails(string[] mailID)
		{ 
			bool hasMoreMails = false;
			MMWebInterface.MessageProps[] messages = new MMWebInterface.MessageProps[0];
			MMWebInterface.DelMessageFlag flag = MMWebInterface.DelMessageFlag.dmfRestore;

			CreateMessageProps(mailID, m_currPage, ShowMailFrom.smfMails, ref messages, ref hasMoreMails);

			// Restore reuses the delete call with the recover flag.
			m_mails.DeleteMessages(messages, flag);

			messages = null;

			AdjustPageIndex(hasMoreMails, m_morePages, ref m_currPage);
		}


		private void EmptyRecycleBin()
		{
			m_mails.EmptyRecycleBin();
		}

		private void ProcessAction()
		{
			// Checked boxes post as one comma-separated value; with none checked the action gets
			// an empty array.
			string[] mailId = (Request.Form["chkMail"] != null)?Request.Form["chkMail"].Split(","[0]):new string[0];

			switch((MailProcessAction)m_Mode)
			{
				case MailProcessAction.paDelete:
					DeleteMails(mailId);
					break;

				case MailProcessAction.paRestore:
					// Restore and empty are ignored outside a recycle bin, even when posted.
					if (m_isRecycleBin)
					{
						RestoreMails(mailId);
					}
					break;

				case MailProcessAction.paEmptyRecycleBin:
					if (m_isRecycleBin)
					{
						EmptyRecycleBin(); 
					}
					break;
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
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
			this.dgMails.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgMails_PageIndexChanged);
			this.dgMails.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.dgMails_SortCommand);

		}
		#endregion

		private void dgMails_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
		
			m_ALMails = (System.Collections.ArrayList)GetFromSession(SessionVariables.svMails);
		
			// Clicking the current sort column flips direction; a new column always starts
			// ascending.
			if(m_SortExpression == e.SortExpression)
			{
				m_SortAscending =! m_SortAscending;
			}
			else
			{
				m_SortExpression = e.SortExpression;
				m_SortAscending = true;
			}
		
			m_ALMails.Sort(new MailComparer(m_SortExpression, m_SortAscending));

			dgMails.DataSource = m_ALMails;
			dgMails.DataBind();
			m_Rows = dgMails.Items.Count;
		}
	}
}
