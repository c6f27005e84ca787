/*
 * Popup form that adds an address through an AddressAction chosen from the "action" query value,
 * or replaces an existing one when opened for editing. The first load picks the action and keeps
 * it in Session["AddressAction"]. It also moves any Session["AddressToEdit"] into
 * Session["AddressToDelete"]. The postback validates the input, adds the new address and deletes
 * the old one when it changed. Every outcome answers with script that redirects or reloads the
 * opener window and closes the popup.
 */
using System;
using System.Security;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace MMWebMail
{
	/// <summary>
	/// Summary description for EditAddr.
	/// </summary>
	public class EditAddress : MMPage
	{
		protected System.Web.UI.WebControls.TextBox addressTextBox;
		protected System.Web.UI.WebControls.Label messageLabel;
		protected System.Web.UI.WebControls.RegularExpressionValidator emailValidate;
		protected System.Web.UI.WebControls.Button submitButton;
		
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{				
				if (Session["CurrentUser"]==null)
				{
					Session["CurrentUser"]=User.Identity.Name;
				}
				// Stored in Session because handleSubmit, running on the postback, reads the
				// action back from there rather than from the query string.
				AddressAction aa=AddressAction.ChooseAction(Request.QueryString["action"]);
				Session["AddressAction"]=aa;
				messageLabel.Text=aa.MessageText((string)Session["CurrentUser"]);
				this.emailValidate.ValidationExpression=aa.ValidationExpression();
				this.emailValidate.Text=aa.ValidationMessage();
				if(aa.RequiresEmailMessage())
				{
					// When the user declines the confirm dialog, the inline script returns false
					// and the submit is cancelled.
					this.submitButton.Attributes["OnClick"]="if (!window.confirm('Before adding this address, MailMarshal will send an email to this new address for confirmation.')) return false;";
				}
				CheckIfEditing();
			}
			else
				handleSubmit();
		}

		/// <summary>
		/// Clears AddressToEdit after copying it, so a later popup opened for a plain add starts
		/// empty. An empty AddressToDelete marks the add-only case.
		/// </summary>
		private void CheckIfEditing()
		{
			if(Session["AddressToEdit"]!=null)
			{
				addressTextBox.Text=Session["AddressToEdit"].ToString();
				Session["AddressToDelete"]=Session["AddressToEdit"].ToString();
				Session["AddressToEdit"]=null;
			}
			else
				Session["AddressToDelete"]="";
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		/// <summary>
		/// A missing AddressAction means the session expired before the submit arrived.
		/// </summary>
		private void handleSubmit()
		{     
			if(Session["AddressAction"]==null)
			{
				Session["errorMessage"]="Your session was inactive for too long. It has timed out. A new session has begun. Please carry on.";
				Response.Write( "<script language='javascript'>window.opener.location='Error.aspx';window.close();</script>");
				return;
			}
			if (Session["CurrentUser"]==null)
			{
				Session["CurrentUser"]=User.Identity.Name;
			}
            // handleSubmit runs inside Page_Load, and ASP.NET validates a postback only after
            // Load, so the validator is run explicitly before IsValid is read.
            emailValidate.Validate();
            if(addressTextBox.Text.Trim()=="" || !emailValidate.IsValid)
                return;
			try
			{
                ((AddressAction)Session["AddressAction"]).AddAddress(User.Identity.Name,addressTextBox.Text,Session);
				// The new address is added before the old one is deleted. If AddAddress throws,
				// the old entry is kept. The old entry is deleted only when editing and the text
				// actually changed.
				if(((string)Session["AddressToDelete"])!="")
				{
					string tempAddress=((string)Session["AddressToDelete"]);
					if(!tempAddress.Equals(addressTextBox.Text))
					{
						((AddressAction)Session["AddressAction"]).DeleteAddress(User.Identity.Name,(string)Session["AddressToDelete"],Session);
					}
				}
			}
			catch(Exception err)
			{
				Session["errorMessage"]=err.Message;
				Response.Write( "<script language='javascript'>window.opener.location='Error.aspx';window.close();</script>");
				return;
			}
			// Reassigning the opener's location to itself reloads that page, so its list shows the
			// change before the popup closes.
			Response.Write( "<script language='javascript'>window.opener.location=window.opener.location;window.close();</script>");
		}
	}
}
