/*
 * Displays one message from the current mail list page and lets the user act on it. Page_Load
 * reads the message index, action mode and list source from the request, and the folder, page
 * number and more-pages flag from the session. It then runs any delete, restore or move action,
 * loads the message details, builds one preview tab per message component plus the message log,
 * and sets the navigation and button flags the page markup reads. The detail context opened in
 * GetMailDetails must stay open while components and the log are read, and is closed in a finally
 * block.
 */
using System;
using System.Collections;
using MMWebInterface;
using System.Web.UI.WebControls;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for ShowMail.
	/// </summary>
	public class ShowMail : MMWebConsole.MMPage
	{
		protected int m_folderID = 0;
		/// <summary>
		/// Zero-based position of the message within the current mail page list, checked against
		/// that list's count in GetMailDetails.
		/// </summary>
		protected int m_MsgIdx;
		protected int m_count = 0;
		protected int m_noComponents = 0;
		protected int m_nestCount = 0;
		protected int m_selectedComponent = 0;
		protected string m_From;
		protected string m_To;
		protected string m_Subject;
		protected string m_Date;
		protected string m_FolderName;
		protected string m_Msg = "";
		protected string m_MsgLog = "";
		protected string m_MsgName = "";
		protected string m_Size;
        protected string m_Path;
        protected ShowMailFrom m_showFrom;
        protected int m_CurrPage = 0;
        private bool m_morePages = false;
        /// <summary>
        /// Holds a MailProcessAction value posted in hidShowMailMode; 0 means display only, with no
        /// action.
        /// </summary>
        private int m_Mode = 0;
        protected bool m_msgIsInTrash = false;
        protected bool m_isRecycleBin = false;
        protected bool m_folderIsReadOnly = false;

        protected bool m_isTop = false;
        protected bool m_isBottom = false;
        protected bool m_showDelete = false;
        protected bool m_showRestore = false;
        protected bool m_showForward = false;
        protected bool m_showRelease = false;
        protected string m_msgTextStatus;

        protected MessageDetails m_details = new MessageDetails();
        /// <summary>
        /// Filled by OpenMailDetail and then passed to every GetMessageComponent call and to
        /// CloseMailDetail, so it is only usable between those calls.
        /// </summary>
        private MessageDetailsContext m_context = new MessageDetailsContext();

        MMConsoleMails m_mails = null;
       
        protected Microsoft.Web.UI.WebControls.TabStrip myTab;
        protected Microsoft.Web.UI.WebControls.MultiPage Components;

		private void Page_Load(object sender, System.EventArgs e)
		{
			m_mails = new MMConsoleMails(Session);

			// A missing field gives mode 0; a non-numeric value makes Convert.ToInt16 throw.
			m_Mode = (Request.Params["hidShowMailMode"] != null)?Convert.ToInt16(Request.Params["hidShowMailMode"]):0;
			// Only the first, non-postback display with no action takes the index from the query
			// string; postbacks and action requests use the hidden hidMsgID field, where a missing
			// value converts to 0.
			if (m_Mode == 0 && Request.QueryString["MsgID"] != null && !Page.IsPostBack)
			{
				m_MsgIdx = Convert.ToInt16(Request.QueryString["MsgID"]);
			}
			else
			{
				m_MsgIdx = Convert.ToInt16(Request.Form["hidMsgID"]);
			}
			
			if (Request.Params["ShowFrom"] != null)
			{
				m_showFrom = (ShowMailFrom)Convert.ToInt16(Request.Params["ShowFrom"].ToString());
			}
			else
			{
				m_showFrom = ShowMailFrom.smfMails;
			}

			m_folderID = Convert.ToInt32(GetFromSession(SessionVariables.svCurrentFolder));
	
			Hashtable folders = (Hashtable)GetFromSession(SessionVariables.svFolders);
			// When the current folder is not in the session table, the name and read-only flag
			// keep their defaults until GetMailDetails sets them from the message.
			if (folders.ContainsKey(m_folderID))
			{
				MailFolder folder = (MailFolder)folders[m_folderID];
				m_FolderName = folder.FolderName;
				m_folderIsReadOnly = folder.IsReadOnly;
			}
			
			m_CurrPage = (int)GetFromSession(SessionVariables.svCurrentPage);
			// A stored page number of 0 is treated as page 1.
			m_CurrPage = (m_CurrPage == 0) ? 1 : m_CurrPage;
			m_morePages = (bool)GetFromSession(SessionVariables.svMorePages);

			CheckIfRecycleBin(m_folderID, ref m_isRecycleBin);

			if (m_Mode != 0)
			{
				switch ((MailProcessAction)m_Mode)
				{
					case MailProcessAction.paDelete:
						DeleteMail();
						RefreshData(m_showFrom, ref m_CurrPage);
						// After the list is refreshed the index is stepped back by one (3 becomes
						// 2, 0 stays 0), then passed to AdjustPageAndMailIndex with the same true
						// flag that paMoveNext uses.
						m_MsgIdx = (m_MsgIdx != 0)? m_MsgIdx = m_MsgIdx - 1 : m_MsgIdx;
						AdjustPageAndMailIndex(true, m_showFrom, ref m_MsgIdx, ref m_CurrPage);
						break;
					case MailProcessAction.paRestore:
						// Restore is only acted on inside the recycle bin; elsewhere Page_Load
						// returns here, so no details are loaded and all button flags keep their
						// false defaults.
						if (!m_isRecycleBin)return;
						RestoreMail();
						RefreshData(m_showFrom, ref m_CurrPage);
						m_MsgIdx = (m_MsgIdx != 0)? m_MsgIdx = m_MsgIdx - 1 : m_MsgIdx;
						AdjustPageAndMailIndex(true, m_showFrom, ref m_MsgIdx, ref m_CurrPage);
						break;
					case MailProcessAction.paMovePrev:
						AdjustPageAndMailIndex(false, m_showFrom, ref m_MsgIdx, ref m_CurrPage);
						break;
					case MailProcessAction.paMoveNext:
						AdjustPageAndMailIndex(true, m_showFrom, ref m_MsgIdx, ref m_CurrPage);
						break;
				}
			}
			
			GetMailDetails();

			ArrayList currentPage = GetCurrentMailPage(m_showFrom, m_CurrPage);

			// These flags are worked out from the page as reloaded after any action, and both are
			// set when the page holds a single message.
			if (m_MsgIdx == 0) m_isTop = true;
			if (m_MsgIdx == currentPage.Count - 1) m_isBottom = true;
		}

        private void GetMailDetails()
        {
            ArrayList currentMailPage = GetCurrentMailPage(m_showFrom, m_CurrPage);

            // An index outside the page list stores an error text in the session and transfers to
            // the error page instead of reading the list.
            if (m_MsgIdx < 0 || m_MsgIdx >= currentMailPage.Count)
            {
                AddToSession(SessionVariables.svCurrentError, "Message index out of range.\n");
                Server.Transfer("Error.aspx");
                return;
            }
            Message currMsg = (Message)currentMailPage[m_MsgIdx];

            m_mails.OpenMailDetail(currMsg, ref m_details, ref m_context);

            // Sender, recipient and subject are HTML-encoded because they are written into the
            // page; the body and path are not.
            m_From = Server.HtmlEncode(currMsg.Sender);
            m_To = Server.HtmlEncode(currMsg.Recipient);
            m_Subject = Server.HtmlEncode(currMsg.Subject);
            m_Date = currMsg.TimeArrived.ToShortDateString();
            m_Path = m_details.Path;
            if (currMsg.FolderName != null && currMsg.FolderName.Length > 0)
            {
                m_FolderName = currMsg.FolderName;
            }
            m_folderID = currMsg.FolderId;
            m_Size = currMsg.DisplaySize;

            MMConsoleFolder consoleFolder = new MMConsoleFolder(Session);
            MailFolder currFolder = consoleFolder.GetFolder(m_folderID);

            // A folder that cannot be found is treated as read-only, which hides the delete button
            // in InitButtons.
            m_folderIsReadOnly = ((currFolder != null) ? currFolder.IsReadOnly : true);

            // History messages take their body from the list entry rather than the opened detail.
            if (!m_details.IsHistory)
            {
                m_Msg = m_details.Body;
            }
            else
            {
                m_Msg = currMsg.MessageBody;
            }

            // The partial-text notice is chosen whenever the body has text or the message belongs
            // to a non-zero folder.
            if (m_Msg.Length > 0 || m_folderID != 0)
            {
                m_msgTextStatus = "Only partial message text is available.";
            }
            else
            {
                m_msgTextStatus = "Message text is not available.";
            }

            m_MsgName = currMsg.MessageName;

            // The finally block closes the detail context even if reading components or the log
            // throws; for history messages it is not closed.
            try
            {
                DisplayComponents();
                DisplayLog();
            }
            finally
            {
                if ( ! m_details.IsHistory)
                {
                    m_mails.CloseMailDetail(m_context);
                }
            }

            // Messages in the trash show the recycle bin name in place of their folder name.
            m_msgIsInTrash = (currMsg.Deleted == MessageDeletedValue.delTrash);
            if (m_msgIsInTrash)
            {
                m_FolderName = GetRecycleBinName();
            }

            InitButtons(currMsg);
        }

		private void InitButtons(Message currMsg)
		{
		    // For folder 0, and for any deleted value other than delNormal or delTrash, every
		    // button flag stays false.
		    if (currMsg.FolderId != 0)
		    {
		        switch ((int)currMsg.Deleted)
		        {
		            case (int)MessageDeletedValue.delNormal:
                        m_showDelete = AccessCheck(currMsg.FolderId, FolderRights.frDelete) && !m_folderIsReadOnly;
		                m_showForward = AccessCheck(currMsg.FolderId, FolderRights.frForwardMsg);
		                m_showRelease = AccessCheck(currMsg.FolderId, FolderRights.frRelease);
		                break;
		            case (int)MessageDeletedValue.delTrash:
                        // In the trash, restore is always offered, delete still needs the delete
                        // right and a writable folder, and forward and release are hidden.
                        m_showDelete = AccessCheck(currMsg.FolderId, FolderRights.frDelete) && !m_folderIsReadOnly;
		                m_showRestore = true;
                        m_showForward = m_showRelease = false;
		                break;
		        }
		    }
		}

        private void DisplayComponents()
		{
			string link = "";
			string urlLink = "";
			// Text components are fetched in chunks of at most this many bytes per call.
			uint dataSize = 16384;
			int itemLength = 0;	
			string disp = "";

			if (!m_details.IsHistory)
			{
				m_noComponents = (int)m_details.NumComponents;
				if (Request.Form["lstComponents"] != null)
				{
					// Clamps the posted tab index into range: with 3 components, 7 becomes 2 and
					// -1 becomes 0.
					m_selectedComponent = Math.Min(m_noComponents - 1, Math.Max(0, Convert.ToInt32(Request.Form["lstComponents"])));
				}

				for (m_count = 0; m_count < m_noComponents; m_count++)
				{
					disp = "";
					urlLink = "";
					itemLength = 0;
					MessageComponent comp = (MessageComponent)m_details[(uint)m_count];

					// Images
					if (comp.Type == "JPG" || comp.Type == "BMP" || comp.Type == "GIF" || comp.Type == "PNG")
					{
						// The image tab loads the picture through GetAttachment.aspx using the
						// same message and component indexes; adding download=1 gives the download
						// link.
						link = "GetAttachment.aspx?MsgIdx=" + m_MsgIdx + "&CompIdx=" + m_count + "&ShowFrom=" + (int)m_showFrom;
						urlLink = link + "&download=1";
						disp = "<img border=0 src='" + link + "' >";

						Microsoft.Web.UI.WebControls.PageView pv = new Microsoft.Web.UI.WebControls.PageView();
						pv.Controls.Add(CreatePageViewTable(disp, urlLink));
						Components.Controls.Add(pv);
					}
						// Documents
					else
					{
						MessageComponentData compobj = new MessageComponentData(dataSize);

						if (comp.Type == "MHDR" || comp.Type == "MBODY" || comp.Type == "TEXT" ||
							comp.Type == "RTF" || comp.Type == "HTML" || comp.Type == "RTFBODY" )
						{
							// Each call fills compobj from offset start, and the offset advances
							// by the bytes it reports used until it reaches the component size.
							for (uint start = 0; start < comp.Size; start += compobj.SizeUsed)
							{
								m_mails.GetMessageComponent(ref m_context, comp.Path, start, dataSize, ref compobj);
								disp += compobj.Data;
							}
                          
							disp = disp.Trim();
							itemLength = disp.Length;
							if (itemLength > 0)
							{
								if (comp.Type == "RTFBODY" || comp.Type == "RTF")
								{
									disp = m_mails.TranslateMailData(MailDataType.mdtRTF, disp);
								}
								else if (comp.Type == "HTML" || (comp.Type == "MBODY" && disp[0] == '<' && disp[itemLength - 1] == '>'))
								{
									disp = m_mails.TranslateMailData(MailDataType.mdtHTML, disp);
								}
								else
								{
									disp = m_mails.TranslateMailData(MailDataType.mdtText, disp);
								}
							}

							urlLink = "GetAttachment.aspx?MsgIdx=" + m_MsgIdx + 
								"&CompIdx=" + m_count + 
								"&ShowFrom=" + (int)m_showFrom + 
								"&download=1";
						}
						else
						{
							// Components of other types get placeholder text but still keep a
							// download link.
							disp = "Preview not available";
							// allow download anyway
							urlLink = "GetAttachment.aspx?MsgIdx=" + m_MsgIdx + 
								"&CompIdx=" + m_count + 
								"&ShowFrom=" + (int)m_showFrom + 
								"&download=1";
						}

						Microsoft.Web.UI.WebControls.PageView pv = new Microsoft.Web.UI.WebControls.PageView();
						pv.Controls.Add(CreatePageViewTable(disp, urlLink));
						Components.Controls.Add(pv);

					}
				}
				// The tab is selected only after all page views exist, so the clamped index refers
				// to a real view.
				Components.SelectedIndex = m_selectedComponent;
			}
			else
			{
				Microsoft.Web.UI.WebControls.PageView pv = new Microsoft.Web.UI.WebControls.PageView();
				pv.Controls.Add(CreatePageViewTable("No preview available", ""));
				Components.Controls.Add(pv);
			}
		}

		private void DisplayLog()
		{
			if (!m_details.IsHistory)
			{
                // The log is requested in one read of up to 4,000,000 bytes; because the step
                // equals the limit, the loop body runs once.
                uint logSize = 4000 * 1000;  
				MessageComponentData compobj = 
					new MessageComponentData(logSize); 
				for (uint start = 0; start < logSize; start += logSize)
				{
					try
					{
						m_mails.GetMessageComponent(ref m_context, "LOG", start,logSize, ref compobj);
					}
					catch (Exception)
					{
						// A failed read replaces the log text with a notice and stops reading.
						m_MsgLog= "Log not available";
						break;
					}
					m_MsgLog+= compobj.Data;
				}

				// The whole log is HTML-encoded after it is assembled.
				m_MsgLog = Server.HtmlEncode(m_MsgLog);
			}
			else
			{
				// For history messages the stored reason is shown with an HTML line break and is
				// not encoded.
				m_MsgLog = m_details.WhyHistory + "<br>Message Log is not available";
			}
		}

		private void DeleteMail()
		{
			bool tmpMoreMsgs = false;

			MessageProps[] selMessages = new MessageProps[0];
			DelMessageFlag deleteOption = DelMessageFlag.dmfDelete;

			string [] msgIDs = {m_MsgIdx.ToString()};
			// The page index is passed as a one-item string array, with the current page and list
			// source, to build the properties of the message to delete.
			CreateMessageProps(msgIDs, m_CurrPage, m_showFrom, ref selMessages, ref tmpMoreMsgs);

			// Inside the recycle bin the message is deleted outright; in any other folder it is
			// moved to the trash.
			if (m_isRecycleBin)
			{
				deleteOption = DelMessageFlag.dmfDelete;
			}
			else
			{
				deleteOption = DelMessageFlag.dmfTrash;
			}

			m_mails.DeleteMessages(selMessages, deleteOption);
			selMessages = null;
		}

		private void RestoreMail()
		{
			bool tmpMoreMsgs = false;

			MessageProps[] selMessages = new MessageProps[0];
			DelMessageFlag deleteOption;

			string [] msgIDs = {m_MsgIdx.ToString()};
			CreateMessageProps(msgIDs, m_CurrPage, m_showFrom,ref selMessages, ref tmpMoreMsgs);

			// Restoring goes through DeleteMessages with the restore flag.
			deleteOption = DelMessageFlag.dmfRestore;
           
			m_mails.DeleteMessages(selMessages, deleteOption);
			selMessages = null;
		}
	
		private System.Web.UI.WebControls.Table CreatePageViewTable(string componentData, string downloadURL)
		{
			System.Web.UI.WebControls.Table pageViewTable = new System.Web.UI.WebControls.Table();
			System.Web.UI.WebControls.TableRow pageViewRow = new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell pageViewCell = new System.Web.UI.WebControls.TableCell();

			pageViewTable.Width = new Unit("100%");
			pageViewTable.CellPadding = 0;
			pageViewTable.CellSpacing = 0;
			pageViewTable.BorderWidth = new Unit(1);
			pageViewTable.CssClass = "MailRow";

			// The download button and a blank spacer row are added only when there is a URL and
			// the user has the save-to-disk right on m_folderID, which GetMailDetails set to the
			// message's folder; the history tab passes an empty URL, so it never gets a button.
			if (downloadURL.Length > 0 && AccessCheck(m_folderID, FolderRights.frSaveToDisk))
			{
                AddDownloadButton(pageViewTable, downloadURL);
                AddBlankRow(pageViewTable);
			}

			pageViewTable.Rows.Add(pageViewRow);
			pageViewRow.Cells.Add(pageViewCell);
			pageViewCell.Text = componentData;

			return pageViewTable;
		}

        private void AddBlankRow(System.Web.UI.WebControls.Table tbl)
        {
            System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
            TableCell cell = new TableCell();
            cell.Text = "&nbsp;";
			cell.Width = new Unit("100%");
		    row.Cells.Add(cell);

		    tbl.Rows.Add(row);
        }

		private void AddDownloadButton(System.Web.UI.WebControls.Table tbl, string downloadURL)
		{
			System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
			TableCell cell = new TableCell();
	
			tbl.Rows.Add(row);
			row.Cells.Add(cell);
			cell.Width = new Unit("100%");
			// HasVirus is lowercased to "true" or "false" so it reaches the client OnDownload
			// function as a JavaScript boolean, together with the download URL.
			cell.Text = string.Format("<input type=button id=btnDownload class=ActionBtn onclick=\"OnDownload({0},'{1}')\" value=Download>", m_details.HasVirus.ToString().ToLower(), downloadURL);
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent attaches Page_Load before base.OnInit runs.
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
	}
}
