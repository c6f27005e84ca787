using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for ReleaseOptions.
	/// </summary>
	public class ReleaseOptions : MMPage
	{
		protected bool m_noDelete;
		protected bool m_mustDelete;
		protected bool m_noPassThrough;
		protected bool m_mustDeleteParked;
        protected string m_title;

		private void Page_Load(object sender, System.EventArgs e)
		{
            // Both values must already be in session; unboxing a missing entry throws here.
            m_currPage = (int)GetFromSession(SessionVariables.svCurrentPage);
            m_morePages = (bool)GetFromSession(SessionVariables.svMorePages);

			string[] MsgID;
			char[] msgDelimiter = new char[]{';'};

			// A missing or empty "from" converts to 0. A value that matches no case leaves
			// m_showFrom at smfMails.
			m_From = Convert.ToInt16(Request.QueryString["from"]);
			switch (m_From)
			{
			case (int)MMAction.actMail:
				m_showFrom = ShowMailFrom.smfMails;
				break;
			case (int)MMAction.actShowMail:
				m_showFrom = (ShowMailFrom)(Convert.ToInt16(Request.QueryString["ShowFrom"].ToString()));
				break;
			case (int)MMAction.actHistory:
				m_showFrom = ShowMailFrom.smfHistory;
				break;
			case (int)MMAction.actFindMail:
				m_showFrom = ShowMailFrom.smfFind;
				break;
			}

            // Loaded on every request because GetRecipients indexes this page by m_MsgIdx.
            m_currMails = GetCurrentMailPage(m_showFrom, m_currPage);

			if (Page.IsPostBack == false)
			{
				//Set up the page for display. Get the MsgID value (or as many as may be there)
				//from the querystring and get the recipients for the message(s).
				if ( Request.QueryString["MsgID"] == null)
				{
					return;
				}

				m_MsgList = Request.QueryString["MsgID"].ToString();
                // The list is semicolon-separated, so "3;7;9" selects three messages.
                MsgID = m_MsgList.Split(msgDelimiter);

				//if MsgID.length = 1 then we are releasing a single message.
				//We need to display the recipients if there are more than one 
				//recipients
				if (MsgID.Length == 1)
				{
					if (m_showFrom == ShowMailFrom.smfHistory || m_showFrom == ShowMailFrom.smfFind)
					{
						// In History and Find each entry has comma-separated parts and only the
						// first is the index, so "4,..." gives 4.
						String[] myID = MsgID[0].Split(new Char[]{','});
						m_MsgIdx = Convert.ToInt16(myID[0]);
					}
					else
					{
						m_MsgIdx = Convert.ToInt16(MsgID[0]);
					}
					GetRecipients();
				}

                // Example: 5 selected, of which the client reports 3 releasable, gives "Release 3
                // of 5 Selected Messages".
                int nTotal = MsgID.Length;
                int nReleasable = nTotal; // nReleasable is the number of message that can be released

                // The Javascript will pass the number of Releaseable messages the user selected.
                // This is necessary if the user selects both releaseable and non-releasable messages.
                if (Request.QueryString["releasable"] != null)
                {
                    nReleasable = Int32.Parse(Request.QueryString["releasable"]);
                }

                if (nTotal == nReleasable)
                {
                    if (nReleasable == 1)
                    {
                        m_title = "Release Message";
                    }
                    else
                    {
                        m_title = String.Format("Release {0} Messages", nReleasable);
                    }
                }
                else
                {
                    m_title = String.Format("Release {0} of {1} Selected Messages", nReleasable, nTotal);
                }
				

                // Access flags are computed only on first display. On postback only the
                // parked-delete setting comes back, through hidDelMsg in ReleaseMails.
                DoAccessChecks();
			}
			else
			{
                //In this case display the option selected by the user for Releasing the Message(s)

				m_MsgList = Request.Form["hidMsgId"].ToString();
                if (m_showFrom == ShowMailFrom.smfHistory || m_showFrom == ShowMailFrom.smfFind)
                {
                    // History and Find entries go through MMPage.MakeMailIDArray instead of being
                    // used as split.
                    string[] temp_MsgID = Request.Form["hidMsgId"].ToString().Split(msgDelimiter);
                    MsgID = MMPage.MakeMailIDArray(temp_MsgID);
                }
                else
                {
                    MsgID = m_MsgList.Split(msgDelimiter);
                }
			
				//if MsgID.length = 1 then we are releasing a single message.
				//We need to display the recipients if there are more than one 
				//recipients
				if (MsgID.Length == 1)
				{
					if (m_showFrom == ShowMailFrom.smfHistory || m_showFrom == ShowMailFrom.smfFind)
					{
						String[] myID = MsgID[0].Split(new Char[]{','});
						m_MsgIdx = Convert.ToInt16(myID[0]);
					}
					else
					{
						m_MsgIdx = Convert.ToInt16(MsgID[0]);
					}
					// Must run before ReleaseMails, which narrows m_Recipients and m_noRecipients
					// to the checked boxes.
					GetRecipients();
				}

				ReleaseMails(MsgID);

				switch (m_From)
				{
				case (int)MMAction.actMail:
					Response.Redirect("Mails.aspx");
					break;
				case (int)MMAction.actShowMail:
					RefreshData(m_showFrom, ref m_currPage);
					// Steps back one message after the release so ShowMail opens a neighbour.
					// Index 3 becomes 2, and index 0 stays 0.
					m_MsgIdx = (m_MsgIdx == 0) ? m_MsgIdx : --m_MsgIdx;
					AdjustPageAndMailIndex(true, m_showFrom, ref m_MsgIdx, ref m_currPage);
					// Response.Redirect ends the request, so nothing after the switch runs.
					Response.Redirect("ShowMail.aspx?MsgID=" + m_MsgIdx.ToString() + "&ShowFrom=" + (int)m_showFrom);
					break;
				case (int)MMAction.actHistory:
					Response.Redirect("History.aspx");
					break;
				case (int)MMAction.actFindMail:
					Response.Redirect("FindMailResults.aspx?mode=1");
					break;
				}
			}
		}

        /// <summary>
        /// If any one folder lacks a right, the matching flag is set for the whole selection. This
        /// method only sets flags to true and does not clear them.
        /// </summary>
        private void DoAccessChecks()
        {
            // Check the rights on all folders involved (implicitly, folder(s) on which the
            // message(s) resides).

            // The folder id is required - it will always be there unless an internal
            // error is occurring.
            string folderID = Request.QueryString["FolderID"];
            // Without FolderID all restriction flags keep their current values.
            if(folderID == null || folderID.Length == 0)
            {
                return;
            }

            string[] folderIdStrArray = folderID.Split(new char[]{';'});
            int nVals;
            int[] folderIds;

            nVals = folderIdStrArray.Length;
            folderIds = new int[nVals];

            for(int i = 0; i < nVals; i++)
            {
                // int.Parse throws on an empty or non-numeric entry, so "1;;2" fails.
                folderIds[i] = int.Parse(folderIdStrArray[i]);
            }

            MMConsoleFolder folderFactory = new MMConsoleFolder(Session);

            // Note we can have multiple Folder Ids so check the rights on all these folders.
            foreach(int id in folderIds)
            {
                MMWebInterface.MailFolder fold = folderFactory.GetFolder(id);

                // A folder the factory cannot find imposes no restriction.
                if(fold == null)
                    continue;

                if(AccessCheck(fold, MMWebInterface.FolderRights.frPassThrough) == false)
                {
                    m_noPassThrough = true;
                }

                if(AccessCheck(fold, MMWebInterface.FolderRights.frDelete) == false || fold.IsReadOnly == true)
                {
                    m_noDelete = true;
                }

                if(fold.FolderType == (int)MMWebInterface.MMFolderType.IQUEUE_PARKED)
                {
                    // A parked folder forces deletion for the whole selection.
                    m_mustDeleteParked = true;
                    m_mustDelete = true; // msg may be in queued folder, must be deleted.
                }
            }
        }

		/// <summary>
		/// m_MsgIdx must be a valid index into m_currMails. Recipients are semicolon-separated, so
		/// "a;b" gives two.
		/// </summary>
		private void GetRecipients()
		{
			//Get the Recipeints for the Message
			m_RecipientList = ((Message)m_currMails[m_MsgIdx]).Recipient;
			m_Recipients = m_RecipientList.Split(new Char[]{';'});
			m_noRecipients = m_Recipients.Length;
		}


		
		private void BuildFlags(ref int releaseFlags)
		{
			string ctlName;

            // Client still works on QUEUE_DELETE, QUEUE_RELEASE, QUEUE_PASSTHROUGH
            int releaseType = Convert.ToInt16(Request.Form["processAction"]);

			switch(releaseType)
			{
			case 0: //QUEUE_RELEASE
				releaseFlags = (int)MMWebInterface.MMReleaseFlags.iqmRelease;
				break;
			case 1: //QUEUE_DELETE
				// Delete sets no action bits. The iqmDelete bit is added below, only from
				// chkDelete or m_mustDeleteParked.
				releaseFlags = (int)MMWebInterface.MMReleaseFlags.iqmNone;
                break;
			case 2: //QUEUE_PASSTHROUGH
				releaseFlags = (int)MMWebInterface.MMReleaseFlags.iqmPassThrough;
				break;
			default:
                throw new Exception("Invalid selection. Please select an appropriate Processing Action");
			}


			if(Request.Form["chkDelete"] != null)
				releaseFlags = releaseFlags | (int)MMWebInterface.MMReleaseFlags.iqmDelete;

			if(m_mustDeleteParked)
				releaseFlags |= (int)MMWebInterface.MMReleaseFlags.iqmDelete;

			// Fingerprinting is skipped for pass-through. Image-only applies only together with a
			// fingerprint.
			if(Request.Form["chkAddFingerprint"] != null && releaseType != (int)MMWebInterface.MMActionBehaviors.QUEUE_PASSTHROUGH)
			{
				releaseFlags = releaseFlags | (int)MMWebInterface.MMReleaseFlags.iqmAddFingerprint;
				if(Request.Form["chkAddImageOnly"] != null)
					releaseFlags = releaseFlags | (int)MMWebInterface.MMReleaseFlags.iqmImageOnly;
			}
		
			if(Request.Form["chkRecipients"] != null)
			{
                // Checked recipients are packed to the front. With three recipients and boxes 0
                // and 2 checked, the array is [r0, r2, null] and m_noRecipients becomes 2, so only
                // the first count entries are meaningful.
                string[] chkRecips = new string[m_noRecipients];

                int count = 0;

				for(int i = 0; i < m_noRecipients; i++)
				{
                    ctlName = "chkRecipients" + i.ToString();

					if(Request.Form[ctlName] != null)
					{
						chkRecips[count]	= m_Recipients[i];
						count				= count + 1;
					}
				}

                m_noRecipients  = count;
                m_Recipients    = chkRecips;
			}
		}

		private void ReleaseMails(string[] mailID)
		{
			int releaseFlags = 0;
            MessageProps[] msgProps = new MessageProps[0];
            
            MMConsoleMails mail = new MMConsoleMails(Session);
		
			bool removeCurPage = false;

			// Get delete-if-parked setting
			string sDelIfParked = Request.Form["hidDelMsg"].ToString();
			// Replaces the value from the access checks. This must come before BuildFlags, which
			// ORs in iqmDelete from it.
			m_mustDeleteParked = (sDelIfParked == "True");

			BuildFlags(ref releaseFlags);

			// Also sets removeCurPage, which AdjustPageIndex uses after the release.
			CreateMessageProps(mailID, m_currPage, m_showFrom, ref msgProps, ref removeCurPage, true);

            // If the form checkbox was checked, process one message for each recipient.
			if(Request.Form["chkRecipients"] != null)
			{
				// One copy of msgProps[0] per checked recipient. With no recipient checked, the
				// array is empty.
				MessageProps[] msgRecipProps = new MessageProps[m_noRecipients];

				for(int i = 0; i < m_noRecipients; i++)
				{
					msgRecipProps[i] = new MessageProps(msgProps[0]);
					msgRecipProps[i].Recipient = m_Recipients[i];
				}

				msgProps = msgRecipProps;
			}

			mail.ReleaseMessages(msgProps, releaseFlags);
			AdjustPageIndex(removeCurPage, m_morePages, ref m_currPage);
		}


        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// The initialization of this Web form. Required by design support.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion

	
		// Fields
		protected int m_MsgIdx = 0;
		protected int m_currPage = 0;
		protected int m_From = 0;
		protected string[] m_Recipients = new string[0];
		private string m_RecipientList = "";
		protected int m_count = 0;
		protected int m_noRecipients = 0;
		protected string m_MsgList = "";
		
		protected ShowMailFrom m_showFrom = ShowMailFrom.smfMails;
        private bool m_morePages = false;
        private ArrayList m_currMails = new ArrayList();
	}
}
