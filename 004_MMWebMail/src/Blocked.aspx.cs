/*
 * Shows one page at a time of an account's blocked messages in a chosen folder, and lets the user
 * unblock them, delete them, or add their senders to the Safe Senders list. The first load reads
 * the page and folder from the query string, fills the folder and account menus, and then binds
 * the grid. Session keys carry folder, page index, sort column, sort direction, account and the
 * bound rows (DataArray) between requests. Every postback handler checks for a lost session and
 * for a blocked refresh before acting. Actions that change mail reload the grid, and reloading
 * rebuilds the paging links.
 */
using System;
using System.Collections;

using System.Web;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using MMWebInterface;

namespace MMWebMail
{

	public class WebForm1 : MMPage
	{
		protected System.Web.UI.WebControls.DropDownList addressDropDownList;

		protected System.Web.UI.HtmlControls.HtmlForm blockedMailForm;
		protected System.Web.UI.WebControls.DataList mailDataList;
		protected System.Web.UI.WebControls.Label Label10;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.HyperLink pageLink1;
		protected System.Web.UI.WebControls.HyperLink pageLink2;
		protected System.Web.UI.WebControls.HyperLink pageLink3;
		protected System.Web.UI.WebControls.HyperLink pageLink4;
		protected System.Web.UI.WebControls.HyperLink pageLink5;
		protected System.Web.UI.WebControls.HyperLink pageLink6;
		protected System.Web.UI.WebControls.HyperLink pageLink7;
		protected System.Web.UI.WebControls.HyperLink pageLink8;
		protected System.Web.UI.WebControls.HyperLink pageLink9;
		protected System.Web.UI.WebControls.HyperLink pageLink10;
		protected System.Web.UI.WebControls.HyperLink pageLinkNext;
		protected System.Web.UI.WebControls.HyperLink pageLinkPrev;
		protected System.Web.UI.WebControls.DropDownList folderDropdownlist;

		protected System.Web.UI.WebControls.LinkButton safeSendersLinkButton;
		protected System.Web.UI.WebControls.LinkButton unblockLinkButton;
		protected System.Web.UI.WebControls.LinkButton deleteLinkButton;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		/// <summary>
		/// Set by reference in PopulateDataGrid and read by the paging methods. It is only valid
		/// after PopulateDataGrid has run in the same request, because a new page object is built
		/// for each request.
		/// </summary>
		int availablePageCount;
		protected System.Web.UI.WebControls.ImageButton safeSendersImageButton;
		protected System.Web.UI.WebControls.ImageButton unblockImagebutton;
		protected System.Web.UI.WebControls.ImageButton deleteImagebutton;
		
		protected System.Web.UI.WebControls.Label Label11;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected int count;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidBodyHidden;
		/// <summary>
		/// Built from Session and ViewState on every load. Its BlockControlEvents flag makes each
		/// handler return early, and in that case Page_Load rebinds the grid itself.
		/// </summary>
		RefreshBlocker refreshBlocker;

