/*
 * Shows the contents of one mail folder, chosen by the folderid query value or the folder saved in
 * the session, and saves that choice back to the session. Archive folders go straight to
 * Mails.aspx. Container folders list their non-deleted child folders in dgFolders, sorted by
 * MMFolderSorter. Other folders list their day folders in dgDayFolders in the reverse of the order
 * GetDayFolders returns. HaveFoldersChanged compares these with the day folders cached in the
 * session to set m_foldersChanged. The grids' page-change handlers only rebind, using the data
 * source Page_Load set earlier in the same request.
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

namespace MMWebConsole
{
	public class FolderContents : MMPage
	{
		protected int				m_folderId = 0;
		protected int				m_count = 0;
		protected int				m_noItems = 0;
		private MailFolder			m_selFolder = null;
		private MMConsoleFolder		m_consoleFolder = null;
		protected string			m_folderDescription = "";
		protected string			m_folderPath = "";
		protected bool				m_foldersChanged = false;		
		protected DataGrid dgFolders;
		protected DataGrid dgDayFolders;

		public FolderContents()
		{
		}

		private void Page_Load(object sender, EventArgs e)
		{
			m_consoleFolder = new MMConsoleFolder(Session);
			// A non-numeric folderid makes Convert.ToInt32 throw, and a missing one falls back to
			// the session.
			if (Request.QueryString["folderid"] != null)
			{
				m_folderId = Convert.ToInt32(Request.QueryString["folderid"]);
			}
			else
			{
				object lclObj = GetFromSession(SessionVariables.svCurrentFolder, false);
				if(lclObj is int)
				{
					m_folderId = (int)lclObj;
				}
				else
				{
					// Raise an error. This should never occur, hopefully.
					throw new System.Exception("FolderId is null. This could be due to a mis-formed request");
				}
			}
			// Saved on every load, so FindMail scopes its searches to this folder.
			AddToSession(SessionVariables.svCurrentFolder, m_folderId);
			m_selFolder = m_consoleFolder.GetFolder(m_folderId);
			m_folderPath = m_consoleFolder.GetTreePath(m_selFolder);
			if (m_selFolder.FolderType == (int)MMConsoleFolderType.ftArchive)
			{
				Response.Redirect("Mails.aspx?folderid=" + m_folderId);
				return;
			}
			m_folderDescription = GetCurrentFolderName(m_folderId, "");
			if (IsContainer((MMConsoleFolderType)m_selFolder.FolderType))
			{
				// Ok this is a folder containing folders
				// Display the child folders
				ArrayList	allSubFolders = new ArrayList();
				ArrayList	notDeletedSubFolders = new ArrayList();

				GetChildFolders(m_selFolder, allSubFolders);
				foreach(MailFolder fld in allSubFolders)
				{
					if(	fld.IsDeleted == false )
					{
						notDeletedSubFolders.Add(fld);		
					}
				}
				// m_noItems and the paging test below count deleted child folders as well as the
				// ones bound to the grid.
				m_noItems = allSubFolders.Count;
				dgFolders.Visible = true;
				dgDayFolders.Visible = false;
				dgFolders.DataSource = notDeletedSubFolders;
				dgFolders.PageSize = m_pageSize;
				if (allSubFolders.Count <= m_pageSize)
				{
					dgFolders.AllowPaging = false;
				}
				dgFolders.DataBind();
			}
			else
			{
				MailDayFolder[]	dayFolders = 
					m_consoleFolder.GetDayFolders( m_folderId, m_selFolder.FolderRetentionDays);
				ArrayList	arrDayFolders = new ArrayList( dayFolders );
				arrDayFolders.Reverse();
				dayFolders = (MailDayFolder[])arrDayFolders.ToArray(typeof (MailDayFolder));
				m_noItems = dayFolders.Length;
				dgFolders.Visible = false;
				dgDayFolders.Visible = true;
				dgDayFolders.PageSize = m_pageSize;
				if (dayFolders.Length <= m_pageSize)
				{
					dgDayFolders.AllowPaging = false;
				}
				// Runs before the placeholder below is added, so an empty list is compared as
				// empty.
				m_foldersChanged = HaveFoldersChanged(m_folderId, dayFolders);
				if(dayFolders.Length == 0)
				{
					// With no day folders, one blank MailDayFolder is bound so the grid still
					// renders a row.
					dayFolders = new MailDayFolder[1];
					dayFolders[0] = new MailDayFolder();
				}
				dgDayFolders.DataSource = dayFolders;
				dgDayFolders.DataBind();
			}
		}

		private void GetChildFolders(MailFolder parentFolder, ArrayList childFolders)
		{
			childFolders.AddRange(m_consoleFolder.GetFolders(parentFolder.FolderID));
			childFolders.Sort(0, childFolders.Count, new MMFolderSorter());
		}

		/// <summary>
		/// Returns true as soon as one given day folder has no cached entry whose key starts with
		/// parentFolderId and whose StartTime and EndTime both match. Returns false when all match
		/// or the list is empty. With an empty cache, any non-empty list counts as changed, since
		/// the inner loop ends with j equal to 0. The session table is read without a null check,
		/// so it has to exist.
		/// </summary>
		private bool HaveFoldersChanged(int parentFolderId, MailDayFolder[] dayFolders)
		{
			string		key = "";
			string[]	segs;
			int			i = 0, j = 0;
			
			Hashtable		lclFolders = (Hashtable)GetFromSession(SessionVariables.svDayFolders);
			int				oldFolderCount = lclFolders.Count;
			int				newFolderCount = dayFolders.Length;
			System.Collections.IDictionaryEnumerator	hashTableEnumerator = lclFolders.GetEnumerator();

			for (i = 0; i < newFolderCount; ++i)
			{
				// Reset then MoveNext puts the enumerator on the first cached entry before each
				// scan.
				hashTableEnumerator.Reset();
				hashTableEnumerator.MoveNext();
				for (j = 0; j < oldFolderCount; j++)
				{	// check each df in the hashtable, to compare with the current df
					key = (string)hashTableEnumerator.Key;
					// Keys are split on ';' and their first segment is read as the parent folder
					// id.
					segs = key.Split(';');
					if (Convert.ToInt32(segs[0]) == parentFolderId)
					{	// its a df for the appropriate parent folder id
						MailDayFolder	curr = 
							(MailDayFolder)hashTableEnumerator.Value;
						if (	(curr.StartTime == dayFolders[i].StartTime)
							&&	(curr.EndTime == dayFolders[i].EndTime))
						{	// its the df we need
							break;
						}
					}
					hashTableEnumerator.MoveNext();
				}
				if (j == oldFolderCount)
				{
					return true;
				}
			}
			return false;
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
			this.dgDayFolders.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgDayFolders_PageIndexChanged);
			this.dgFolders.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgFolders_PageIndexChanged);

		}
		#endregion

		private void dgDayFolders_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			dgDayFolders.CurrentPageIndex = e.NewPageIndex;
			this.dgDayFolders.DataBind();		
		}

		private void dgFolders_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			dgFolders.CurrentPageIndex = e.NewPageIndex;
			this.dgFolders.DataBind();		
		}

	} // end of class FolderContents
} // end of namespace MMWebConsole
