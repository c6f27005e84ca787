using System;
using System.Collections;
using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MMConsoleMails.
	/// </summary>
	public class MMConsoleMails : MMConsoleArrayMgr	
	{
		MMWebConsoleSession m_sessObj = null;

		public MMConsoleMails(System.Web.SessionState.HttpSessionState session) : base(session)
		{
			m_sessObj = new MMWebConsoleSession(session);
			
		}


		/// <summary>
		/// This method is specifically to retrieve the first and last messages so that
		/// the paging can be carried out.  This means that a match of messages (see
		/// other GetMailDataPage signature) will not be carried out.
		/// 
		/// Neither does the method do message authentication.
		/// </summary>
		/// <param name="folderID">The folder to retrieve the messages from</param>
		/// <param name="startTime">The earliest mail to return.</param>
		/// <param name="endTime">If fwd = true, items retrieved with be earlier than endTime</param>
		/// <param name="blockNo">The blocmk number to start retrieving from.</param>
		/// <param name="pageSize">How many messages to retrieve maximum</param>
		/// <param name="fwd">Whether to retrieve going forward (ie. earliest to latest) or backwards (ie. latest to earliest)</param>
		/// <param name="moveTo">Direction of page navigation</param>
		/// <param name="morePages">An output from the method, whether there is more pages available</param>
		/// <returns>A list of messages, starting from beginning in array order.</returns>
		public ArrayList GetMailDataPage(int folderID, DateTime startTime, DateTime endTime, long blockNo, int pageSize, bool fwd, PageNav moveTo, ref bool morePages)
		{
			string authInfo = "";
			IntPtr hasMoreMails = new IntPtr(0);

			ConnectQuarantineManager();

			Message[] l_mails = m_quarantineManager.GetFiles(folderID, authInfo, startTime, endTime, pageSize, blockNo, fwd, ref hasMoreMails);

			ArrayList mailList = new ArrayList();
			mailList.AddRange(l_mails);

			// When more mail exists the service returns one extra item, pageSize + 1 in all, as a
			// look-ahead. On a backward move the extra sits at the start and is removed from
			// there, otherwise from the end. With page size 20 the extra is index 0 or index 20.
			if(hasMoreMails.ToInt32() == 1)
			{
				if(moveTo == PageNav.pnPrev)
				{
					mailList.RemoveAt(0);
				}
				else
				{
					mailList.RemoveAt(pageSize);
				}

				morePages = true;
			}
			else
			{
				morePages = false;
			}

			return mailList;
		}


		/// <summary>
		/// Open a mail for detail viewing.
		/// </summary>
		/// <param name="msg">The message to open</param>
		/// <param name="retDetails">The returned details</param>
		/// <param name="context">The security check to get further components</param>
		public void OpenMailDetail(Message msg, ref MessageDetails retDetails, ref MessageDetailsContext context)
		{
			ConnectQuarantineManager();

			MessageDetails l_details = new MessageDetails();

			MessageProps l_msgProps = new MessageProps();

			l_msgProps.MessageName = msg.MessageName;				
			l_msgProps.Edition = msg.Edition;
			l_msgProps.BlockNumber = msg.BlockNumber;
			l_msgProps.ServerID = msg.ServerId;
			l_msgProps.FolderID = msg.FolderId;
			l_msgProps.TimeLogged = msg.TimeLogged;

			if (!m_quarantineManager.OpenMessageDetail(l_msgProps, l_details, context))
			{
				throw new Exception("Unable to retrieve message details - " + m_quarantineManager.ErrorMsg);				
			}

			retDetails = l_details;
		}

		/// <summary>
		/// Get the details of a mail
		/// </summary>
		/// <param name="msg">The object that items can be copied from</param>
		/// <param name="retDetails">The object that items are copied to</param>
		public string GetMailDetails(Message msg, ref MessageDetails retDetails)
		{
			ConnectQuarantineManager();

			MessageDetails l_details = new MessageDetails();

			MessageProps l_msgProps = new MessageProps();
			l_msgProps.MessageName = msg.MessageName;				
			l_msgProps.Edition = msg.Edition;
			l_msgProps.BlockNumber = msg.BlockNumber;
			l_msgProps.ServerID = msg.ServerId;
			l_msgProps.FolderID = msg.FolderId;
			l_msgProps.TimeLogged = msg.TimeLogged;

			if(!m_quarantineManager.GetMessageDetail(l_msgProps, l_details))
			{
				throw new Exception("Unable to retrieve message - " + m_quarantineManager.ErrorMsg);								
			}

			retDetails = l_details;
			return l_details.Body;
		}

		/// <summary>
		/// Get a mail's component
		/// </summary>
		/// <param name="context">The context of the message details, used to retrieve components</param>
		/// <param name="componentPath">The component to retrieve</param>
		/// <param name="offset">The offset to start retrieving from</param>
		/// <param name="requestedBytes">The amount of bytes to retrieve</param>
		/// <param name="data">The returned data</param>
		public void GetMessageComponent(ref MessageDetailsContext context, string componentPath, uint offset, uint requestedBytes, ref MessageComponentData data)
		{
			ConnectQuarantineManager();

			if(!m_quarantineManager.GetMessageComponent(context, componentPath, offset, requestedBytes, data))
			{
				throw new Exception("Unable to retrieve message component - " + m_quarantineManager.ErrorMsg);
			}
		}

		/// <summary>
		/// Close a current mail for detail viewing
		/// </summary>
		/// <param name="context">The message details context, used to close the message</param>
		public void CloseMailDetail(MessageDetailsContext context)
		{
			ConnectQuarantineManager();
			m_quarantineManager.CloseMessageDetail(context);
		}

		
		/// <summary>
		/// Translates (escapes)text into HTML, or text
		/// </summary>
		/// <param name="sourceType">The type of the source</param>
		/// <param name="source">The text to translate</param>
		/// <returns>The safehtml version</returns>
		public string TranslateMailData(MailDataType sourceType, string source)
		{
			ConnectQuarantineManager();
			return m_quarantineManager.MakeSafeHTML(sourceType, source);
		}


		/// <summary>
		/// Find mail(s) in folders.
		/// </summary>
		/// <param name="spParams">Parameters to use to specify the search.</param>
		/// <param name="pageSize">Page unit size</param>
		/// <param name="moveTo">Moving from already viewed pages forwards or backwards</param>
		/// <param name="morePages">Is there any more pages to display?</param>
		public ArrayList FindItems(MessageSearchParams spParams, int pageSize, PageNav moveTo, ref bool morePages)
		{
			ConnectQuarantineManager();
			IntPtr hasMorePages = new IntPtr(0);
			Message[] l_msg = m_quarantineManager.FindMessage(spParams, pageSize, ref hasMorePages);
			ArrayList arrList = new ArrayList();
			arrList.AddRange(l_msg);

			// Same look-ahead rule as GetMailDataPage: trim the extra item at the end it was
			// fetched from.
			if(hasMorePages.ToInt32() == 1)
			{
				if(moveTo == PageNav.pnPrev)
				{
					arrList.RemoveAt(0);
				}
				else
				{
					arrList.RemoveAt(pageSize);
				}

				morePages = true;
			}
			else
			{
				morePages = false;
			}

			return arrList;
		}

		/// <summary>
		/// Fill the classification table using ArrayManager.GetClassifications
		/// </summary>
		/// <returns>Hashtable of all classification objects</returns>
		public Hashtable GetClassifications()
		{
			ConnectQuarantineManager();
			Hashtable classifHashTable = new Hashtable();

			MMClassification[] classifications = m_quarantineManager.GetClassifications();
			
			int i = 0;
			int len = classifications.Length;
			for(i = 0; i < len; i++) 
			{
				// Duplicate classification ids keep their first entry, which avoids the exception
				// Hashtable.Add throws on a repeated key.
				if (!classifHashTable.ContainsKey(classifications[i].ID)) 
				{
					classifHashTable.Add(classifications[i].ID, classifications[i]);
				}
			}

			return classifHashTable;
		}

		/// <summary>
		/// Deletes the selected messages
		/// </summary>
		/// <param name="messages">Messages to be deleted</param>
		/// <param name="flag">Mode to perform the delete action</param>
		public void DeleteMessages(MessageProps[] messages, DelMessageFlag flag)
		{
			ConnectQuarantineManager();
			if(!m_quarantineManager.DeleteMessage(null, messages, flag, MessageDeletedValue.delConsole))
			{
				throw new Exception("Could not delete message(s): " + m_quarantineManager.ErrorMsg);
			}
		}

		/// <summary>
		/// Releases the selected message(s)
		/// </summary>
		/// <param name="messages">Messages to be released</param>
		/// <param name="flags">Specifies how messages are to be processed</param>
		public void ReleaseMessages(MessageProps[] messages, int flags)
		{
			ConnectQuarantineManager();
			if (!m_quarantineManager.PassThroughMessage((string)null, messages, flags))
			{
				throw new Exception("Could not release message(s): " + m_quarantineManager.ErrorMsg);
			}
		}

        /// <summary>
        /// Forwards the selected message(s)
        /// </summary>
        /// <param name="messages">Messages to be forwarded</param>
        /// <param name="deleteMsg">Specifies whether should the messages be deleted from database after forwarding</param>
        /// <param name="recipients">Semi comma separated list of recipients</param>
		public void ForwardMessage(MessageProps[] messages, bool deleteMsg, string recipients)
		{
			ConnectQuarantineManager();
			if(!m_quarantineManager.ForwardMessage(messages, deleteMsg, recipients))
			{
				throw new Exception("Could not forward message(s): " + m_quarantineManager.ErrorMsg);
			}
		}

		/// <summary>
		/// Get the mails to be displayed.
		/// </summary>
		/// <param name="moveTo">Moving from already viewed pages forwards or backwards etc.</param>
		/// <param name="dayFolderId">Name of dayFolder</param>
		/// <param name="folderId">Id of folder</param>
		/// <param name="currPage">Current page index</param>
		/// <param name="pageSize">Page unit size</param>
		/// <param name="morePages">Whether there are more pages?</param>
		/// <returns></returns>
		public ArrayList GetMails(PageNav moveTo, string dayFolderId, 
				                  int folderId, int currPage, 
								  int pageSize, ref bool morePages)
		{
			TimeSpan dur365		= new TimeSpan(365, 0, 0, 0, 0);
			// Without a day folder the window is the last 365 days in UTC.
			DateTime endTime	= DateTime.UtcNow;
			DateTime startTime	= endTime - dur365;
			bool forceFwd		= false;
			MessageKey firstKey	= new MessageKey();
			MessageKey lastKey	= new MessageKey();
			ArrayList mailData	= new ArrayList();
			ArrayList mailList	= new ArrayList();
			long blockNo		= 0;
			int i				= 0;

			if(dayFolderId.Length != 0)
			{
				Hashtable dayFolderHtb = (Hashtable)m_sessObj.GetFromSession(SessionVariables.svDayFolders);
			
				if(dayFolderHtb.ContainsKey(dayFolderId))
				{
					MailDayFolder dayFolder = (MailDayFolder)dayFolderHtb[dayFolderId];

					// Time is local but we want messages before the folder end time, so we need to convert it back
					startTime = dayFolder.StartTime.ToUniversalTime();
					endTime = dayFolder.EndTime.ToUniversalTime();
				}
				else
				{
					throw new Exception("Day Folder does not exist in session");
				}
			}
			else
			{
				Hashtable folders = (Hashtable)m_sessObj.GetFromSession(SessionVariables.svFolders);

				if(folders.ContainsKey(folderId))
				{
					MailFolder folder = (MailFolder)folders[folderId];

					// A non-container folder other than id 2 shows no mail here and returns an
					// empty list.
					if(!IsContainer((MMConsoleFolderType)folder.FolderType) && folder.FolderID != 2) 
					{
						return mailList;
					}
				}
				else
				{
					throw new Exception("Folder does not exist in session");
				}
			}

			
			switch(moveTo)
			{
				case PageNav.pnFirst:
					blockNo = 0;
					forceFwd = true;
					break;
				case PageNav.pnNext:
					// Next page continues backwards in time from the earliest key of the page
					// cached in the session.
					GetFirstAndLastMessage(ref firstKey, ref lastKey, null, ShowMailFrom.smfMails);
					endTime = firstKey.m_timeLogged.ToUniversalTime();
					blockNo = firstKey.m_blockNumber;
					forceFwd = false;
					break;
				case PageNav.pnPrev:
					// Previous page moves forwards from the latest key of the cached page.
					GetFirstAndLastMessage(ref firstKey, ref lastKey, null, ShowMailFrom.smfMails);
					blockNo = lastKey.m_blockNumber;
					startTime = lastKey.m_timeLogged.ToUniversalTime();
					forceFwd = true;
					break;
				case PageNav.pnSame:
					blockNo = 0;
					forceFwd = true;

					// Re-reading one page means walking from the start one page at a time, so cost
					// grows with the page number. Page 4 takes three extra fetches before the
					// final one.
					for(i = 0; i < (currPage -1); i++)
					{
						mailData = GetMailDataPage(folderId, startTime, endTime, blockNo, pageSize, forceFwd, moveTo, ref morePages);

						GetFirstAndLastMessage(ref firstKey, ref lastKey, mailData, ShowMailFrom.smfMails);
						endTime = firstKey.m_timeLogged.ToUniversalTime();
						blockNo = firstKey.m_blockNumber;
						forceFwd = false;
					}
					break;
			}

			mailList = GetMailDataPage(folderId, startTime, endTime, blockNo, pageSize, forceFwd, moveTo, ref morePages);

			return mailList;
		}


		/// <summary>
		/// Find mails in folder
		/// </summary>.
		/// <param name="moveTo">Moving from already viewed pages forwards or backwards etc.</param>
		/// <param name="showFrom">Come from Find, History or Mails</param>
		/// <param name="searchParams">Search parameter</param>
		/// <param name="currPage">Current page index</param>
		/// <param name="pageSize">Page unit size</param>
		/// <param name="morePages">Whether there are more pages?</param>
		/// <returns></returns>
		public ArrayList FindMails(PageNav moveTo, ShowMailFrom showFrom, ref MessageSearchParams searchParams, 
		                           int currPage, int pageSize, ref bool morePages)
		{
			ArrayList mailList = new ArrayList();
			ArrayList findItems = new ArrayList();
			int	i = 0;
			
			MessageKey firstKey = new MessageKey();
			MessageKey lastKey = new MessageKey();

			DateTime	futureEnd;
			TimeSpan	dur365 = new TimeSpan(365, 0, 0, 0, 0);
			DateTime	start;
			DateTime	end;

			MessageSearchParams searchParams1;

			//initialize from previous params
			searchParams1 = new MessageSearchParams(searchParams);
			
			switch(moveTo)
			{
				case PageNav.pnFirst:
					searchParams1.m_blockNumber = 0;
					searchParams1.m_forwards = false;
					break;
				case PageNav.pnNext:
					GetFirstAndLastMessage(ref firstKey, ref lastKey, null, showFrom);
					searchParams1.EndTime = firstKey.m_timeLogged;
					searchParams1.m_forwards = false;
					searchParams1.m_blockNumber = firstKey.m_blockNumber;
					break;
				case PageNav.pnPrev:
					GetFirstAndLastMessage(ref firstKey, ref lastKey, null, showFrom);
					searchParams1.StartTime = lastKey.m_timeLogged;
					searchParams1.m_forwards = true;
					searchParams1.m_blockNumber = lastKey.m_blockNumber;
					break;
				case PageNav.pnSame:

					// History listings get a fresh 365-day local window, also written back to the
					// caller's params so later paging uses the same range.
					if (showFrom == ShowMailFrom.smfHistory)
					{
						futureEnd = DateTime.Now;
						start = futureEnd - dur365;
						end = futureEnd;
						searchParams1.StartTime = start;
						searchParams1.EndTime = end;

						searchParams.StartTime = searchParams1.StartTime;
						searchParams.EndTime = searchParams1.EndTime;
					}

					searchParams1.m_blockNumber = 0;
					searchParams1.m_forwards = false;

					for(i = 0; i < (currPage - 1); i++)
					{
						findItems = FindItems(searchParams1, pageSize, moveTo, ref morePages);

						GetFirstAndLastMessage(ref firstKey, ref lastKey, findItems, showFrom);
						searchParams1.EndTime = firstKey.m_timeLogged;
						searchParams1.m_blockNumber = firstKey.m_blockNumber;
						searchParams1.m_forwards = false;
					}

					break;
			}

			mailList = FindItems(searchParams1, pageSize, moveTo, ref morePages);

			return mailList;
		}

		/// <summary>
		/// This function checks whether to show contents of only selected folder 
		/// or selected folder & its immediate subfolders.
		/// In short. allows the user to make decision(based on display option) whether
		/// to show just the parent folder or other folders lying under parent folder.
		/// </summary>
		/// <param name="folderType">Folder type of selected folder,10=Inserted,8=Day folder,4=Container,3=Header</param>
		/// <returns>True if container, or False</returns>
		private bool IsContainer(MMConsoleFolderType folderType)
		{
			if(folderType == MMConsoleFolderType.ftContainer)
                return true;

			return false;
		}

		/// <summary>
		/// This method retrieves the first and last keys for the mails (rather than
		/// messages) described in the argument list.
		/// </summary>
		/// <param name="firstMsg">Receives the key of the earliest mail</param>
		/// <param name="lastMsg">Receives the key of the latest mail</param>
		/// <param name="mailList">A list of Message objects can be input, in which the method will search
		/// for the first and last keys</param>
		/// <param name="showFrom">Which list to retrieve (from cache) the first and last objects from</param>
		private void GetFirstAndLastMessage(ref MessageKey firstMsg, ref MessageKey lastMsg, ArrayList mailList, ShowMailFrom showFrom)
		{
			ArrayList arList = null;

			if(mailList != null)
			{
				arList = mailList;
			}
			else
			{
				switch(showFrom)
				{
					case ShowMailFrom.smfMails:
						arList = (ArrayList)m_sessObj.GetFromSession(SessionVariables.svMails);
						break;
					case ShowMailFrom.smfHistory:
						arList = (ArrayList)m_sessObj.GetFromSession(SessionVariables.svHistoryItems);
						break;

					case ShowMailFrom.smfFind:
						arList = (ArrayList)m_sessObj.GetFromSession(SessionVariables.svSearchItems);
						break;
				}
			}

			int i = 0;
			// Throws when neither a list nor a cached session list exists. With an empty list both
			// keys keep what the caller passed in.
			int len = arList.Count;
			MessageKey currKey;

			for(i = 0; i < len; i++)
			{
				Message item = (Message)arList[i];
				currKey = new MessageKey(item.TimeLogged, item.BlockNumber);

				if(i == 0)
				{
					firstMsg = lastMsg = currKey;
				}
				else
				{
					// Keys are compared by time logged and block number, so the first and last
					// keys bound the page whatever order it is in.
					if(currKey < firstMsg)
					{
						firstMsg = currKey;
					} 

					if(currKey > lastMsg)
					{
						lastMsg = currKey;
					}	
				}
			}    
		}
		/// <summary>
		/// This method calls EmptyRecycleBin on the Message Store
		/// </summary>
		public void EmptyRecycleBin()
		{
			ConnectQuarantineManager();
			m_quarantineManager.EmptyRecycleBin();
		}

	}
}
