/*
 * Shows and edits the never-block list for either the signed-in user or a user who delegated to
 * them. Session["CurrentUser"] holds whose list is shown; it is seeded with the login name and
 * changed only through the drop-down after IsOwnOrDelegater approves the choice. On the first
 * request the page fills the drop-down, loads the whitelist, wires client-side checks to the
 * buttons and sets the caption. On every request it rebuilds blockList, a JavaScript array of the
 * current user's blocked addresses. Adding goes through the never-block action, removing calls the
 * data source directly, and editing stores the chosen address in the session and opens
 * EditAddress.aspx in a popup.
 */
using System;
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
	/// Summary description for AllowList.
	/// </summary>
	public class AllowList : MMPage
	{
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.DropDownList addressDropDownList;
		/// <summary>
		/// Code "1" gives a NeverBlockAddressAction, created anew with each page instance. Its
		/// AddAddress targets Session["CurrentUser"].
		/// </summary>
		protected AddressAction addressAction = AddressAction.ChooseAction("1");
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.Button removeNever;
		protected System.Web.UI.WebControls.Button editNever;
		protected System.Web.UI.WebControls.ListBox neverBlockList;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label messageLabel;
		protected System.Web.UI.WebControls.TextBox addressTextBox;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.RegularExpressionValidator emailValidate;
		protected System.Web.UI.WebControls.Button addNever;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.Button alwaysEdit;
		/// <summary>
		/// This holds a complete JavaScript statement, rebuilt on each request by LoadBlockList.
		/// </summary>
		protected string blockList;

		private void LoadNeverBlockListBox()
		{
			
			try 
			{
				if (Session["CurrentUser"] == null)
				{
					Session["CurrentUser"] = this.User.Identity.Name;
				}
				neverBlockList.Items.Clear();
				// The whitelist is read for the session's current user, which may be a delegater
				// rather than the login name.
				string[] list = DataSource.GetDataSource(Session).GetWhiteList((string)Session["CurrentUser"]);
				neverBlockList.DataSource = list;
				neverBlockList.DataBind();
			}
			catch(Exception e)
			{
				Session["errorMessage"]= e.Message;
				Response.Redirect("Error.aspx");
			}
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The validator settings are applied on every request so they are in place when
			// postback validation runs.
			emailValidate.ValidationExpression = addressAction.ValidationExpression();
			emailValidate.Text = addressAction.ValidationMessage();
			
			if(!IsPostBack)
			{
				MMPage.SetLogoutLink(logoutHyperlink);
				if (Session["CurrentUser"] == null)
				{
					Session["CurrentUser"] = this.User.Identity.Name;
				}
					
				// The drop-down is loaded before the list because it reconciles
				// Session["CurrentUser"] with the selected entry.
				LoadDelegatersMenu();
				LoadNeverBlockListBox();
				addNever.Attributes["OnClick"] = "return OnAdd();";
				removeNever.Attributes["OnClick"] = "return OnRemove();";
				editNever.Attributes["OnClick"] = "return CheckForOneSelected();";
				UpdateText();
			}
			// This runs outside the IsPostBack check because blockList is a plain field that
			// starts empty on every request.
			LoadBlockList();
		}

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
			this.addressDropDownList.SelectedIndexChanged += new System.EventHandler(this.addressDropDownList_SelectedIndexChanged);
			this.editNever.Click += new System.EventHandler(this.editNever_Click);
			this.addNever.Click += new System.EventHandler(this.addNever_Click);
			this.removeNever.Click += new System.EventHandler(this.removeNever_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void LoadDelegatersMenu()
		{
			
			try 
			{
				string[] items = DataSource.GetDataSource(Session).GetDelegaters(this.User.Identity.Name);
				// The login name always comes first, followed by the delegaters. For example,
				// delegaters ["a","b"] give [me, a, b].
				string[] comboboxItems = new string[items.Length + 1];
				comboboxItems[0] = this.User.Identity.Name;
				items.CopyTo(comboboxItems, 1);
				addressDropDownList.DataSource = comboboxItems;
				addressDropDownList.DataBind();
				if (Session["CurrentUser"] == null)
				{
					Session["CurrentUser"] = this.User.Identity.Name;
				}
				addressDropDownList.SelectedValue = (string)Session["CurrentUser"];
				// Copying the selection back keeps the session value equal to the entry the
				// drop-down actually shows.
				Session["CurrentUser"] = addressDropDownList.SelectedValue;
			}
			catch(Exception e)
			{
				Session["errorMessage"]= e.Message;
				Response.Redirect("Error.aspx");
			}
		}

		private void LoadBlockList()
		{
			// For example, blocked ["x","y"] gives `var blocklist = new Array( "x", "y" );`, and
			// an empty list gives `var blocklist = new Array( );`.
			blockList = "var blocklist = new Array(";
			string[] blockListArray = DataSource.GetDataSource(Session).GetBlockedList((string)Session["CurrentUser"]);
			for (int i=0; i < blockListArray.Length; i++)
			{
				blockList += " \"" + blockListArray[i] + "\"";
				// A comma is added only while more entries follow, so there is no trailing comma.
				if (blockListArray.Length > i+1)
				{
					blockList += ",";
				}
			}
			blockList += " );";
		}

		private void editNever_Click(object sender, System.EventArgs e)
		{
			int selected = 0;
			foreach (ListItem item in neverBlockList.Items)
			{
				if (item.Selected == true)
				{
					selected += 1;
				}
			}
			// Editing needs exactly one selection. Zero or several selections write an alert
			// script and stop.
			if (selected != 1)
			{
				Response.Write("<script language='javascript'>window.alert('Please select 1 item.');</script>");				
				return;
			}

			// With one item selected, SelectedValue is that item. The popup's action=1 is the
			// never-block code.
			Session["AddressToEdit"] = neverBlockList.SelectedValue;
			Response.Write("<script language='javascript'>window.open('EditAddress.aspx?action=1','small','left=200,top=200,width=490,height=100,toolbar=0,status=0');</script>");
		}
		
		private void removeNever_Click(object sender, System.EventArgs e)
		{
			

			if (Session["CurrentUser"] == null)
			{
				Session["CurrentUser"] = this.User.Identity.Name;
			}
			DataSource source = DataSource.GetDataSource(Session);
			try 
			{
				// Each selected address is removed from the current user's whitelist in turn. A
				// failure part way through keeps the removals already made, then redirects.
				foreach (ListItem item in neverBlockList.Items)
				{
					if (item.Selected == true)
					{
						source.DeleteAddressFromWhitelist((string)Session["CurrentUser"], item.Text);
					}
				}				
			}
			catch(Exception ex)
			{
				Session["errorMessage"]= ex.Message;
				Response.Redirect("Error.aspx");
				return;
			}
			LoadNeverBlockListBox();
		}

		private void addressDropDownList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string selectedUser = addressDropDownList.SelectedValue;
			try
			{
				// The posted value is rechecked against the login name and the delegaters. A value
				// that fails the check returns with the current user unchanged.
				if (!IsOwnOrDelegater(selectedUser))
				{
					return;
				}
			}
			catch(Exception ex)
			{
				Session["errorMessage"]= ex.Message;
				Response.Redirect("Error.aspx");
				return;
			}
			Session["CurrentUser"] = selectedUser;
			LoadNeverBlockListBox();
			UpdateText();
		}

		private bool IsOwnOrDelegater(string name)
		{
			// A null or empty name is never accepted. The login name is accepted without a
			// data-source call. Any other name must appear in the user's delegater list.
			if (name == null || name == "")
				return false;
			if (name == this.User.Identity.Name)
				return true;
			string[] items = DataSource.GetDataSource(Session).GetDelegaters(this.User.Identity.Name);
			return items != null && Array.IndexOf(items, name) >= 0;
		}

		private void UpdateText()
		{
			// The caption names the list owner from the session, so it changes whenever the
			// drop-down changes.
			Label1.Text = "Specify email addresses that should never be blocked for " + Session["CurrentUser"] + ".";
		}
		
		private void addNever_Click(object sender, System.EventArgs e)
		{
			if (Session["CurrentUser"] == null)
			{
				Session["CurrentUser"] = this.User.Identity.Name;
			}
			// Blank input or input that failed validation is ignored without a message.
			if (this.addressTextBox.Text.Trim() != "" && emailValidate.IsValid == true)
			{
				try
				{
					// The login name is only the fallback here. NeverBlockAddressAction writes to
					// Session["CurrentUser"], which was just ensured above.
					addressAction.AddAddress(this.User.Identity.Name, addressTextBox.Text, Session);
				}
				catch(Exception ex)
				{
					Session["errorMessage"]= ex.Message;
					Response.Redirect("Error.aspx");
					return;
				}
				// The list is reloaded only after a successful add, because the error path returns
				// first.
				LoadNeverBlockListBox();
			}
		}
	}
}
