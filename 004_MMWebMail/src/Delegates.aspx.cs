/*
 * Shows and maintains the signed-in user's delegate list. The list box is filled from the
 * session's DataSource for User.Identity.Name. Entries are removed in place, added through the
 * AddressAction returned by ChooseAction("4"), and edited in the EditAddress popup. Each
 * successful change reloads the list through LoadDelegateListBox. Failures store their message in
 * Session["errorMessage"] and redirect to Error.aspx, which shows that message and clears it.
 * Editing passes the chosen entry to the popup through Session["AddressToEdit"].
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using MMWebMail;



namespace MMWebMail
{
	/// <summary>
	/// Summary description for Delegates.
	/// </summary>
	public class Delegates : MMPage
	{

		/// <summary>
		/// delegateList holds one entry per delegate string, and emailValidate checks
		/// addressTextBox against whatever expression the chosen AddressAction supplies.
		/// </summary>
		protected System.Web.UI.WebControls.ListBox delegateList;
		protected System.Web.UI.WebControls.Button removeDelegate;
		protected System.Web.UI.WebControls.Button editDelegate;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.HyperLink changePWHyperlink;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.HyperLink logOutHyperlink2;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.Label messageLabel;
		protected System.Web.UI.WebControls.Label exampleLabel;
		protected System.Web.UI.WebControls.Button addButton;
		protected System.Web.UI.WebControls.TextBox addressTextBox;
		protected System.Web.UI.WebControls.RegularExpressionValidator emailValidate;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected bool winauth;
		/// <summary>
		/// Rebuilds the list from scratch: it clears the items, fetches the delegates for
		/// User.Identity.Name and binds the string array. Binding a plain string array makes each
		/// item's Text and Value the same address, so removal by Text and editing by SelectedValue
		/// see the same string.
		/// </summary>
		private void LoadDelegateListBox()
		{
			try
			{
				delegateList.Items.Clear();
				DataSource dataSource=DataSource.GetDataSource(Session);
				string[] delegates=dataSource.GetDelegates(User.Identity.Name);
				delegateList.DataSource=delegates;
				delegateList.DataBind();
			}
			catch(Exception e)
			{
				Session["errorMessage"]=e.Message;
				Response.Redirect("Error.aspx");
				return;
			}
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if(!IsPostBack)
			{
				SetLogoutLink(logoutHyperlink);
				LoadDelegateListBox();
				// A client-side OnClick returns a boolean, and when it returns false the browser
				// cancels the postback, so the server handler never runs.
				this.removeDelegate.Attributes["OnClick"]="return OnRemove();";
                this.editDelegate.Attributes["OnClick"]= "return CheckForOneSelected();";


			}
            // This runs on every request, postbacks included, so the validator already carries the
            // action's expression and message when validation runs during postback event handling.
            AddressAction aa=AddressAction.ChooseAction("4");
            this.emailValidate.ValidationExpression=aa.ValidationExpression();
            this.emailValidate.Text=aa.ValidationMessage();
			if(Authenticator.IsWindowsAuthentication(User.Identity))
			{
				messageLabel.Text = "User Name";
				exampleLabel.Text = "(domain\\username)";
			}
		}

		/// <summary>
		/// Counts the selected items rather than reading SelectedValue, which reports only the
		/// first of several. Exactly one selection opens the popup; zero, two or more show an alert
		/// instead.
		/// </summary>
		private void editDelegate_Click(object sender, System.EventArgs e)
		{
			int numSelected=0;
			foreach(ListItem item in delegateList.Items)
			{
				if(item.Selected)
					numSelected++;
			}
			if(numSelected==1)
			{
				// EditAddress reads this key on its first load, copies it into AddressToDelete and
				// clears it.
				Session["AddressToEdit"]=delegateList.SelectedValue;
				// The popup is opened by script written into the response, with action=4 so
				// EditAddress picks the same AddressAction this page uses for adding.
				Response.Write( "<script language='javascript'>window.open('EditAddress.aspx?action=4','small','left=200,top=200,width=490,height=100,toolbar=0,status=0');</script>");
			}
			else
			{
				Response.Write("<script language='javascript'>window.alert('Please select 1 item.');</script>");
				return;
			}
		}

		/// <summary>
		/// Deletes every selected entry for the current user by its text, then reloads the list so
		/// removed items disappear.
		/// </summary>
		private void removeDelegate_Click(object sender, System.EventArgs e)
		{
			try
			{

                DataSource dataSource=DataSource.GetDataSource(Session);
			
				foreach(ListItem item in delegateList.Items)
				{
					if(item.Selected)
					{
						dataSource.DeleteDelegate(User.Identity.Name,item.Text);
					}
				}
				LoadDelegateListBox();
			}
			catch(System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch(Exception err)
			{
				Session["errorMessage"]=err.Message;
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
			this.editDelegate.Click += new System.EventHandler(this.editDelegate_Click);
			this.removeDelegate.Click += new System.EventHandler(this.removeDelegate_Click);
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void addButton_Click(object sender, System.EventArgs e)
		{    
            AddressAction aa=AddressAction.ChooseAction("4");
            this.emailValidate.ValidationExpression=aa.ValidationExpression();
            this.emailValidate.Text=aa.ValidationMessage();
			// Ensures Session["CurrentUser"] is set, because AddAddress receives the whole Session
			// along with the identity name.
			if (Session["CurrentUser"]==null)
			{
				Session["CurrentUser"]=User.Identity.Name;
			}
            // Blank or whitespace-only input, or input the validator rejected, returns with the
            // list unchanged; only the validator's own text tells the user why.
            if(addressTextBox.Text.Trim()=="" || !emailValidate.IsValid)
                return;
			try
			{
                aa.AddAddress(User.Identity.Name,addressTextBox.Text,Session);
			}
			catch(Exception err)
			{
				Session["errorMessage"]=err.Message;
				Response.Redirect("Error.aspx");
				return;
			}
			// Reached only after AddAddress succeeded, so the new entry appears in the refreshed
			// list.
			LoadDelegateListBox();
		}

	}
}
