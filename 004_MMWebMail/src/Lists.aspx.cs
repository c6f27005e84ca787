/*
 * Edits the "Always Block" address list of the signed-in user or of an account they act for. The
 * account menu and a session key (CurrentUser) decide whose list is shown and changed. Each load
 * sets the address validator from the AddressAction and rebuilds a script array of the account's
 * whitelist. Add, remove and edit buttons change the list through the data source or open a popup,
 * and the list box is reloaded after each change.
 */
using System;

using System.Web;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using MMWebInterface;


namespace MMWebMail
{
	public class Lists : MMPage
	{
		protected System.Web.UI.WebControls.Button removeAlways;
		protected System.Web.UI.WebControls.Button alwaysEdit;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.DropDownList addressDropDownList;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.RegularExpressionValidator emailValidate;
		protected System.Web.UI.WebControls.TextBox addressTextBox;
		protected System.Web.UI.WebControls.Label messageLabel;
		protected System.Web.UI.WebControls.Label exampleLabel;
		protected System.Web.UI.WebControls.ListBox alwaysBlockList;
		protected System.Web.UI.WebControls.Button addAlways;
		/// <summary>
		/// Holds a script statement declaring allowlist with the account's whitelisted addresses;
		/// it is rebuilt on every request.
		/// </summary>
		protected string allowList;
		/// <summary>
		/// Supplies the validator expression and message and performs the add; the page uses
		/// nothing else of it.
		/// </summary>
		protected AddressAction addressAction = AddressAction.ChooseAction("3");
		/// <summary>
		/// load the "Always Block" text box
		/// </summary>
		private void LoadAlwaysBlockListBox()
		{
			try
			{
				if(Session["CurrentUser"]==null)
				{
					Session["CurrentUser"] = User.Identity.Name;
				}
				alwaysBlockList.Items.Clear();
				string [] aListString = DataSource.GetDataSource(Session).GetBlockedList((string)Session["CurrentUser"]);
				alwaysBlockList.DataSource=aListString;
				alwaysBlockList.DataBind();
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx");
			}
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
			this.alwaysEdit.Click += new System.EventHandler(this.alwaysEdit_Click);
			this.removeAlways.Click += new System.EventHandler(this.removeAlways_Click);
			this.addAlways.Click += new System.EventHandler(this.addNever_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Set on every request, not just the first, so the validator has its expression when
			// the postback is validated.
			emailValidate.ValidationExpression = addressAction.ValidationExpression();
			emailValidate.Text = addressAction.ValidationMessage();
			if(!IsPostBack)
			{	//first time page has been loaded
				MMPage.SetLogoutLink(logoutHyperlink);
				if(Session["CurrentUser"]== null)
				{
					Session["CurrentUser"] = User.Identity.Name;
				}
				LoadDelegatersMenu();
				LoadAlwaysBlockListBox();
				addAlways.Attributes["OnClick"]="return OnAdd();";
				removeAlways.Attributes["OnClick"]="return OnRemove();";
				alwaysEdit.Attributes["OnClick"]="return CheckForOneSelected();";
				UpdateText();		
					emailValidate.ValidationExpression = addressAction.ValidationExpression();
					emailValidate.Text = addressAction.ValidationMessage();

			}
				LoadAllowList();
		}

		private void LoadAllowList()
		{
			allowList="var allowlist = new Array(";
			string[] allows = DataSource.GetDataSource(Session).GetWhiteList((string)Session["CurrentUser"]);
			for(int i=0; i<allows.Length; i++)
			{
				// Each entry is quoted and escaped, with commas only between entries. For
				// ["x@y","z"] the result is: var allowlist = new Array( "x@y", "z" ); and an empty
				// whitelist gives: var allowlist = new Array( );
				allowList += " \"" + EncodeJsString(allows[i]) + "\"";
				if(allows.Length > (i+1))
				{
					allowList += ",";
				}
			}
			allowList += " );";		
		}

		private static string EncodeJsString(string value)
		{
			if(value == null)
			{
				return "";
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
			foreach(char c in value)
			{
				if(c < 0x20 || c > 0x7e || c == '"' || c == '\'' || c == '\\' || c == '<' || c == '>' || c == '&')
				{
					sb.Append("\\u");
					sb.Append(((int)c).ToString("x4"));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		private void LoadDelegatersMenu()
		{
			try
			{
				string[] delegaters = DataSource.GetDataSource(Session).GetDelegaters(User.Identity.Name);
				string[] list = new string[delegaters.Length + 1];
				list[0]=User.Identity.Name;
				delegaters.CopyTo(list, 1);
				addressDropDownList.DataSource= list;
				addressDropDownList.DataBind();
				if(Session["CurrentUser"]== null)
				{
					Session["CurrentUser"] = User.Identity.Name;
				}
				// Throws if the session account is not among the listed ones (the handler then goes to
				// the error page), or leaves the first one selected; the session follows the list.
				addressDropDownList.SelectedValue=(string)Session["CurrentUser"];		
				Session["CurrentUser"]=addressDropDownList.SelectedValue;
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx");
			}
		}


		private void alwaysEdit_Click(object sender, System.EventArgs e)
		{
			int count = 0;
			foreach(ListItem item in alwaysBlockList.Items)
			{
				if(item.Selected)
				{
					count++;
				}
			}
			// Editing needs exactly one selected entry. The alert script is written straight into
			// the response ahead of the page markup.
			if(count != 1)
			{
				Response.Write("<script language='javascript'>window.alert('Please select 1 item.');</script>");
				return;
			}
			// The popup reads the chosen address from the session.
			Session["AddressToEdit"] = alwaysBlockList.SelectedValue;
			Response.Write("<script language='javascript'>window.open('EditAddress.aspx?action=3','small','left=200,top=200,width=490,height=100,toolbar=0,status=0');</script>");
		}

		private void removeAlways_Click(object sender, System.EventArgs e)
		{
			if(Session["CurrentUser"]== null)
			{
				Session["CurrentUser"] = User.Identity.Name;
			}
			DataSource dataSource = DataSource.GetDataSource(Session);
			foreach(ListItem item in alwaysBlockList.Items)
			{
				if(item.Selected)
				{
					// Each selected entry's text is removed from the list of the session account,
					// and the list box is then reloaded from the data source.
					dataSource.DeleteAddressFromBlockedList((string)Session["CurrentUser"], item.Text);
				}
			}
			LoadAlwaysBlockListBox();
		}

		private void addressDropDownList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Switching accounts reloads that account's block list and the heading text.
			Session["CurrentUser"]=addressDropDownList.SelectedValue;
			LoadAlwaysBlockListBox();
			UpdateText();
		}

		private void UpdateText()
		{
			Label4.Text = "Specify email addresses that should always be blocked for " + Session["CurrentUser"] + ".";
		}


		private void addNever_Click(object sender, System.EventArgs e)
		{
			if(Session["CurrentUser"]== null)
			{
				Session["CurrentUser"] = User.Identity.Name;
			}
			// Blank input or input that fails the validator adds nothing.
			if(addressTextBox.Text.Trim()=="" || !emailValidate.IsValid)
			{
				return;
			}
			try
			{
				// AddAddress receives the login name and the session. After it succeeds, the list
				// box is reloaded so the new entry appears.
				addressAction.AddAddress( User.Identity.Name, addressTextBox.Text, Session);
			}
			catch(Exception ex)
			{
				Session["errorMessage"] = ex.Message;
				Response.Redirect("Error.aspx");
				return;
			}
			LoadAlwaysBlockListBox();
		}
	
	
	}
}
