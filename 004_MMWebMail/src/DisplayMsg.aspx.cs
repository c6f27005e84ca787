/*
 * Displays one stored message and lets the user step through the current folder page by page,
 * delete it, unblock it, or whitelist its sender. The message shown is kept in
 * Session["DisplayEmail"], and the current page of messages is kept in Session["DataArray"], with
 * pageIndex and AvailablePages alongside. Previous and next find the message's index in DataArray.
 * When they step past either end, ShiftPage loads the neighbouring page. Delete, unblock and
 * safe-sender actions act on the single displayed message and then redirect to Blocked.aspx. Each
 * action handler first checks for session expiry and for a page refresh.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace MMWebMail
{
	/// <summary>
	/// Summary description for DisplayMsg.
	/// </summary>
	public class DisplayMsg : MMPage
	{
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label fromLabel;
		protected System.Web.UI.WebControls.Label dateLabel;
		protected System.Web.UI.WebControls.Label subjectLabel;
		protected System.Web.UI.WebControls.Label toLabel;
		protected System.Web.UI.WebControls.LinkButton unblockLinkButton;
		protected System.Web.UI.WebControls.LinkButton deleteLinkButton;
		protected System.Web.UI.WebControls.LinkButton prevMsgLinkbutton;
		protected System.Web.UI.WebControls.LinkButton nextMsgLinkbutton;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.HyperLink changePWHyperlink;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.HyperLink logOutHyperlink2;
		protected System.Web.UI.WebControls.Label blockRefreshLabel;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.LinkButton safeSendersLinkButton;
		protected System.Web.UI.WebControls.HyperLink Hyperlink1;
		protected System.Web.UI.WebControls.HyperLink Hyperlink6;
		protected System.Web.UI.WebControls.ImageButton unblockImagebutton;
			protected System.Web.UI.WebControls.ImageButton safeSendersImagebutton;
		protected System.Web.UI.WebControls.ImageButton deleteImagebutton;
		protected System.Web.UI.WebControls.ImageButton prevMsgImagebutton;
		protected System.Web.UI.WebControls.ImageButton nextMsgImagebutton1;
		protected System.Web.UI.WebControls.HyperLink backHyperlink;
		protected System.Web.UI.WebControls.Image attachmentIcon;
		protected System.Web.UI.WebControls.Label attachmentLabel;

		protected System.Web.UI.WebControls.Label bodyLabel;
		/// <summary>
		/// Created anew in Page_Load on each request from Session and ViewState. The event handlers
		/// read BlockControlEvents and return early when it is set.
		/// </summary>
		RefreshBlocker refreshBlocker;
		/// <summary>
		/// A missing DataArray means the session expired. Redirect with endResponse true stops the
		/// request, so the calling handler goes no further.
		/// </summary>
		private void CheckForSessionTimeout()
		{
			if(Session["DataArray"]==null)
			{
				Session["errorMessage"]="Your session was inactive for too long. It has timed out. A new session has begun. Please carry on.";
				Response.Redirect("error.aspx", true); 
			}

		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Must be built before any handler runs, because every action handler reads its
			// BlockControlEvents.
			refreshBlocker=new RefreshBlocker(Session,ViewState);
			if (Session["CurrentUser"]==null)
			{
				Session["CurrentUser"]=User.Identity.Name;
			}

			// Put user code to initialize the page here
			if(!IsPostBack)
			{
				SetLogoutLink(logoutHyperlink);
				if (Authenticator.IsWindowsAuthentication(User.Identity))
				{
					// Under Windows authentication the attachment label is always hidden; the load
					// further down repeats this rule per message.
					attachmentLabel.Visible = false;
				}
				// confirm() returns false on Cancel, which cancels the postback, so the delete
				// handlers run only after the user agrees; the unblock and safe-sender buttons
				// follow the same pattern.
				deleteLinkButton.Attributes["OnClick"]="return confirm('Delete this message?')";
				deleteImagebutton.Attributes["OnClick"]="return confirm('Delete this message?')";
				// Hovering an image button styles the matching link button, so each image-and-link
				// pair behaves as one control.
				deleteImagebutton.Attributes["OnMouseOver"]="deleteLinkButton.style.color='#FF6633';deleteLinkButton.style.textDecoration='underline'";
				deleteImagebutton.Attributes["OnMouseOut"]="deleteLinkButton.style.color='';deleteLinkButton.style.textDecoration=''";

				unblockLinkButton.Attributes["OnClick"]="return confirm('Unblock this message?')";
				unblockImagebutton.Attributes["OnClick"]="return confirm('Unblock this message?')";
				unblockImagebutton.Attributes["OnMouseOver"]="unblockLinkButton.style.color='#FF6633';unblockLinkButton.style.textDecoration='underline'";
				unblockImagebutton.Attributes["OnMouseOut"]="unblockLinkButton.style.color='';unblockLinkButton.style.textDecoration=''";

				// The user name sits inside a single-quoted script literal, so it is
				// JavaScript-string-encoded; a quote in the name would otherwise end the string
				// early.
				safeSendersLinkButton.Attributes["OnClick"]="return confirm('Add this address to the Safe Senders list for " + HttpUtility.JavaScriptStringEncode((string)Session["CurrentUser"]) +"? (Message will be unblocked as well.)')";
				safeSendersImagebutton.Attributes["OnClick"]="return confirm('Add this address to the Safe Senders list for " + HttpUtility.JavaScriptStringEncode((string)Session["CurrentUser"]) +"? (Message will be unblocked as well.)')";
				safeSendersImagebutton.Attributes["OnMouseOver"]="safeSendersLinkButton.style.color='#FF6633';safeSendersLinkButton.style.textDecoration='underline'";
				safeSendersImagebutton.Attributes["OnMouseOut"]="safeSendersLinkButton.style.color='';safeSendersLinkButton.style.textDecoration=''";

				prevMsgImagebutton.Attributes["OnMouseOver"]="prevMsgLinkbutton.style.color='#FF6633';prevMsgLinkbutton.style.textDecoration='underline'";
				prevMsgImagebutton.Attributes["OnMouseOut"]="prevMsgLinkbutton.style.color='';prevMsgLinkbutton.style.textDecoration=''";

				nextMsgImagebutton1.Attributes["OnMouseOver"]="nextMsgLinkbutton.style.color='#FF6633';nextMsgLinkbutton.style.textDecoration='underline'";
				nextMsgImagebutton1.Attributes["OnMouseOut"]="nextMsgLinkbutton.style.color='';nextMsgLinkbutton.style.textDecoration=''";
				// On the first load the refresh blocker is prepared. On a postback it checks
				// whether the request is a page refresh, and the handlers then see the result
				// through BlockControlEvents.
				refreshBlocker.SetupNewBlockRefresh();
			}
			else
			{
				refreshBlocker.CheckForPageRefresh();
			}

			// DisplayEmail must be set before navigating here; without it there is no message to
			// show.
			if(Session["DisplayEmail"]==null)
			{
				Session["errorMessage"]="Could not find message.";
				Response.Redirect("Error.aspx");
				return;

			}
			try
			{

				// ASP.NET runs Load before postback event handlers. On a next or previous
				// postback, this block therefore renders the old message first, and the handler
				// then overwrites the labels with the new one.
				EnableNextPreviousButtons();

				EmailData emailmessage=(EmailData)Session["DisplayEmail"];
				// Header fields are HTML-encoded so that sender, subject and recipient display as
				// plain text.
				fromLabel.Text=HttpUtility.HtmlEncode(emailmessage.Sender);
				dateLabel.Text=emailmessage.TimeArrived.ToString();
				subjectLabel.Text=HttpUtility.HtmlEncode(emailmessage.Subject);
				toLabel.Text=HttpUtility.HtmlEncode(emailmessage.Recipient);

				attachmentIcon.Visible=emailmessage.hasAttachments;
				// The icon follows hasAttachments alone. The label also requires that the user did
				// not sign in through Windows authentication.
				attachmentLabel.Visible=emailmessage.hasAttachments && !Authenticator.IsWindowsAuthentication(User.Identity);
				this.bodyLabel.Text=DataSource.GetDataSource(Session).GetMessageBody(emailmessage);


			}
			catch(Exception err)
			{
				Session["errorMessage"]="Error retrieving message. "+err.Message;
				Response.Redirect("Error.aspx");
				return;
			}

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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.unblockImagebutton.Click += new System.Web.UI.ImageClickEventHandler(this.unblockImagebutton_Click);
			this.unblockLinkButton.Click += new System.EventHandler(this.unblockLinkButton_Click);
			this.safeSendersImagebutton.Click += new System.Web.UI.ImageClickEventHandler(this.safeSendersImagebutton_Click);
			this.safeSendersLinkButton.Click += new System.EventHandler(this.safeSendersLinkButton_Click);
			this.deleteImagebutton.Click += new System.Web.UI.ImageClickEventHandler(this.deleteImagebutton_Click);
			this.deleteLinkButton.Click += new System.EventHandler(this.deleteLinkButton_Click);
			this.prevMsgImagebutton.Click += new System.Web.UI.ImageClickEventHandler(this.prevMsgImagebutton_Click);
			this.prevMsgLinkbutton.Click += new System.EventHandler(this.prevMsgLinkbutton_Click);
			this.nextMsgImagebutton1.Click += new System.Web.UI.ImageClickEventHandler(this.nextMsgImagebutton1_Click);
			this.nextMsgLinkbutton.Click += new System.EventHandler(this.nextMsgLinkbutton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Steps back one message. Example: at position 0 on page 2 the position becomes -1, so
		/// ShiftPage(false) loads page 1 and the last entry of that newly loaded array is shown.
		/// </summary>
		private void prevMsgLinkbutton_Click(object sender, System.EventArgs e)
		{
			CheckForSessionTimeout();

			if(refreshBlocker.BlockControlEvents) return;
			
			int newMessagePosition=0;
			EmailData emailmessage=(EmailData)Session["DisplayEmail"];
			try
			{
				// At the first message of the first page nothing changes; the link button is
				// disabled there too.
				if(MessageIsFirst(emailmessage))
					return;
				newMessagePosition=MessagePosition(emailmessage);
				newMessagePosition--;
				if(newMessagePosition==-1)
				{
					ShiftPage(false);
					newMessagePosition=((ArrayList)Session["DataArray"]).Count-1;
				}
				
				EmailData newEmailMessage=(EmailData)((ArrayList)Session["DataArray"])[newMessagePosition];
				fromLabel.Text=HttpUtility.HtmlEncode(newEmailMessage.Sender);
				dateLabel.Text=newEmailMessage.TimeArrived.ToString();
				subjectLabel.Text=HttpUtility.HtmlEncode(newEmailMessage.Subject);
				toLabel.Text=HttpUtility.HtmlEncode(newEmailMessage.Recipient);
				bodyLabel.Text=DataSource.GetDataSource(Session).GetMessageBody(newEmailMessage);
				attachmentIcon.Visible=newEmailMessage.hasAttachments;
				attachmentLabel.Visible=newEmailMessage.hasAttachments && !Authenticator.IsWindowsAuthentication(User.Identity);
				// Storing the new message makes it the anchor for the next step, and the buttons
				// are then re-evaluated against it.
				Session["DisplayEmail"]=newEmailMessage;
				EnableNextPreviousButtons();
			}
			catch(Exception err)
			{
				Session["errorMessage"]=err.Message;
				Response.Redirect("Error.aspx");
				return;

			}

		}

		/// <summary>
		/// Steps forward one message. Example: with 10 messages on the page, position 9 becomes 10,
		/// which equals Count, so ShiftPage(true) loads the next page and shows its entry 0.
		/// </summary>
		private void nextMsgLinkbutton_Click(object sender, System.EventArgs e)
		{	
			CheckForSessionTimeout();
			try
			{

				if(refreshBlocker.BlockControlEvents) return;

				int newMessagePosition=0;
				EmailData emailmessage=(EmailData)Session["DisplayEmail"];
				if(MessageIsLast(emailmessage))
					return;
				newMessagePosition=MessagePosition(emailmessage);
				newMessagePosition++;
				if(newMessagePosition==((ArrayList)Session["DataArray"]).Count)
				{
					ShiftPage(true);
					newMessagePosition=0;

				}		
				EmailData newEmailMessage=(EmailData)((ArrayList)Session["DataArray"])[newMessagePosition];
				fromLabel.Text=HttpUtility.HtmlEncode(newEmailMessage.Sender);
				dateLabel.Text=newEmailMessage.TimeArrived.ToString();
				subjectLabel.Text=HttpUtility.HtmlEncode(newEmailMessage.Subject);
				toLabel.Text=HttpUtility.HtmlEncode(newEmailMessage.Recipient);
				bodyLabel.Text=DataSource.GetDataSource(Session).GetMessageBody(newEmailMessage);
				attachmentIcon.Visible=newEmailMessage.hasAttachments;
				attachmentLabel.Visible=newEmailMessage.hasAttachments && !Authenticator.IsWindowsAuthentication(User.Identity);
				Session["DisplayEmail"]=newEmailMessage;
				EnableNextPreviousButtons();

			}
			catch(Exception err)
			{
				Session["errorMessage"]=err.Message;
				Response.Redirect("Error.aspx");
				return;

			}
		}

		/// <summary>
		/// The upper boundary means pageIndex is the last page (AvailablePages-1) and msgPos is the
		/// last index of DataArray. The lower boundary means page 0 and index 0. Example: with
		/// AvailablePages 3, pageIndex 2 and Count 7, only msgPos 6 is the last message.
		/// </summary>
		private bool IsBoundaryMessage(int msgPos,bool upperBound)
		{
			bool isBoundry=false;

			int pageIndex=(int)Session["pageIndex"];
			int availablePages=(int)Session["AvailablePages"];

			if(upperBound)
			{
				if(pageIndex==availablePages-1 && msgPos==((ArrayList)Session["DataArray"]).Count-1)
				{
					isBoundry=true;
				}

			}
			else
			{
				if(pageIndex==0 && msgPos==0)
				{
					isBoundry=true;
				}
			}

			return isBoundry;
		}

		/// <summary>
		/// Searches DataArray linearly for an entry with the same messageName and edition. When
		/// nothing matches, the loop runs out and the method returns dataArray.Count.
		/// </summary>
		private int MessagePosition(EmailData emailmessage)
		{
			ArrayList dataArray=(ArrayList)Session["DataArray"];		
			int newMessagePosition=0;
			for(newMessagePosition=0;newMessagePosition<dataArray.Count;newMessagePosition++)
			{
				EmailData testMessage=(EmailData)dataArray[newMessagePosition];
				if(testMessage.messageName==emailmessage.messageName && testMessage.edition==emailmessage.edition)
					break;
			}
			return newMessagePosition;
		}

		/// <summary>
		/// Moves pageIndex one step and reloads DataArray for that page, using the session's user,
		/// folder, sort column and direction, with page size m_pageSize. AvailablePages is
		/// refreshed through the ref argument, and the method always returns true.
		/// </summary>
		private bool ShiftPage(bool goNext)
		{
			int newPageIndex=(int)Session["pageIndex"];
			int folderName=(int)Session["currentFolder"];
			int newAvailablePages=0;
			string user=(string)Session["CurrentUser"];
			if(goNext)
				newPageIndex++;
			else
				newPageIndex--;
			// The callers index into DataArray immediately after this call, so it has to be
			// replaced before they compute the new position.
			Session["DataArray"]=DataSource.GetDataSource(Session).GetMailDataPage(user,folderName,m_pageSize,newPageIndex,ref newAvailablePages,(string)Session["emailSortOrder"],(bool)Session["ascendingSort"],Server);
			Session["AvailablePages"]=newAvailablePages;
			Session["pageIndex"]=newPageIndex;
			return true;

		}

		private bool MessageIsLast(EmailData emailMessage)
		{
			int emailMessagePosition=MessagePosition(emailMessage);
			return IsBoundaryMessage(emailMessagePosition,true);
		}

		private bool MessageIsFirst(EmailData emailMessage)
		{
			int emailMessagePosition=MessagePosition(emailMessage);
			return IsBoundaryMessage(emailMessagePosition,false);
		}
		
		/// <summary>
		/// Disables next on the last message of the last page and previous on the first message of
		/// the first page. Only the link buttons are toggled; the image buttons reach the same
		/// handlers, which repeat the boundary check.
		/// </summary>
		private void EnableNextPreviousButtons()
		{
			EmailData emailMessage=(EmailData)Session["DisplayEmail"];
			if(MessageIsLast(emailMessage))
			{
				nextMsgLinkbutton.Enabled=false;
			}
			else
			{
				nextMsgLinkbutton.Enabled=true;
			}

			if(MessageIsFirst(emailMessage))
			{
				prevMsgLinkbutton.Enabled=false;
			}
			else
			{
				prevMsgLinkbutton.Enabled=true;
			}
		}

		/// <summary>
		/// Wraps the displayed message in a one-item list because DeleteMessages takes a
		/// collection. It deletes for CurrentUser, falling back to the identity name when that is
		/// unset.
		/// </summary>
		private void deleteLinkButton_Click(object sender, System.EventArgs e)
		{
			CheckForSessionTimeout();
			
			try
			{
				if(refreshBlocker.BlockControlEvents) return;
				string targetUser=(Session["CurrentUser"]==null)?User.Identity.Name:Session["CurrentUser"].ToString();
				EmailData emailmessage=(EmailData)Session["DisplayEmail"];
				ArrayList emailsToRelease=new ArrayList();
				emailsToRelease.Add(emailmessage);
				DataSource.GetDataSource(Session).DeleteMessages(targetUser,emailsToRelease);
			}
			catch(Exception err)
			{
				Session["errorMessage"]=err.Message;
				Response.Redirect("Error.aspx");
				return;

			}
			// The redirect sits outside the try, so the ThreadAbortException it raises is not
			// caught and turned into an error page.
			Response.Redirect("Blocked.aspx");

			
		}

		/// <summary>
		/// Same flow as delete, but releases the message through ReleaseMessages instead of
		/// deleting it.
		/// </summary>
		private void unblockLinkButton_Click(object sender, System.EventArgs e)
		{

			CheckForSessionTimeout();
			try
			{
				if(refreshBlocker.BlockControlEvents) return;
				string targetUser=(Session["CurrentUser"]==null)?User.Identity.Name:Session["CurrentUser"].ToString();
				EmailData emailmessage=(EmailData)Session["DisplayEmail"];
				ArrayList emailsToRelease=new ArrayList();
				emailsToRelease.Add(emailmessage);
				DataSource.GetDataSource(Session).ReleaseMessages(targetUser,emailsToRelease);
			}
			catch(Exception err)
			{
				Session["errorMessage"]=err.Message;
				Response.Redirect("Error.aspx");
				return;

			}
			Response.Redirect("Blocked.aspx");

		}

		/// <summary>
		/// Whitelists the sender for the current user and then releases the message. If
		/// AddAddressToWhiteList throws, the release is skipped and the error page is shown.
		/// </summary>
		private void safeSendersLinkButton_Click(object sender, System.EventArgs e)
		{
			CheckForSessionTimeout();
			if(refreshBlocker.BlockControlEvents) return;
			try
			{
				if (Session["CurrentUser"]==null)
				{
					Session["CurrentUser"]=User.Identity.Name;
				}
				string targetUser=Session["CurrentUser"].ToString();
				EmailData emailmessage=(EmailData)Session["DisplayEmail"];
				DataSource.GetDataSource(Session).AddAddressToWhiteList((string)Session["CurrentUser"],emailmessage.Sender);
				ArrayList emailsToRelease=new ArrayList();
				emailsToRelease.Add(emailmessage);
				DataSource.GetDataSource(Session).ReleaseMessages(targetUser,emailsToRelease);
			}
			catch(Exception err)
			{
				Session["errorMessage"]=err.Message;
				Response.Redirect("Error.aspx");
				return;

			}
			Response.Redirect("Blocked.aspx");

		}

		/// <summary>
		/// Each image-button handler forwards to its link-button handler; ImageClickEventArgs is an
		/// EventArgs, so both controls share one path, including the timeout and refresh checks.
		/// </summary>
		private void unblockImagebutton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			unblockLinkButton_Click(sender,e);
		}

		private void safeSendersImagebutton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			safeSendersLinkButton_Click(sender,e);
		}

		private void deleteImagebutton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			deleteLinkButton_Click(sender,e);
		}

		private void prevMsgImagebutton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			prevMsgLinkbutton_Click(sender,e);
		}

		private void nextMsgImagebutton1_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			nextMsgLinkbutton_Click(sender,e);
		}
	}
}
