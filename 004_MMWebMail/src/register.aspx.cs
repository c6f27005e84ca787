/*
 * Asks for an email address, has DataSource send a new password to it, then moves to Register2. An
 * invalid address keeps the user on the page with failedLabel shown. Any exception stores its
 * message in the session's errorMessage and redirects to Error.aspx.
 */
namespace MMWebMail
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Summary description for register.
	/// </summary>
	public class Register : MMPage
	{
		protected System.Web.UI.WebControls.Button submitButton;
		protected System.Web.UI.WebControls.TextBox emailTextBox;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.Image loginSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink loginHyperlink;
		protected System.Web.UI.WebControls.Label failedLabel;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Names submitButton as the postback event target, so a post with no other target is
			// treated as its click.
			RegisterHiddenField("__EVENTTARGET", "submitButton");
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
			this.submitButton.Click += new System.EventHandler(this.submitButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void submitButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!Authenticator.ValidateEmailAddress(emailTextBox.Text))
				{
					failedLabel.Text = "Please enter a valid email address.";
					failedLabel.Visible = true;
					return;
				}
				DataSource.GetDataSource(Session).SendNewPassword(emailTextBox.Text.ToLower());
			}
			catch (Exception x)
			{
				Session["errorMessage"] = x.Message;
				Response.Redirect("Error.aspx");
				return;
			}
			// Kept after the try so the catch, which turns every exception into the error page,
			// cannot handle anything this redirect throws.
			Response.Redirect("Register2.aspx");
		}
	}
}
