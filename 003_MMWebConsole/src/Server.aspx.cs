/*
 * Shows either a server's service summary or the detail grid for one service (receiver threads,
 * sender threads or queued domains), chosen by the ServiceId query value. Before anything is
 * displayed, a posted hidMode value can run an action on the items checked in chkMail: process
 * domains now, kill messages, kill every message of selected domains, or dial now. Running the
 * actions first means the grids bound later in the same request show the state after the action.
 * All actions and the Populate methods go through the m_serverInfo instance created at the start
 * of Page_Load. They leave m_Rows, m_msg, m_serverPath and m_helpTopic set for the page markup to
 * read.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using MMWebInterface;
using Microsoft.Web.UI.WebControls; 


namespace MMWebConsole
{
	/// <summary>
	/// Summary description for Server.
	/// </summary>
	public class Server : MMPage
	{
		protected System.Web.UI.WebControls.DataGrid dgServerInfo;
		protected System.Web.UI.WebControls.DataGrid dgReceiver;
		protected System.Web.UI.WebControls.DataGrid dgSender;
		protected System.Web.UI.WebControls.DataGrid dgDomains;
		protected string m_helpTopic;
		protected int m_serverId = 0;
		/// <summary>
		/// Stays -2 when no ServiceId is in the query string; only the service branch of Page_Load
		/// overwrites it.
		/// </summary>
		protected int m_serviceId = -2;
		/// <summary>
		/// Row count for the markup: 3 for an active server's summary, 0 for an inactive one, or
		/// the thread or domain count of the chosen service.
		/// </summary>
		protected int m_Rows = 0;
		protected string m_nodeDescription = "";

		protected string m_pageDescription;

		/// <summary>
		/// Default empty-view text; the Populate methods replace it when a service is not running
		/// or its status cannot be read.
		/// </summary>
		protected string m_msg = "There are no items to show in this view.";
		protected int m_sync = 0;
		/// <summary>
		/// Stays 0 when no hidMode field was posted.
		/// </summary>
		private int m_mode = 0;

		/// <summary>
		/// Comma-separated trail, for example "Servers,Alpha" or "Servers,Alpha,Sender".
		/// </summary>
		protected string m_serverPath = "";


		protected MMReceiverDetails m_receiverDetails;
		protected MMSenderDetails m_senderDetails;
		protected MMConsoleServers m_serverInfo;

		private void Page_Load(object sender, System.EventArgs e)
		{

			// Created before the actions run because every action and every Populate method calls
			// through it.
			m_serverInfo = new MMConsoleServers(Session);
			dgServerInfo.AllowPaging = false;


			if(Request.QueryString["ServerId"] == null)
			{
				AddToSession(SessionVariables.svCurrentError, "Badly formed request to Server.aspx");
				// Server.Transfer ends this request, so the Convert below never runs without a
				// ServerId.
				Server.Transfer("Error.aspx");
			}

			m_serverId = Convert.ToInt32(Request.QueryString["ServerId"].ToString());
            
			if(Request.Form["hidMode"] != null)
			{
				m_mode = Convert.ToInt16 (Request.Form["hidMode"].ToString());
			}

			if(m_mode != (int)MMPage.MMAction.actNone)
			{
				int notify = 0;

				// Checkboxes sharing the name chkMail post their checked values joined by commas.
				// A missing field becomes an empty string, so the split yields no entries and each
				// action loops zero times.
				string selectedList = Request.Form["chkMail"];
				if(selectedList == null)
					selectedList = string.Empty;

				string[] selected = selectedList.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);


				switch(m_mode)
				{
				case (int)MMPage.MMAction.actServerDomains:
					ProcessDomains(selected);
					break;
				case (int)MMPage.MMAction.actMail:
					// Only the value 1 asks for the sender to be notified; any other number kills
					// silently.
					notify = Convert.ToInt16 (Request.Form["hidNotify"].ToString());
					KillMessages(selected, (notify==1));
					break;
				case (int)MMPage.MMAction.actServerSendQueue:
					KillDomains(selected);
					break;
				case (int)MMPage.MMAction.actDialNow:
					DialNow();
					break;
				default:
					AddToSession(SessionVariables.svCurrentError, "Badly formed request to Server.aspx");
					Server.Transfer("Error.aspx");
					break;
				}
			}

			// Without a ServiceId the page shows the server overview, and the return skips the
			// service grids.
			if(Request.QueryString["ServiceId"] == null)
			{

				dgReceiver.Visible = false;
				dgSender.Visible = false;
				dgDomains.Visible = false;
				dgServerInfo.Visible = true;

				GetServerDetails();
				return;
			}
			else
			{
				m_serviceId = Convert.ToInt32(Request.QueryString["ServiceId"].ToString());

				// Only receiver, sender or none are accepted. mmsNone falls to the default case of
				// GetServiceDetails, which shows queued domains.
				if((m_serviceId != (int)MMWebInterface.MMServiceEnum.mmsReceiver) && (m_serviceId != (int)MMWebInterface.MMServiceEnum.mmsSender) && (m_serviceId != (int)MMWebInterface.MMServiceEnum.mmsNone))
				{
					AddToSession(SessionVariables.svCurrentError, "Badly formed request to Server.aspx");
					Server.Transfer("Error.aspx");
				}

				GetServiceDetails();
				dgServerInfo.Visible = false;
			}
		}

		/// <summary>
		/// Runs after Page_Load, which has already set the grid's DataSource in this request, so
		/// the rebind uses fresh data at the new page index.
		/// </summary>
		public void dgDomains_Page(Object sender, DataGridPageChangedEventArgs e) 
		{ 
			dgDomains.CurrentPageIndex = e.NewPageIndex; 
			dgDomains.DataBind(); 
		}

		/// <summary>
		/// Does nothing when the ServerId is not in the session's server list, leaving the grid
		/// unbound.
		/// </summary>
		private void GetServerDetails()
		{
			m_helpTopic = "Server";

			ArrayList svcDetails = new ArrayList();

			MMServerInfo si = GetServer();
			if (si != null)
			{
				// For nodes with no description and no location,
				// don't display "()".
				if(si.ServerDescription.Length == 0 && si.Location.Length == 0)
				{
					m_pageDescription = string.Empty;
				}
				else if(si.ServerDescription.Length == 0)
				{
					m_pageDescription = string.Format("Location: {0}",si.Location);
				}
				else if(si.Location.Length == 0)
				{
					m_pageDescription = si.ServerDescription;
				}
				else
				{
					m_pageDescription = string.Format("{0} (Location: {1})",si.ServerDescription,si.Location);
				}
				
				m_nodeDescription = si.ServerName;

				m_serverPath = "Servers" + "," + m_nodeDescription;

				if(si.Active == true)
				{
					Hashtable cached_serverSvcStatuses			= (Hashtable)GetFromSession(SessionVariables.svSvcStatus);
					// The session cache is keyed by the server id as a long. A boxed int key would
					// not match a boxed long in a Hashtable.
					ArrayList  cached_listofServerSvcStatuses	= (ArrayList)cached_serverSvcStatuses[(long)si.ServerId];

					svcDetails = cached_listofServerSvcStatuses;
					dgServerInfo.PageSize = 4;
					m_Rows = 3;
				}
				else
				{
					// An inactive server still gets one blank row so the grid renders.
					svcDetails.Add(new ServerDetails());
					m_Rows = 0;
				}

				dgServerInfo.DataSource = svcDetails;
				dgServerInfo.DataBind();
			}
		}

		/// <summary>
		/// Linear search of the session's server list; returns null when no entry has the requested
		/// ServerId.
		/// </summary>
		private MMServerInfo GetServer()
		{
			ArrayList alServers = (ArrayList)GetFromSession(SessionVariables.svServers);

			for(int i=0;i<alServers.Count;i++)
			{
				if(((MMServerInfo)alServers[i]).ServerId == m_serverId)
				{
					return (MMServerInfo)alServers[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Adds one "Sender" row with three outcomes. If the status is read and the service is
		/// running, the summary shows the thread count. If the status is read but the service is
		/// stopped, or the status cannot be read, m_msg gets the same text as the summary.
		/// SenderInfo is attached only when details were fetched and returnInfo is true.
		/// </summary>
		private void PopulateSenderDetails(ref ArrayList svcDetails, bool returnInfo)
		{
			m_helpTopic = "ServerSender";

			bool haveSvcStatus = false;
			ServerDetails svcInfo = new ServerDetails();
			svcInfo.Category = "Sender";

			if(m_serverInfo.GetServiceStatus(m_serverId, MMServiceEnum.mmsSender, ref haveSvcStatus) == true)
			{
				svcInfo.IsRunning = haveSvcStatus;

				if(haveSvcStatus == true)
				{
					// A fresh object is passed by ref for GetSenderDetails to fill.
					m_senderDetails = new MMSenderDetails();
					if(m_serverInfo.GetSenderDetails(m_serverId, ref m_senderDetails) == true)
					{
                        svcInfo.Summary = "Running. " + m_senderDetails.NumberOfThreads.ToString() + " thread(s) currently active";
						if(returnInfo == true)
							svcInfo.SenderInfo = m_senderDetails;
					}
					else
					{
                        svcInfo.Summary = "Could not get Sender information." + m_serverInfo.ErrorMsg;
					}
				}
				else
				{
                    m_msg = svcInfo.Summary = "Sender service is not running.";
				}
			}
			else
			{
				svcInfo.IsRunning = false;
                m_msg = svcInfo.Summary = "Could not get Sender service status. " + m_serverInfo.ErrorMsg;
			}

			svcDetails.Add(svcInfo);
		}

		/// <summary>
		/// Mirrors PopulateSenderDetails for the receiver service and attaches ReceiverInfo only on
		/// a successful fetch with returnInfo set.
		/// </summary>
		private void PopulateReceiverDetails(ref ArrayList svcDetails, bool returnInfo)
		{
			m_helpTopic = "ServerReceiver";

			bool haveSvcStatus = false;
			ServerDetails svcInfo = new ServerDetails();
			svcInfo.Category = "Receiver";

			if(m_serverInfo.GetServiceStatus(m_serverId, MMServiceEnum.mmsReceiver, ref haveSvcStatus) == true)
			{
				svcInfo.IsRunning = haveSvcStatus;

				if(haveSvcStatus == true)
				{
					if(m_serverInfo.GetReceiverDetails(m_serverId, ref m_receiverDetails) == true)
					{
                        svcInfo.Summary = "Running. " + m_receiverDetails.NumberOfThreads.ToString() + " thread(s) currently active";
						if(returnInfo == true)
							svcInfo.ReceiverInfo = m_receiverDetails;
					}
					else
					{
                        svcInfo.Summary = "Could not get Receiver information." + m_serverInfo.ErrorMsg;
					}
				}
				else
				{
                    m_msg = svcInfo.Summary = "Receiver service is not running.";
				}
			}
			else
			{
				svcInfo.IsRunning = false;
                m_msg = svcInfo.Summary = "Could not get Receiver service status. " + m_serverInfo.ErrorMsg;
			}

			svcDetails.Add(svcInfo);
		}

		/// <summary>
		/// Queued domains belong to the sender, so the sender's status decides whether the list is
		/// fetched.
		/// </summary>
		private void PopulateDomainDetails(ref ArrayList svcDetails, bool returnInfo)
		{
			m_helpTopic = "ServerDomains";


			bool haveSvcStatus = false;
			ServerDetails svcInfo = new ServerDetails();
			svcInfo.Category = "Domains";
			// Starts empty so DomainList.Count reads 0 whenever the list is not fetched.
			svcInfo.DomainList = new ArrayList();

			if(m_serverInfo.GetServiceStatus(m_serverId, MMServiceEnum.mmsSender, ref haveSvcStatus) == true)
			{
				svcInfo.IsRunning = haveSvcStatus;

				if(haveSvcStatus == true)
				{
					ArrayList domainList = m_serverInfo.GetSenderDomainList(m_serverId);

					// Success is judged by an empty ErrorMsg after the call rather than by a
					// return value.
					if(m_serverInfo.ErrorMsg.Length == 0)
					{
						svcInfo.Summary = domainList.Count.ToString() + " domain(s) awaiting delivery.";

						if(returnInfo == true)
							svcInfo.DomainList = domainList;
					}
					else
					{
                        svcInfo.Summary = "Unable to get queued domains." + m_serverInfo.ErrorMsg;
					}
				}
				else
				{
                    m_msg = svcInfo.Summary = "Sender service is not running.";
				}
			}
			else
			{
				svcInfo.IsRunning = false;
                m_msg = svcInfo.Summary = "Could not get Sender service status. " + m_serverInfo.ErrorMsg;
			}

			svcDetails.Add(svcInfo);

		}

		/// <summary>
		/// Each case populates a single ServerDetails, so index 0 is the only row read back. When
		/// the fetch failed, ReceiverInfo or SenderInfo is still the default object built by the
		/// ServerDetails constructor. In that case NumberOfThreads comes from that default object.
		/// </summary>
		private void GetServiceDetails()
		{
			ArrayList svcDetails = new ArrayList();

			MMServerInfo si = GetServer();
			if(si != null)
			{
				m_nodeDescription = si.ServerName;
			}
			

			switch((MMServiceEnum)m_serviceId)
			{
				case MMServiceEnum.mmsReceiver:
					PopulateReceiverDetails(ref svcDetails, true);

					// Display the Receiver Details

					dgReceiver.Visible = true;
					dgSender.Visible = false;
					dgDomains.Visible = false;

					m_Rows = ((ServerDetails)svcDetails[0]).ReceiverInfo.NumberOfThreads;
					
					m_serverPath = "Servers" + "," + m_nodeDescription + "," + "Receiver";
				
					// With no threads the grid gets one empty placeholder row and paging is turned
					// off.
					if(m_Rows > 0)
					{
						dgReceiver.DataSource = ((ServerDetails)svcDetails[0]).ReceiverInfo.ThreadDetails;
					}
					else
					{
						ArrayList temp = new ArrayList();
						temp.Add(new MMReceiverThreadDetails());

						dgReceiver.DataSource = temp;
						dgReceiver.AllowPaging = false;
					}

					dgReceiver.DataBind();
					break;

				case MMServiceEnum.mmsSender:
					PopulateSenderDetails(ref svcDetails, true);

					// Display the Sender Details

					dgReceiver.Visible = false;
					dgDomains.Visible = false;
					dgSender.Visible = true;

					m_Rows = ((ServerDetails)svcDetails[0]).SenderInfo.NumberOfThreads;

					m_serverPath = "Servers"  + "," + m_nodeDescription + "," + "Sender";
				
					if(m_Rows > 0)
					{
						dgSender.DataSource = ((ServerDetails)svcDetails[0]).SenderInfo.ThreadDetails;
					}
					else
					{
						dgSender.AllowPaging = false;
						ArrayList temp = new ArrayList();
						temp.Add(new MMSenderThreadDetails());

						dgSender.DataSource = temp;
					}

					dgSender.DataBind();
					break;

				default:
					PopulateDomainDetails(ref svcDetails, true);

					// Display the Domain Details

					dgReceiver.Visible = false;
					dgSender.Visible = false;
					dgDomains.Visible = true;

					m_Rows = ((ServerDetails)svcDetails[0]).DomainList.Count;

					m_serverPath = "Servers" + "," + m_nodeDescription + "," + "Domains";

					if(m_Rows > 0)
					{
						dgDomains.DataSource = ((ServerDetails)svcDetails[0]).DomainList;
					}
					else
					{
						ArrayList temp = new ArrayList();
						temp.Add(new MMDomainInfo());

						dgDomains.DataSource = temp;
						dgDomains.AllowPaging = false;
					}

					dgDomains.DataBind();
					break;
			}
		}


		/// <summary>
		/// Uses binary units, choosing the largest unit below the next threshold: 1023 gives "1023
		/// B", 1536 gives "1.5 KB" and 5242880 gives "5.0 MB". The GB threshold 1024*1024*1024
		/// still fits in an int.
		/// </summary>
		protected string ConvertBytesToString(long nBytes)
		{
			// Convert nBytes down to the appropriate string representation.
			if(nBytes < 1024)
			{
				return string.Format("{0} B", nBytes);
			}
			else if (nBytes < (1024 * 1024))
			{
				double nKB = (double)nBytes / 1024.0;
				return string.Format("{0:0.0} KB", nKB );
			}
			else if (nBytes < (1024 * 1024 * 1024))
			{
				double nMB = (double)nBytes / (1024d * 1024d);
				return string.Format("{0:0.0} MB", nMB);
			}
			else
			{
				double nGB = (double)nBytes / (1024d * 1024d * 1024d);
				return string.Format("{0:0.0} GB", nGB);
			}
		}


		/// <summary>
		/// Formats the TimeBehind property of IQEngine
		/// </summary>
		protected string FormatEngineTimeBehind(TimeSpan t)
		{
			string formatString;

			// Test on a descending scale what the highest available unit is here.

			if(t.Days > 0)
			{
                formatString = "<span style=\"color: red;\"><b>{0} day(s)</b>, {1} hour(s), {2} minute(s), {3} second(s) worth of messages</span>";
			}
			else if(t.Hours > 0)
			{
                formatString = "<span style=\"color: red;\">{1} hour(s), {2} minute(s), {3} second(s) worth of messages</span>";
			}
			else if(t.Minutes > 0)
			{
                formatString = "{2} minute(s), {3} second(s) worth of messages";
			}
            else if (t.Seconds > 10)
            {
                formatString = "{3} second(s) worth of messages";
            }
			else
			{
                formatString = "All messages processed";
			}

            return String.Format(formatString, t.Days, t.Hours, t.Minutes, t.Seconds);
		}


		/// <summary>
		/// Each entry is "domain+flag", e.g. "a.com+True". bool.Parse accepts True or False in any
		/// case, and entries without exactly one '+' are skipped.
		/// </summary>
		private void ProcessDomains(string[] domainNames)
		{
			foreach(string domName in domainNames)
			{
				string[] pair = domName.Split('+');

				if(pair.Length == 2)
				{
					m_serverInfo.ProcessDomainNow(m_serverId, pair[0], bool.Parse(pair[1]));
				}
			}
		}


		/// <summary>
		/// Every selected message is killed with the same notify choice.
		/// </summary>
		private void KillMessages(string[] msgNames, bool notifySender)
		{

			int nMessages = msgNames.Length;

			for(int i = 0; i < nMessages; i++)
			{
				m_serverInfo.KillSenderMessage(m_serverId, msgNames[i],notifySender);
			}
		}

        /// <summary>
        /// Entries use the same "domain+flag" form as ProcessDomains. The domain's current message
        /// list is fetched at post time, and each of those messages is killed without notifying the
        /// sender.
        /// </summary>
        private void KillDomains(string[] domainsPlusSpecialRoute)
        {
            foreach(string pair in domainsPlusSpecialRoute)
            {
                string[] elems = pair.Split('+');

                if(elems.Length == 2)
                {
                    MMDomainDetails domInfo = m_serverInfo.GetSenderDomainDetails(m_serverId, elems[0], bool.Parse(elems[1]));
                    // A domain that has left the queue since the page was shown has nothing to kill.
                    if(domInfo == null)
                        continue;

                    foreach(Message msg in domInfo.Messages)
                    {
                        m_serverInfo.KillSenderMessage(m_serverId, msg.MessageName, false);
                    }
                }
            }
        }

		private void DialNow()
		{
			m_serverInfo.DialNow(m_serverId);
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

	}
}