		private void CheckForSessionTimeout()
		{
			// DataArray is written by PopulateDataGrid on the first load, so if it is missing on a
			// postback the session is treated as expired. Passing true to Redirect ends the
			// request, so the handler does not go on.
			if(Session["DataArray"]==null)
			{
				Session["errorMessage"] = "Your session was inactive for too long. It has timed out. A new session has begun. Please carry on.";
				Response.Redirect("error.aspx",true);
			}
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			refreshBlocker = new RefreshBlocker(Session, ViewState);
			
			if(!IsPostBack)
			{	//first time page has been loaded
				count = 0;
				// The order of these steps matters. The folder menu sets currentFolder, and the
				// account menu must be bound before UpdateSafeSendersMessage and PopulateDataGrid
				// read its SelectedValue.
				MMPage.SetLogoutLink(logoutHyperlink);
				
				// The client-side attributes are set only on the first load; the controls' view
				// state carries them across postbacks.
				deleteLinkButton.Attributes["OnClick"] = "return CheckSelection('Delete this message?', 'Delete these messages?' )";
				deleteImagebutton.Attributes["OnClick"] = "return CheckSelection('Delete this message?', 'Delete these messages?' )";
				deleteImagebutton.Attributes["OnMouseOver"] = "deleteLinkButton.style.color='#FF6633';deleteLinkButton.style.textDecoration='underline'";
				deleteImagebutton.Attributes["OnMouseOut"] = "deleteLinkButton.style.color='';deleteLinkButton.style.textDecoration=''";
				
				unblockLinkButton.Attributes["OnClick"] = "return CheckSelection('Unblock this message?', 'Unblock these messages?')";
				unblockImagebutton.Attributes["OnClick"] = "return CheckSelection('Unblock this message?', 'Unblock these messages?')";
				unblockImagebutton.Attributes["OnMouseOver"] = "unblockLinkButton.style.color='#FF6633';unblockLinkButton.style.textDecoration='underline'";
				unblockImagebutton.Attributes["OnMouseOut"] = "unblockLinkButton.style.color='';unblockLinkButton.style.textDecoration=''";
				
				// The page index is zero-based. A folder given in the query string is only a
				// preference; LoadFolderDropdownList checks it against the published folders.
				if(Request.QueryString["Page"] != null)
				{
					Session["pageIndex"] = int.Parse(Request.QueryString["Page"]);
				}
				else
				{
					Session["pageIndex"] = 0;
				}
				if(Request.QueryString["folder"] != null)
				{
					Session["currentFolder"] = int.Parse(Request.QueryString["folder"]);
				}
				LoadFolderDropdownList();
				
				// Defaults on the first visit are the Date column, newest first (descending).
				// Values already in the session are kept.
				if(Session["emailSortOrder"]==null)
				{
					Session["emailSortOrder"] = "Date";
				}
				if(Session["ascendingSort"]==null)
				{
					Session["ascendingSort"]= false;
				}
				LoadDelegatersMenu();
				if(Session["CurrentUser"] == null)
				{
					Session["CurrentUser"]= User.Identity.Name;
				}
				UpdateSafeSendersMessage();
				PopulateDataGrid();
				refreshBlocker.SetupNewBlockRefresh();
			}
			else
			{	//after an action
				// On a postback, a detected refresh rebinds the grid here because every handler
				// will skip its action.
				refreshBlocker.CheckForPageRefresh();
				if(refreshBlocker.BlockControlEvents)
				{
					PopulateDataGrid();
				}
			}
		}

		
		private void LoadFolderDropdownList()
		{
			try
			{
				MailFolder[] folders = DataSource.GetDataSource(Session).GetPublishedFolders();
				folderDropdownlist.DataSource = folders;
				folderDropdownlist.DataTextField = "FolderName";
				folderDropdownlist.DataValueField = "FolderID";
				folderDropdownlist.DataBind();
				// With no folders, currentFolder is cleared, and PopulateDataGrid then shows
				// nothing.
				if(folders.Length==0)
				{	//no folders are assigned.
					Session["currentFolder"] = null;
					return;
				}

				if(Session["currentFolder"]==null)
				{	//first time thru
					Session["currentFolder"]  = int.Parse(folderDropdownlist.SelectedValue);
				}
				else
				{
					try
					{
						// Throws, or leaves the first folder selected, when the remembered folder, for
						// example one taken from the query string, is not in the list; the first
						// folder is used instead.
						folderDropdownlist.SelectedValue = ((int)Session["currentFolder"]).ToString();
						Session["currentFolder"] = int.Parse(folderDropdownlist.SelectedValue);
					}
					catch(Exception)
					{	//captures if dropdownlist doesn't have selected folder
						Session["currentFolder"] = int.Parse(folderDropdownlist.SelectedValue);
					}
				}
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx",true);
			}
		}

