using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MMWebInterface;

namespace MMWebConsole
{
	public class ForwardMail : MMPage
	{
		protected string		m_MsgList	= "";
		protected string		m_fwdTo		= "";
		protected string		m_errMsg	= "";
		private		int			m_From		= 0;
		private		int			m_currPage = 0;
		protected bool			m_getInput	= true;
		private		bool		m_delMsgAfterFwd = false;
		protected ShowMailFrom	m_showFrom = ShowMailFrom.smfMails;
		protected string		m_title;
		private		MMConsoleMails	m_mails = null;

		private void Page_Load(object sender, EventArgs e)
		{
			// compute the title depending on whether 1 or multiple messages selected, and on how many
			// of those selected are releaseable
			// should do this in OnInit() - but then we do the work twice
			string msgList = Request.QueryString["MsgID"];
			// Splitting an empty MsgID still yields one entry, so the count is never below 1.
			char[] sep = { ';'};
			int numMsgs, numForwardable;
			numMsgs = msgList.Split(sep).Length;
			numForwardable = numMsgs; // default to the number of messages
			// message_forward has been allowed for multiple-select
			// when forwarding is not allowed the list will be that of the releasable messages
			// so the number in the list is equal to the number of releaseable messages
			if (Request.QueryString["releasable"] != null)
			{
				numForwardable = int.Parse(Request.QueryString["releasable"]);
			}
			if (numMsgs == numForwardable) // complete list
			{
				if (numForwardable == 1)
				{
					m_title = "Forward Message";
				}
				else
				{
					m_title = string.Format("Forward {0} Messages", numForwardable);
				}
			}
			else
			{
				m_title = string.Format("Forward {0} of {1} Selected Messages", numForwardable, numMsgs);
			}

			try
			{
				m_errMsg = "";
				m_MsgList = Request.QueryString["MsgID"].ToString();
				m_From = Convert.ToInt16(Request.QueryString["from"].ToString());
				// The recipient field is posted only after the form is filled, and until then the
				// page just shows input.
				if (Request.Form["txtFwdTo"] != null)
				{
					m_getInput	= false;
					m_currPage = (int)GetFromSession(SessionVariables.svCurrentPage);
					m_mails = new MMConsoleMails(Session);
					switch (m_From)
					{
						case (int)Mode.mdMessages:
							m_showFrom = ShowMailFrom.smfMails;
							break;
						case (int)Mode.mdDetail:
							// From the detail view, the original list comes from 'ShowFrom'; an
							// unlisted 'from' keeps the default of smfMails.
							m_showFrom = (ShowMailFrom)Convert.ToInt16(Request.QueryString["ShowFrom"].ToString());
							break;
						case (int)Mode.mdHistory:
							m_showFrom = ShowMailFrom.smfHistory;
							break;
						case (int)Mode.mdFind:
							m_showFrom = ShowMailFrom.smfFind;
							break;
					}
					m_fwdTo = Request.Form["txtFwdTo"];
					// A checkbox is posted only when ticked, so delete-after-forward is true only
					// if chkDelete is present.
					m_delMsgAfterFwd = (Request.Form["chkDelete"] == null ? 0 : 1) == 0 ? false : true;
					ProcessMails();
				}
			}
			catch(Exception err)
			{
				m_errMsg = err.Message;
				// Line breaks become paragraph tags so the message displays as HTML.
				m_errMsg = m_errMsg.Replace("\r\n","<p>");
			}
		}

		private void ProcessMails()
		{
			bool		bFail					= false;
			MessageProps[]	messagePropsArray	= new MessageProps[0];

			string[]	msgList;
			char[] delimMark = {';'};
            // History and search lists pass IDs that go through MakeMailIDArray first, while other
            // lists use the split IDs directly.
            if (m_showFrom == ShowMailFrom.smfHistory ||
				m_showFrom == ShowMailFrom.smfFind)
			{
				string[] inputList;
				inputList = m_MsgList.Split(delimMark);
				msgList = MakeMailIDArray( inputList );
			}
			else
				msgList = m_MsgList.Split(delimMark);

			CreateMessageProps(msgList, m_currPage, m_showFrom, ref messagePropsArray, ref bFail, true);
			m_mails.ForwardMessage(messagePropsArray, m_delMsgAfterFwd, m_fwdTo);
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
