/*
 * Lets the signed-in user list, add and remove alternate addresses for their own account.
 * Page_Load fills the list box through LoadEmailListBox on the first request and points the
 * validator at the alternate action's pattern on every request. The add button hands the typed
 * address to AlternateAddressAction, which asks the data source to send a confirmation mail. The
 * remove button deletes each selected alias directly through the data source. After any change the
 * list is reloaded. Any data-source failure stores its message in Session["errorMessage"] and
 * redirects to Error.aspx.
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
	/// Summary description for Address.
	/// </summary>
	public class Address : MMPage
	{
		protected System.Web.UI.WebControls.ListBox emailListBox;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.HyperLink changePWHyperlink;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.HyperLink logOutHyperlink2;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.RegularExpressionValidator emailValidate;
		protected System.Web.UI.WebControls.TextBox addressTextBox;
		protected System.Web.UI.WebControls.Label messageLabel;
		protected System.Web.UI.WebControls.Label exampleLabel;
		protected System.Web.UI.WebControls.Button addButton;
		protected System.Web.UI.WebControls.Button removeButton;

	public Address()
		{
		}
		private void LoadEmailListBox()
		{
			
			try
			{
				// The list is cleared first so that reloading after an add or remove never shows
				// stale or duplicate entries.
				emailListBox.Items.Clear();
				DataSource source = DataSource.GetDataSource(Session);

				MMWebInterface.SpamAlias[] aliases = source.GetAlternateAddresses(this.User.Identity.Name);
				if (aliases != null)
				{
					for (int i=0; i< aliases.Length; i++)
					{
						emailListBox.Items.Add(new ListItem(aliases[i].m_alias, aliases[i].m_isPrimary.ToString() + "_" + aliases[i].m_alias));					
					}
				}
			}
			catch(Exception e)
			{
				Session["errorMessage"]= e.Message;
				Response.Redirect("Error.aspx");
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				MMPage.SetLogoutLink(logoutHyperlink);
				LoadEmailListBox();
				removeButton.Attributes["OnClick"] = "return OnRemove();";
				// The browser confirm dialog returns false on cancel, which stops the postback, so
				// AddAddress never runs and no confirmation mail is requested.
				addButton.Attributes["OnClick"] = "if (!window.confirm('Before adding this address, MailMarshal will send an email to this new address for confirmation.')) return false;";
			}

			// Code "2" selects AlternateAddressAction. This runs on postbacks too, so the
			// validator already holds this pattern and message when validation runs ahead of the
			// button handlers.
			AddressAction action = AddressAction.ChooseAction("2");
			emailValidate.ValidationExpression = action.ValidationExpression();
			emailValidate.Text = action.ValidationMessage();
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
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void removeButton_Click(object sender, System.EventArgs e)
		{
			try 
			{
				DataSource source = DataSource.GetDataSource(Session);
				for (int i=0; i < this.emailListBox.Items.Count; i++)
				{
					if (emailListBox.Items[i].Selected == true)
					{
						// Deletion goes by item text, so each selected alias is removed from the
						// signed-in user's account and not from Session["CurrentUser"].
						source.DeleteAlias(this.User.Identity.Name, emailListBox.Items[i].Text);
					}
				}
				LoadEmailListBox();
			}
			catch(System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch(Exception ex)
			{
				Session["errorMessage"]= ex.Message;
				Response.Redirect("Error.aspx");
			}
			
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			AddressAction action = AddressAction.ChooseAction("2");
			emailValidate.ValidationExpression = action.ValidationExpression();
			emailValidate.Text = action.ValidationMessage();
			// The shared session key is seeded with the login name when it is empty.
			// AlternateAddressAction itself works from the user argument.
			if (Session["CurrentUser"] == null)
			{
				Session["CurrentUser"] = this.User.Identity.Name;
			}
			// A blank or whitespace-only entry, or one the validator rejected, is ignored without
			// a message.
			if (this.addressTextBox.Text.Trim() != "" && emailValidate.IsValid)
			{
				try
				{
					action.AddAddress(this.User.Identity.Name, addressTextBox.Text, Session);
				}
				catch(Exception ex)
				{
					Session["errorMessage"]= ex.Message;
					Response.Redirect("Error.aspx");
					// Returning skips the list reload once the request is being redirected.
					return;
				}
				LoadEmailListBox();
			}
		}
		
	}
}