		/// <summary>
		/// Reads folder, account, page size, page index and sort settings, fetches one page of rows
		/// and the total page count, and saves both to the session. If no folder is set it returns
		/// before SetupPagingControls, so the paging controls keep their existing state.
		/// </summary>
		private void PopulateDataGrid()
		{
			try
			{
				if(Session["currentFolder"]==null)
				{	//no folders are assigned.
					return;
				}
				int selectedFolder = (int)Session["currentFolder"];
				// The selected account in the menu decides whose mail is listed, and the session
				// follows it.
				Session["CurrentUser"] = addressDropDownList.SelectedValue;
				Session["DataArray"] = DataSource.GetDataSource(Session).GetMailDataPage((string)Session["CurrentUser"], selectedFolder, MMPage.m_pageSize, (int)Session["pageIndex"], ref availablePageCount, (string)Session["emailSortOrder"],(bool)Session["ascendingSort"], Server);
				Session["AvailablePages"] = availablePageCount;
				// The index is clamped to the last page that exists. For example, index 5 with 3
				// available pages becomes 2, which matters after deletions shrink the folder.
				Session["pageIndex"] = System.Math.Min((int)Session["pageIndex"], availablePageCount-1);
				BindGrid();
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx");
			}
			// Runs after the session holds the new page index and count, because the paging
			// methods read both.
			SetupPagingControls();
		}

		private void BindGrid()
		{
			// The rows come from the session copy, so ItemIndex values in later postbacks point
			// into this same list.
			mailDataList.DataSource = (ArrayList)Session["DataArray"];
			mailDataList.DataBind();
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.addressDropDownList.SelectedIndexChanged += new System.EventHandler(this.addressDropDownList_SelectedIndexChanged);
			this.safeSendersImageButton.Click += new System.Web.UI.ImageClickEventHandler(this.safeSendersImageButton_Click);
			this.safeSendersLinkButton.Click += new System.EventHandler(this.safeSendersLinkButton_Click);
			this.unblockImagebutton.Click += new System.Web.UI.ImageClickEventHandler(this.unblockImagebutton_Click);
			this.unblockLinkButton.Click += new System.EventHandler(this.unblockLinkButton_Click);
			this.deleteImagebutton.Click += new System.Web.UI.ImageClickEventHandler(this.deleteImagebutton_Click);
			this.deleteLinkButton.Click += new System.EventHandler(this.deleteLinkButton_Click);
			this.folderDropdownlist.SelectedIndexChanged += new System.EventHandler(this.folderDropdownlist_SelectedIndexChanged);
			this.mailDataList.ItemCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.mailDataList_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		
		private void SetSelectionToCurrentUser()
		{
			if(Session["CurrentUser"]== null)
			{
				Session["CurrentUser"] = User.Identity.Name;
			}
			// Assigning SelectedValue throws if the value is not in the list. LoadDelegatersMenu
			// catches that and sends the user to the error page.
			addressDropDownList.SelectedValue = (string)Session["CurrentUser"];
		}
		
		private void LoadDelegatersMenu()
		{
			try
			{
				string[] delegaters = DataSource.GetDataSource(Session).GetDelegaters(User.Identity.Name);
				// The signed-in user always comes first, followed by the accounts returned by
				// GetDelegaters. For example, delegaters ["a","b"] give [user, "a", "b"].
				string[] list = new string[delegaters.Length + 1];
				list[0]=User.Identity.Name;
				delegaters.CopyTo(list, 1);
				addressDropDownList.DataSource= list;
				addressDropDownList.DataBind();
				SetSelectionToCurrentUser();		
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx");
			}
		}

		private void addressDropDownList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CheckForSessionTimeout();
			if(refreshBlocker.BlockControlEvents)
			{
				return;
			}

			// A different account starts again at page 0 because its page count may differ.
			Session["pageIndex"]=0;
			PopulateDataGrid();
			Session["CurrentUser"]=addressDropDownList.SelectedValue;
			UpdateSafeSendersMessage();
		}
		
