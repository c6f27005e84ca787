using System;
using MMWebInterface;
using System.Collections;


namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MMConsoleFolder.
	/// </summary>
	public class MMConsoleFolder : MMConsoleArrayMgr
	{
		private MailFolder[] m_folderList;

		public MMConsoleFolder(System.Web.SessionState.HttpSessionState session) : base(session)
		{
			
		}


		/// <summary>
		/// This method retrieves the folders from the array, creates a root if none
		/// present, inserts items in the folder hash table.
		/// </summary>
		/// <returns>The root folder</returns>
		public MailFolder PopulateFolders()
		{
			ConnectQuarantineManager();

			// A null folder list is recorded in ErrorMsg and PopulateFolders returns null instead
			// of throwing.
			m_folderList = m_quarantineManager.GetAllFolders();
			if (m_folderList == null)
			{
				m_errorMsg = m_quarantineManager.ErrorMsg;			
			}
			else
			{
				// Search for root
				int i = 0;
				for(i = 0; i < m_folderList.Length; i++)
				{
					MailFolder m = m_folderList[i];
					// Folder id 1 counts as the root; when the service returns none, a made-up
					// root is put in front so the tree always has a top.
					if (m.FolderID == 1) 
					{
						return m;
					}
				}
			
				// Create root
				MailFolder[] tmp = new MailFolder[m_folderList.Length + 1];
				m_folderList.CopyTo(tmp, 1);
				tmp[0] = MailFolder.MakeRootFolder();
				m_folderList = tmp;
				return m_folderList[0];
			}

			return null;
		}
		
		/// <summary>
		/// Return a list of folders.
		/// </summary>
		/// <param name="parentId">The parent folder's ID.</param>
		/// <returns>Array list of all child folders of the parent folder</returns>
		public ArrayList GetFolders(int parentId)
		{
			ArrayList folders = new ArrayList();

			int i = 0;
			// Throws if PopulateFolders has not run yet, because the folder list is still null.
			for(i = 0; i < m_folderList.Length; i++)
			{
				MailFolder m = m_folderList[i];
				if (m.ParentFolderID == parentId) 
				{
					folders.Add(m);
				}
			}
			
			return folders;
		}


		/// <summary>
		/// Return the folder specified
		/// </summary>
		/// <param name="folderID">The folder's ID</param>
		/// <returns>Folder data</returns>
		public MailFolder GetFolder(int folderID)
		{		
			if (m_folderList == null) 
			{
				PopulateFolders();
			}

			// Population failed and the list stayed null: the error is in ErrorMsg.
			if (m_folderList == null)
			{
				return null;
			}

			foreach (MailFolder item in m_folderList)
			{
				if (item.FolderID == folderID)
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// Get a list of day folders in the specified folder.  Note that
		/// the retention settings should be applied here (ie. if a list with
		/// the default, length of 1000 days is being looked at, one should
		/// only view one day at a time.)
		/// </summary>
		/// <param name="folderID">The folder's ID</param>
		/// <param name="retentionDays">Days the administrator has set as the number of days that should be viewable at once</param>
		/// <returns>Array of day folders.</returns>
		public MailDayFolder[] GetDayFolders(int folderID, int retentionDays)
		{
			ConnectQuarantineManager();

			// A retention of zero or less means a fixed window of 1000 days.
			MailDayFolder[] l_dayFolders = m_quarantineManager.GetFolderDayInfo(folderID, (retentionDays > 0) ? retentionDays : 1000);
			if (l_dayFolders == null)
			{
				return new MailDayFolder[0];
			}

			return l_dayFolders;
		}

		/// <summary>
		/// Check the user's access to the array connected
		/// </summary>
		/// <returns>Security rights</returns>
		public MMSecurityRights CheckAccess()
		{
			ConnectServerManager();
			return m_serverManager.CheckAccess();
		}

		/// <summary>
		/// Returns a path from the root folder to this one, for a tree view path, separated by the default of ','
		/// </summary>
		/// <param name="f">The folder to establish the tree path for.</param>
		/// <returns>The string in the path</returns>
		public string GetTreePath(MailFolder f)
		{
			return GetTreePath(',', f);
		}

		/// <summary>
		/// Returns a path from the root folder to this one, for a tree view path
		/// </summary>
		/// <param name="separator">What to use to separate the tree levels</param>
		/// <param name="f">The folder to establish the tree path for.</param>
		/// <returns>The string in the path</returns>
		public string GetTreePath(char separator, MailFolder f)
		{
			// Recursion stops at a folder with parent id 0. The separator is used at every level.
			if (f.ParentFolderID == 0)
			{
				return "Folders";
			}
			// Every level makes a lookup through GetFolder, so a missing parent yields a null
			// folder and the next step throws.
			return GetTreePath(separator, GetFolder(f.ParentFolderID)) + separator + f.FolderName;
		}
	}
}
