using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Definition of a Page.  This class is inherited by all of the other
	/// aspx pages.  This class checks the session state, and sets/gets session
	/// variables to simplify the aspx.cs code.
	/// </summary>
	public partial class MMPage : System.Web.UI.Page
	{
		//Used by other objects
		static protected int m_pageSize = 0;
		// This maps SessionVariables to names in session state
		static protected Hashtable m_sessionVarMap = new Hashtable();
		protected bool m_windowsAuth;
		protected int m_authMode = 0;
		protected string m_LogoutJSFunc;

		protected MMSecurityRights m_consoleRights;
		protected bool m_consoleRightsLoaded = false;

		/// <summary>
		/// Every SessionVariables value that is read or written must be listed here, or
		/// AddToSession and GetFromSession throw. Hashtable.Add throws on a duplicate key, so each
		/// value may appear only once. The strings are the session keys shared by all pages.
		/// </summary>
		static MMPage() 
		{
                m_sessionVarMap.Add(SessionVariables.svFolders, "Folders");
                m_sessionVarMap.Add(SessionVariables.svDayFolders, "DayFolders");
                m_sessionVarMap.Add(SessionVariables.svMails, "Mails");
                m_sessionVarMap.Add(SessionVariables.svHistoryItems, "HistoryItems");
                m_sessionVarMap.Add(SessionVariables.svSearchItems, "SearchItems");
                m_sessionVarMap.Add(SessionVariables.svCurrentFolder, "CurrFolder");
                m_sessionVarMap.Add(SessionVariables.svCurrentDayFolder, "CurrDayFolder");
                m_sessionVarMap.Add(SessionVariables.svClassifications, "Classifications");
                m_sessionVarMap.Add(SessionVariables.svCurrentPage, "CurrPage");
                m_sessionVarMap.Add(SessionVariables.svMorePages, "MorePages");
                m_sessionVarMap.Add(SessionVariables.svTotalPages, "TotalPages");
                m_sessionVarMap.Add(SessionVariables.svCurrentError, "CurrentError");
                m_sessionVarMap.Add(SessionVariables.svSearchParams, "SearchParams");
                m_sessionVarMap.Add(SessionVariables.svHistoryParams, "HistoryParams");
                m_sessionVarMap.Add(SessionVariables.svCurrentStatus, "CurrStatus");
                m_sessionVarMap.Add(SessionVariables.svCurrentStatusImage, "CurrStatusImage");
                m_sessionVarMap.Add(SessionVariables.svNTUsername, "NTUsername");
                m_sessionVarMap.Add(SessionVariables.svNTDomain, "NTDomain");
                m_sessionVarMap.Add(SessionVariables.svNTPassword, "NTPassword");
                m_sessionVarMap.Add(SessionVariables.svServers, "Servers");
                m_sessionVarMap.Add(SessionVariables.svSvcStatus, "ServiceStatus");
		}
		
		public MMPage()
		{
			//Control default page size.
			if (m_pageSize == 0)
			{
				m_pageSize = (Int16) System.Convert.ToInt16(ConfigurationSettings.AppSettings.Get("pageSize"));
			}
		}

		/// <summary>
		/// For a header such as "en-GB,en;q=0.8", only "en-GB" is used and quality values are
		/// ignored. An unknown culture name throws; it is traced and the thread culture stays
		/// unchanged.
		/// </summary>
		public static void SetCulture(HttpRequest request)
		{
			const string acceptLanguage = "accept-language";
			string language = request.Headers[acceptLanguage];
			if (language != null && language.Length > 0)
			{
				try
				{
					String[] firstLanguages = language.Split(',');
					String firstLanguage = firstLanguages[0].Split(';')[0];
					String culture = firstLanguage.Trim();
					System.Threading.Thread.CurrentThread.CurrentCulture =  new System.Globalization.CultureInfo(culture);
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("Failed to set culture based on {0}: {1}.\nException was:\n{2}", acceptLanguage, language, ex.ToString()));
				}
			}
		}

		override protected void OnInit(EventArgs e)
		{
			// The order matters. The configuration check may transfer away first, and the session
			// check may redirect to login. The culture is set last, so only requests that stay on
			// this page change it.
			base.OnInit(e);
			ConfirmSiteConfigured(Server);
			m_authMode = Convert.ToInt16(ConfigurationSettings.AppSettings.Get("authMode"));
 			// An authMode of 1 means Windows authentication, under which CheckSession does not
 			// check session validity.
 			m_windowsAuth = (m_authMode == 1);		// Windoze?
			m_LogoutJSFunc = m_windowsAuth? "LogoutNTLM()": "LogoutForms()";
			CheckSession();
			SetCulture(Request);
		}

		/// <summary>
		/// A missing "isConfigured", or a value of 0, sends the request to NotConfigured.aspx.
		/// Server.Transfer ends the request with a ThreadAbortException, which the runtime
		/// re-raises after the catch block, so the transfer still takes effect. A non-numeric value
		/// is swallowed by the catch, and the page continues.
		/// </summary>
		public static void ConfirmSiteConfigured(HttpServerUtility server)
		{
			try
			{
				int cfg = 0;
				NameValueCollection appSettings = ConfigurationSettings.AppSettings;
				string cfgInfo = appSettings.Get("isConfigured");
				if (cfgInfo != null)
				{
					cfg = (Int16) System.Convert.ToInt16(cfgInfo);
				}
				if (cfg == 0)
				{
					server.Transfer("NotConfigured.aspx");
				}
			}
			catch (Exception)
			{
				// ignore for testing
			}	
		}

		// check the session state to make sure we are logged-in
		protected void CheckSession()
		{
			MMWebConsoleSession session = new MMWebConsoleSession(Session);

			if (!m_windowsAuth && !session.Valid)
			{
				// redirect to login page
				SendToLogin();
			}
		}

		public static void SendToLogin(HttpResponse response)
		{
			// Passing true ends the response, so no code after a call to SendToLogin runs for this
			// request.
			response.Redirect("Login.aspx", true);
		}

		protected void SendToLogin()
		{
			SendToLogin(Response);
		}

		private void LoadConsoleRights()
		{
			if (!m_consoleRightsLoaded)
			{
				MMConsoleFolder folder = new MMConsoleFolder(Session);
				m_consoleRights = folder.CheckAccess();
			}
		}

		/// <summary>
        /// Check to see if the user has rights to perform a specific
        /// action. 
        /// </summary> 
        /// <param name="rights">AccessRight</param> 
        /// <returns>True if current user has the rights to perform specified
        /// action, else false.</returns>		
		protected bool AccessCheck(MMSecurityRights rights)
		{
			LoadConsoleRights();
			// Every requested bit must be held. For example, asking for two flags when the user
			// holds only one returns false. Asking for no bits returns true.
			return ( (rights & m_consoleRights) == rights ); 
		}

		/// <summary>
        /// Check to see if the user has Folder rights to perform a specific
        /// action. 
        /// </summary> 
        /// <param name="folderId">Folder to check for rights</param>
        /// <param name="rights">AccessRights</param>
        /// <returns>True if current user has the rights to perform specified
        /// action, else false.</returns>		
		protected bool AccessCheck(int folderId, FolderRights rights)
		{
			// A missing folder map redirects to login. An id that is not in the map returns false.
			Hashtable folders = (Hashtable) GetFromSession(SessionVariables.svFolders);
			
			if( folders.ContainsKey(folderId) )
			{
				MailFolder folder = (MailFolder) folders[folderId];
				return AccessCheck(folder, rights);
			}

			return false; 
		}
		
		protected bool AccessCheck(MailFolder folder, FolderRights rights)
		{
			// This uses the same rule as the console check: all requested bits must be set in the
			// folder's rights.
			return ( (folder.Rights & (int)rights) == (int)rights);
		}
		
		/// <summary>
		/// Check to see if a folder is the system recycle bin.  Rights to the
		/// recycle bin are handled very specially.  Regular users cannot do
		/// anything to the recycle bin except "undelete", which is equal to
		/// moving the mail out of the recycle bin.
		/// </summary>
		/// <param name="folderId"></param>
		/// <param name="isRecycleBin"></param>
		protected void CheckIfRecycleBin(int folderId, ref bool isRecycleBin)
		{
			// The flag is only ever set to true, never cleared, so callers must start it at false.
			// An unknown folder id leaves it unchanged.
			Hashtable folders = (Hashtable) GetFromSession(SessionVariables.svFolders);

			if( folders.ContainsKey(folderId) )
			{
				MailFolder folder = (MailFolder) folders[folderId];
				if(folder.FolderType == ((int)MMConsoleFolderType.ftTrash))
				{
					isRecycleBin = true;
				}
			}
		}

		protected ArrayList GetCurrentMailPage(ShowMailFrom getList, int currPage)
		{
			ArrayList mailPage = new ArrayList();

			// A source with no matching case returns a new empty list. A missing session list
			// redirects to login.
			switch (getList)
			{
				case ShowMailFrom.smfMails:
                    mailPage = (ArrayList)GetFromSession(SessionVariables.svMails);
					break;
				case ShowMailFrom.smfHistory:
                    mailPage = (ArrayList)GetFromSession(SessionVariables.svHistoryItems);
					break;
				case ShowMailFrom.smfFind:
                    mailPage = (ArrayList)GetFromSession(SessionVariables.svSearchItems);
					break;
			}

			return mailPage;
		}

		public void CreateMessageProps(
			string[] mailID,
			int currPage,
			ShowMailFrom getList,
			ref MessageProps[] processMsg, 
			ref bool pageEmpty)
		{
			CreateMessageProps(mailID, currPage, getList, ref processMsg, ref pageEmpty, false);
		}

        /// <summary>
        /// The mailID entries are positions in the cached page list, not mail ids. Mails with
        /// folder id 0, mails in a missing or deleted folder, and mails in a deleted state other
        /// than normal or trash are skipped. Trashed mails are skipped only when removeTrashedMails
        /// is set.
        /// </summary>
        public void CreateMessageProps(
            string[] mailID,
            int currPage,
            ShowMailFrom getList,
            ref MessageProps[] processMsg,
            ref bool pageEmpty,
            bool removeTrashedMails)
        {
            int numberOfMsgs = 0;
            int index = 0;
            int mailIdx = 0;
            numberOfMsgs = mailID.Length;

            ArrayList processList = new ArrayList();
            ArrayList mailPage = GetCurrentMailPage(getList, currPage);
            pageEmpty = false;

            // go back and get folder ids by block 
            // pass back messageprops object
            MMConsoleFolder fldr = new MMConsoleFolder(Session);
            for (index = 0; index < numberOfMsgs; index++)
            {
                // reading in from the UI stays as the long part of the string for simplicity
                mailIdx = Convert.ToInt32(mailID[index].ToString());

                // use the hidden variable to retrieve from the session
                Message m = (Message)mailPage[mailIdx];

                if (m.FolderId == 0) //can't process (empty mailid passed in from UI)
                {
                    continue;
                }

                //add only if folder is active
                MailFolder folder = fldr.GetFolder(m.FolderId);
                if (folder == null || folder.IsDeleted)
                {
                    continue;
                }

                //check deleted status of msg, mails in the recycle bin are skipped on request
                if (m.Deleted == MessageDeletedValue.delTrash)
                {
                    if (removeTrashedMails)
                    {
                        continue;
                    }
                }
                else if (m.Deleted != MessageDeletedValue.delNormal)
                {
                    continue;
                }

                MessageProps mp = new MessageProps();
                mp.FolderID = m.FolderId;
                mp.Edition = m.Edition;
                mp.BlockNumber = m.BlockNumber;
                mp.ServerID = m.ServerId;
                mp.MessageName = m.MessageName;
                mp.TimeLogged = m.TimeLogged;

                processList.Add(mp);
            }

            //return MessageProps object to main
            processMsg = (MessageProps[])
                processList.ToArray
                (typeof(MessageProps));

            // This compares the number of submitted positions, not the number kept. Selecting all
            // 20 rows of a 20-row page sets pageEmpty even if some rows were skipped.
            if (numberOfMsgs == mailPage.Count) //batch empty, so reload
            {
                pageEmpty = true;
            }
        }

		/// <summary>
		/// A forward move is clamped to the last row of the page. A backward move is not clamped,
		/// so from index 0 the result is -1. setCurrPage is stored to the session unchanged.
		/// </summary>
		protected void AdjustPageAndMailIndex(bool moveNext, ShowMailFrom getList, ref int currMsgIdx, ref int setCurrPage)
		{
			int nextIdx = 0, maxCount = 0;
			int currPage =(int) GetFromSession(SessionVariables.svCurrentPage);
			bool morePages = (bool) GetFromSession(SessionVariables.svMorePages);
			//adjust current message index by moving forward/back one
			nextIdx = moveNext? currMsgIdx + 1 : currMsgIdx - 1;	

			maxCount = moveNext? m_pageSize: -1;
			ArrayList mailPage = GetCurrentMailPage(getList, currPage);
			// A short last page caps the limit at its length. With a page size of 20 and 7 rows,
			// moving next from index 6 stays at 6.
			if (moveNext && mailPage.Count < maxCount)
			{
				maxCount = mailPage.Count;
			}

			if (moveNext)
			{
				if (nextIdx+1 > maxCount)
				{
					currMsgIdx = maxCount - 1;
				}
				else
				{
					currMsgIdx = nextIdx;
				}
			}
			else
			{
				currMsgIdx = nextIdx;
			}

			// This stores the caller's page, not the page read from the session above.
			AddToSession(SessionVariables.svCurrentPage, setCurrPage);			
		}

		public void AdjustPageIndex(
			bool currPageEmpty,
			bool morePages,
			ref int setCurrPage)
		{
			// This steps back one page when the current page was emptied and no later pages exist;
			// page 1 never goes lower. For example, emptying page 3 of 3 gives page 2.
			if (currPageEmpty && !morePages && setCurrPage!=1)
			{
				setCurrPage = setCurrPage - 1;
			}

		}

		/// <summary>
		/// Set the Name of the class from the 'Classification' property.
		/// Name is an actual human readable name defined by the user, while
		/// Classification is just a unique ID.
		/// Operates on the local data object 'Mails'
		/// Remove this if we don't want to have display another column of 
		/// classfication names.
		/// </summary>
		protected void SetClassificationNames(ArrayList mails)
		{
			// The Message objects are changed in place. Mails whose classification is not in the
			// map keep their existing ClassificationName.
			Hashtable classifications = (Hashtable)GetFromSession(SessionVariables.svClassifications);
			int index, count;

			count = mails.Count;
			for(index=0; index<count; index++)
			{
				if(classifications.ContainsKey(((Message) mails[index]).Classification))
				{
					MMClassification classification = (MMClassification)
						classifications[((Message) mails[index]).Classification];

					((Message) mails[index]).ClassificationName = classification.Name;
				}
			}			
		}



		/// <summary>
		/// Set the Name of the current folder from the FolderId param.
		///	</summary>
		protected void AddFolderData(ArrayList mails)
		{
			int count = mails.Count;
			int index = 0;
			Hashtable folders = (Hashtable) GetFromSession(SessionVariables.svFolders);

			if(folders.Count > 0) 
			{
				for(index = 0; index < count; index++) 
				{
					// Every non-zero FolderId must be present in the folder map, because the cast
					// result is dereferenced directly.
					if(((Message) mails[index]).FolderId != 0) // don't look up non-existent folder
						((Message) mails[index]).FolderName = ((MailFolder) folders[((Message) mails[index]).FolderId]).FolderName;
				}
			}				
		}

		protected void AddToSession(SessionVariables varId, object var)
		{
			if(m_sessionVarMap.ContainsKey(varId))
			{
				this.Session[(String)m_sessionVarMap[varId]] = var;
			}
			else
			{
				throw new Exception("Please add session variable to map");
			}
		}

        /// <summary>
        /// Retrieves the requested variable from the session.  If the variable is not
		/// found then the user is sent back to the login page.
        /// </summary>
        /// <param name="varId">The id of the session variables being looked up.  svFolders etc.</param>
		protected object GetFromSession(SessionVariables varId)
		{
			return GetFromSession(varId, true);
		}

		protected object GetFromSession(SessionVariables varId, bool abortIfNotPresent)
		{
			return GetFromSession(Session, Response, varId, abortIfNotPresent);
		}

		/// <summary>
		/// This is static so that pages not derived from MMPage, such as Error, can read the
		/// session. With abortIfNotPresent set, a missing value redirects to login and ends the
		/// request. Without it, null is returned.
		/// </summary>
		public static object GetFromSession(HttpSessionState session, HttpResponse response, SessionVariables varId, bool abortIfNotPresent)
		{
			if(m_sessionVarMap.ContainsKey(varId))
			{
				object variable = session[(String)m_sessionVarMap[varId]];

				if (abortIfNotPresent && variable == null)
				{
					SendToLogin(response);
				}
				return variable;
			}
			else
			{
				throw new ApplicationException("Please add session variable to map");
			}
		}

		
		/// <summary>
		/// Return the name of folder/day folder depending on parameters.  This will
		/// be used by mails.aspx for the display of the "Current Folder" text.
		/// </summary>
		/// <param name="folderId">the id of the current folder</param>
		/// <param name="dayFolderId">the id of the current day folder (optional)</param>
		protected string GetCurrentFolderName(int folderId, string dayFolderId)
		{
			string folderName = "";
			string dayFolderName = "";
			string currFolderName = "";
			Hashtable folders = (Hashtable) GetFromSession(SessionVariables.svFolders);

			// An unknown folder id throws. An empty dayFolderId means no day folder, while a null
			// one throws at the Length check.
			if(!folders.ContainsKey(folderId))
			{
				throw new Exception("Could not get folder information");
			}

			folderName = ((MailFolder) folders[folderId]).FolderName;

			// textual description is hardcoded to day.
			if(dayFolderId.Length > 0)
			{
				Hashtable dayFolders = (Hashtable) GetFromSession(SessionVariables.svDayFolders);

				if(!dayFolders.ContainsKey(dayFolderId))
				{
					throw new Exception("Could not get day folder information");
				}
				MailDayFolder dayFolder = (MailDayFolder) dayFolders[dayFolderId];
				// The long date follows the current thread culture, which SetCulture may have
				// changed from the request header.
				dayFolderName = dayFolder.StartTime.ToLongDateString();
				currFolderName = folderName + ": Messages for " + dayFolderName;
			}
			else
			{
				currFolderName = folderName;
			}

			return currFolderName;
		}

		/// <summary>
		/// The expected format is "folderId;dayIndex". For example, "12;3" gives the fourth day
		/// folder of folder 12. A wrong part count, a non-numeric or overflowing part, an unknown
		/// folder or an index out of range returns null.
		/// </summary>
		protected MailDayFolder GetDayFolder(string dayFolderId)
		{
			string[] parts = dayFolderId.Split(';');
			if (parts.Length != 2)
				return null; 
			
			string strFolderID = parts[0], strDayID = parts[1];
			int idFolder = 0, idDay = 0;

			try
			{
				idFolder = Int32.Parse(strFolderID);
				idDay = Int32.Parse(strDayID);
			}
			catch (FormatException)
			{
				return null;
			}
			catch (OverflowException)
			{
				return null;
			}
			
			// The dayID is the zero-based index into the array of day folders for the given folder. So we can now
			// obtain a reference to the day folder we want:

			MMConsoleFolder console = new MMConsoleFolder(Session);
			MailFolder parentFolder = console.GetFolder(idFolder);
			if (parentFolder == null)
				return null;
			// The day folders are built from the parent folder's retention days, so the index is
			// only meaningful against that same setting.
			MailDayFolder[] dayFolders = console.GetDayFolders(idFolder, parentFolder.FolderRetentionDays);
			
			if (idDay >= 0 && idDay < dayFolders.Length)
				return dayFolders[idDay];
			else
				return null;
		}

		// Note: since mailList isn't modified, it could just be passed by value - but we've always passed it as a reference
		// parameter, so let's not break anything by changing it. 
		protected void GetFirstAndLastMessage(ref MessageKey firstMsg, ref MessageKey lastMsg, ArrayList mailList)
		{
			ArrayList mails;

			// A null list falls back to the session mail list, which redirects to login when it is
			// missing. An empty list leaves both keys unchanged.
			if (mailList != null)
				// They specified a certain list of messages to look at
				mails = mailList;
			else
				// No list specified - we'll look in the session to see if there's a list of messages there which we can
				// process
				mails = (ArrayList) GetFromSession(SessionVariables.svMails);
			
			// Find the first, and last, messages in the list:
			
			for (int i = 0; i < mails.Count; ++i)
			{
				Message msg = (Message) mails[i];
				MessageKey key = new MessageKey(msg.TimeLogged, msg.BlockNumber);
				
				// The first message seeds both bounds. Later keys, ordered by TimeLogged and then
				// BlockNumber, only widen them.
				if (i == 0)
					firstMsg = lastMsg = key;
				else
				{
					if (key < firstMsg)
						firstMsg = key;
					if (key > lastMsg)
						lastMsg = key;
				}
			}
		}

		protected void RefreshData(ShowMailFrom showFrom, ref int currPage)
		{
			// A source with no matching case refreshes nothing and leaves currPage unchanged.
			switch (showFrom)
			{
				case ShowMailFrom.smfMails:
					RefreshSessionMailList(ref currPage);
					break;
				case ShowMailFrom.smfHistory:
					RefreshSessionHistoryList();
					break;
				case ShowMailFrom.smfFind:
					RefreshFindMailList(ref currPage);
					break;
			}
		}

		protected void RefreshSessionMailList(ref int currPage)
		{
			MMConsoleMails mails = new MMConsoleMails(Session);
			ArrayList mailPage = new ArrayList();
			bool morePages = false;

			int currFolderId = Convert.ToInt32(GetFromSession(SessionVariables.svCurrentFolder).ToString());
			string currDayFolderId = (string) GetFromSession(SessionVariables.svCurrentDayFolder);
			//Dowhile Mantis #0001351
			for(int page = currPage; page > 0; page--)
			{
				//unlike Message Log  page iterator increments rather than decrements
				//we need to start at the front of the message list and work our way up

				mailPage = mails.GetMails(PageNav.pnSame, currDayFolderId, 
					currFolderId, currPage, m_pageSize, ref morePages);
				if(mailPage.Count > 0 ){break;}
                currPage = currPage - 1;
           }
	
			// The results are stored before any redirect, so the next page sees the empty list and
			// the updated page flag.
			AddToSession(SessionVariables.svMails, mailPage);
			AddToSession(SessionVariables.svMorePages, morePages);

			// redirect back to top if no mails
			if (mailPage.Count == 0)
			{
				Response.Redirect("mails.aspx");
			}
		}

		private void RefreshSessionHistoryList()
		{
			MMConsoleMails mails = new MMConsoleMails(Session);
			MessageSearchParams searchParams = (MessageSearchParams) GetFromSession(SessionVariables.svHistoryParams);
			bool morePages = false;
			// History is re-fetched for the stored page only, without stepping back to earlier
			// pages.
			int currPage = (int) GetFromSession(SessionVariables.svCurrentPage);

			ArrayList historyItems = mails.FindMails(PageNav.pnSame, ShowMailFrom.smfHistory, ref searchParams, currPage, m_pageSize, ref morePages);

			// searchParams is passed by ref to FindMails and stored back, so any changes made by
			// the call persist.
			AddToSession(SessionVariables.svHistoryParams, searchParams);
			AddToSession(SessionVariables.svHistoryItems, historyItems);
			AddToSession(SessionVariables.svMorePages, morePages);

			// redirect back to top if no mails
			if (historyItems.Count == 0)
			{
				Response.Redirect("history.aspx");
			}
		}
		
		private void RefreshFindMailList(ref int currPage)
		{
			//Dowhile Mantis #0001351
			MMConsoleMails mails = new MMConsoleMails(Session);
			bool morePages = false;
			// The direct unbox requires a boxed int in the session; any other type throws
			// InvalidCastException.
			int currFolderId = (int) GetFromSession(SessionVariables.svCurrentFolder);
			ConsoleSearchParams searchPanel = (ConsoleSearchParams) GetFromSession(SessionVariables.svSearchParams);
			MessageSearchParams searchParams = searchPanel.SearchParams;
			// The search is restricted to the current folder before every fetch.
			searchParams.m_folderId = currFolderId;
			ArrayList searchItems = new ArrayList();
			
            for(int page = currPage; page > 0; page--)
			{
				//unlike Message Log  page iterator increments rather than decrements
				//we need to start at the front of the message list and work our way up

				searchItems = mails.FindMails(PageNav.pnSame, ShowMailFrom.smfFind, ref searchParams, currPage, m_pageSize, ref morePages);
				if(searchItems.Count > 0 ){break;}
				currPage = currPage - 1;
			}

			// save updated search params on session
			searchPanel.SearchParams = searchParams;
			AddToSession(SessionVariables.svSearchItems, searchItems);
			AddToSession(SessionVariables.svSearchParams, searchPanel);			
			AddToSession(SessionVariables.svMorePages, morePages);

			// redirect back to top if no mails
			if (searchItems.Count == 0)
			{
				Response.Redirect("FindMailResults.aspx");
			}
		}

		protected bool IsContainer(MMConsoleFolderType folderType)
		{
			return folderType == MMConsoleFolderType.ftContainer;
		} 

		/// <summary>
		/// A button id such as "5,abc" yields "5", and empty ids are dropped. The result feeds
		/// CreateMessageProps.
		/// </summary>
		public static string[] MakeMailIDArray(string[] btnIDs)
		{
			ArrayList outIDs = new ArrayList();

			foreach (string id in btnIDs)
			{
				if (id.Length > 0)
				{
					outIDs.Add(id.Split(',')[0]);  //Assumes no , before .
				}
			}
			return (string[]) outIDs.ToArray(typeof(string));
		}

		protected string GetRecycleBinName()
		{
			// The recycle bin is looked up under the fixed folder id 2. The Hashtable indexer
			// returns null for a missing key, which gives the fallback name.
			const int recycleBinFolderId = 2;
			Hashtable folders = (Hashtable) GetFromSession(SessionVariables.svFolders);
			MailFolder folder = (MailFolder)folders[recycleBinFolderId];
			if(folder != null)
			{
				return folder.FolderName;
			}
			return "Mail Recycle Bin";
		}
	}
}