		/// <summary>
		/// Builds the client confirmation texts around the selected account; the value is inserted
		/// into the script text as an escaped string.
		/// </summary>
		private void UpdateSafeSendersMessage()
		{
			// Both the link and the image carry the same confirmation. It must be rebuilt whenever
			// the selected account changes, since the account name is part of the text.
			safeSendersLinkButton.Attributes["OnClick"] = 
			"return CheckSelection('Add this address to the Safe Senders list for " + HttpUtility.JavaScriptStringEncode(addressDropDownList.SelectedValue) + "? (Message will be unblocked as well.)', " +
				 "'Add these addresses to the Safe Senders list for "+ HttpUtility.JavaScriptStringEncode(addressDropDownList.SelectedValue) + "? (Messages will be unblocked as well.)')";
			safeSendersImageButton.Attributes["OnClick"] =
				"return CheckSelection('Add this address to the Safe Senders list for " + HttpUtility.JavaScriptStringEncode(addressDropDownList.SelectedValue) + "? (Message will be unblocked as well.)', " +
				"'Add these addresses to the Safe Senders list for "+ HttpUtility.JavaScriptStringEncode(addressDropDownList.SelectedValue) + "? (Messages will be unblocked as well.)')";
			safeSendersImageButton.Attributes["OnMouseOver"] = "addSpan.style.backgroundColor='#d9dce6';safeSendersLinkButton.style.color='#FF6633';safeSendersLinkButton.style.textDecoration='underline'";
			safeSendersImageButton.Attributes["OnMouseOut"] = "addSpan.style.backgroundColor='';safeSendersLinkButton.style.color='';safeSendersLinkButton.style.textDecoration=''";
		}


		private void folderDropdownlist_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CheckForSessionTimeout();
			if(refreshBlocker.BlockControlEvents)
			{
				return;
			}
			// A new folder resets to the first page before the grid is rebound.
			Session["currentFolder"] = int.Parse(folderDropdownlist.SelectedValue);
			Session["pageIndex"]=0;
			PopulateDataGrid();
		}

		private void SetNextPrevNavigateUrls()
		{
			int pageIndex = (int)Session["pageIndex"];
			// For example, on page index 3 with 8 pages, Prev links to Page=2 and Next to Page=4.
			// At index 0 Prev has no URL, and at index 7 Next has none.
			if(pageIndex != 0)
			{	//previous page link, not on first page
				pageLinkPrev.NavigateUrl = "blocked.aspx?Page=" + (pageIndex-1) +
					"&Folder=" + Session["currentFolder"];
				pageLinkPrev.Style["TEXT-DECORATION"] = "underline";
			}
			else
			{
				pageLinkPrev.NavigateUrl = null;
				pageLinkPrev.Style["TEXT-DECORATION"] = "none";
			}
			if(pageIndex != availablePageCount-1)
			{	//next page link, not on last page
				pageLinkNext.NavigateUrl = "blocked.aspx?Page=" + (pageIndex+1) +
					"&Folder=" + Session["currentFolder"];
				pageLinkNext.Style["TEXT-DECORATION"] = "underline";
			}
			else
			{
				pageLinkNext.NavigateUrl = null;
				pageLinkNext.Style["TEXT-DECORATION"] = "none";
			}
		}

		private HyperLink[] PageLinkControls()
		{
			HyperLink[] links = new HyperLink[10];
			links[0] = pageLink1;
			links[1] = pageLink2;
			links[2] = pageLink3;
			links[3] = pageLink4;
			links[4] = pageLink5;
			links[5] = pageLink6;
			links[6] = pageLink7;
			links[7] = pageLink8;
			links[8] = pageLink9;
			links[9] = pageLink10;
			return links;
		}

		private void SetLinksNavigateUrls(int firstControlPageIndex, int availablePageCount, int pageIndex, HyperLink[] links)
		{
			// The loop stops at ten links or at the last page, whichever comes first. With 3 pages
			// and a start of 0, only links 1 to 3 become visible and the others stay hidden.
			for(int i=0; i+firstControlPageIndex < availablePageCount && i<10; i++)
			{	//set page links
				links[i].Visible = true;
				// The current page is shown without a URL and without underline, so it reads as
				// the selected page.
				if( (i+firstControlPageIndex) != pageIndex)
				{	//we're not currently on this page
					links[i].NavigateUrl = "blocked.aspx?Page=" + (i+firstControlPageIndex) +
						"&Folder=" + Session["currentFolder"];
					links[i].Style["TEXT-DECORATION"] = "underline";
				}
				else
				{	//if we're currently on this page, clear the navigateUrl
					links[i].NavigateUrl = null;
					links[i].Style["TEXT-DECORATION"] = "none";
				}
				// SetupPagingControls writes "..." over the first and last labels afterwards when
				// there are pages beyond them.
				links[i].Text = "" + (firstControlPageIndex + i + 1);
			}
		}
		
		private void SetupPagingControls()
		{
			HyperLink[] links = PageLinkControls();

			ArrayList list = (ArrayList)Session["DataArray"];
			// All numbered links are hidden first, so links left over from a longer earlier
			// listing do not stay visible.
			foreach(HyperLink link in links)
			{
				link.Visible=false;
			}

			// With fewer than two pages no paging controls are shown at all.
			bool validLinks = availablePageCount >= 2;
			pageLinkPrev.Visible = validLinks;
			pageLinkNext.Visible = validLinks;
			if(!validLinks)
			{
				return;
			}
			
			SetNextPrevNavigateUrls();
						
			int pageIndex = (int)Session["pageIndex"];

			// Keeps the current page about fifth in a ten-link window without running past the
			// end. With 20 pages: index 1 gives max(0,min(-3,10))=0; index 7 gives 3 (pages 4 to
			// 13); index 18 gives min(14,10)=10 (pages 11 to 20).
			int firstControlPageIndex = System.Math.Max(0, System.Math.Min(pageIndex-4, availablePageCount-10));
			SetLinksNavigateUrls(firstControlPageIndex, availablePageCount, pageIndex, links);
			// A leading "..." means earlier pages exist. In the index-18 example, 20-10=10 is not
			// above 10, so only the first link becomes "..." and the last keeps its page number.
			if(firstControlPageIndex != 0)
			{
				pageLink1.Text = "...";
			}
			if(availablePageCount - firstControlPageIndex > 10)
			{
				pageLink10.Text = "...";
			}
		}

		private void ChangeSort(string sortOn)
		{
			if(refreshBlocker.BlockControlEvents)
			{
				return;
			}
			// Clicking the current column flips the direction. For example, Date descending
			// becomes Date ascending. A new column, such as From, starts ascending, and the list
			// returns to page 0.
			if( (string)Session["emailSortOrder"] == sortOn )
			{	//user is resorting on the existing column, reverse order
				Session["ascendingSort"] = (!(bool)Session["ascendingSort"]);
			}
			else
			{	//user is resorting on a new column, ascending
				Session["emailSortOrder"]=sortOn;
				Session["ascendingSort"] = true;
			}
			Session["pageIndex"]=0;
			PopulateDataGrid();
		}
	
		private void mailDataList_ItemCommand(object source, DataListCommandEventArgs e)
		{
			CheckForSessionTimeout();
			switch(e.CommandName)
			{
				case "attachmentSort":
					ChangeSort("Attachment");
					break;
				case "fromSort":
					ChangeSort("From");
					break;
				case "toSort":
					ChangeSort("To");
					break;
				case "subjectSort":
					ChangeSort("Subject");
					break;
				case "dateSort":
					ChangeSort("Date");
					break;
				case "sizeSort":
					ChangeSort("Size");
					break;
				case "showMessage":
					// Header and footer items have ItemIndex -1; the sort commands come from
					// there, so only data rows open a message.
					if(e.Item.ItemIndex!=-1)
					{
						ArrayList al = (ArrayList)Session["DataArray"];
						// The row's index is looked up in the session list that the grid was bound
						// from, and the selected message goes to DisplayMsg.aspx through the
						// session.
						EmailData email = (EmailData)al[e.Item.ItemIndex];
						Session["DisplayEmail"] = email;
						Response.Redirect("DisplayMsg.aspx");
					}
					break;
			}
		}

		private void safeSendersLinkButton_Click(object sender, System.EventArgs e)
		{
			CheckForSessionTimeout();
			if(refreshBlocker.BlockControlEvents)
			{
				return;
			}
			
			try
			{
				ArrayList list = (ArrayList)Session["DataArray"];
				DataSource dataSource = DataSource.GetDataSource(Session);
				// Each checked row's sender is whitelisted for the account shown in the menu.
				// UnblockSelectedMessages then releases the same checked rows, which it reads from
				// the checkboxes again.
				foreach(DataListItem dli in mailDataList.Items)
				{
					CheckBox selectBox = (CheckBox)dli.FindControl("selectCheckBox");
					if(selectBox.Checked)
					{
						EmailData email = (EmailData)list[dli.ItemIndex];
						dataSource.AddAddressToWhiteList(addressDropDownList.SelectedValue, email.sender);
					}
				}
				UnblockSelectedMessages();
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx");
			}
		}
		
		private void UnblockSelectedMessages()
		{
			try
			{
				// The session account is used, falling back to the login name when the session
				// holds none.
				string currentUser = (Session["CurrentUser"]==null) ? User.Identity.Name : Session["CurrentUser"].ToString();
				ArrayList all = (ArrayList)Session["DataArray"];
				ArrayList selected = new ArrayList();
				foreach(DataListItem dli in mailDataList.Items)
				{
					CheckBox selectBox = (CheckBox)dli.FindControl("selectCheckBox");
					if(selectBox.Checked)
					{
						selected.Add(all[dli.ItemIndex]);
					}
				}
				// When nothing is checked, nothing is released and the grid is left unchanged.
				if(selected.Count==0)
				{
					return;
				}
				DataSource.GetDataSource(Session).ReleaseMessages(currentUser, selected);
				PopulateDataGrid();
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx");
			}
		}
		
		private void unblockLinkButton_Click(object sender, System.EventArgs e)
		{
			CheckForSessionTimeout();
			if(refreshBlocker.BlockControlEvents)
			{
				return;
			}

			UnblockSelectedMessages();
		}

		private void deleteLinkButton_Click(object sender, System.EventArgs e)
		{
			CheckForSessionTimeout();
			if(refreshBlocker.BlockControlEvents)
			{
				return;
			}
			
			try
			{
				ArrayList all = (ArrayList)Session["DataArray"];
				ArrayList selected = new ArrayList();
				foreach(DataListItem dli in mailDataList.Items)
				{
					CheckBox selectBox = (CheckBox)dli.FindControl("selectCheckBox");
					if(selectBox.Checked)
					{
						selected.Add(all[dli.ItemIndex]);
					}
				}
				if(selected.Count==0)
				{
					return;
				}
				// The selected rows are collected the same way as for unblocking. Delete is
				// skipped when nothing is checked, and the grid is reloaded afterwards so paging
				// reflects the smaller folder.
				string currentUser = (Session["CurrentUser"]==null) ? User.Identity.Name : Session["CurrentUser"].ToString();
				DataSource.GetDataSource(Session).DeleteMessages(currentUser, selected);
				PopulateDataGrid();
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx");
			}
		}

		/// <summary>
		/// The image buttons forward to the matching link-button handlers, so they share the same
		/// timeout and refresh checks.
		/// </summary>
		private void safeSendersImageButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			safeSendersLinkButton_Click(sender, e);
		}

		

		private void unblockImagebutton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			unblockLinkButton_Click(sender, e);
		}

		private void deleteImagebutton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			deleteLinkButton_Click(sender, e);
		}
	}
}
