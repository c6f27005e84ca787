/*
 * Lets a signed-in user change their password through DataSource.ChangePassword, showing each
 * outcome in messageLabel.
 */
namespace MMWebMail
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Summary description for Default.
	/// </summary>
	public class password : MMPage
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label messageLabel;
		protected System.Web.UI.WebControls.TextBox oldPWTextBox;
		protected System.Web.UI.WebControls.TextBox confirmNewTextBox;
		protected System.Web.UI.WebControls.TextBox newPWTextBox;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.Button changeButton;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			SetLogoutLink(logoutHyperlink);
			// Names changeButton as the postback event target in a hidden field. A post that
			// carries no other target, such as one sent by pressing Enter, is then handled as its
			// click.
			RegisterHiddenField("__EVENTTARGET", "changeButton");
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
			this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void changeButton_Click(object sender, System.EventArgs e)
		{
			// Made visible first so each of the outcomes below shows its text.
			messageLabel.Visible = true;
			if (confirmNewTextBox.Text != newPWTextBox.Text)
			{
				messageLabel.Text = "Confirmation password does not match new password. Please re-enter new password.";
				return;
			}

			// The match is checked first, so this test on the confirmation also covers the new
			// password. Text made only of spaces counts as blank.
			if (confirmNewTextBox.Text.Trim() == "")
			{
				messageLabel.Text = "New password is blank. Please re-enter new password.";
				return;
			}

			try
			{
				// The old password is not checked here. A rejection arrives as an exception, and
				// its message is shown as is.
				DataSource.GetDataSource(Session).ChangePassword(User.Identity.Name, oldPWTextBox.Text, newPWTextBox.Text);
				messageLabel.Text = "Password was successfully changed.";
			}
			catch (Exception x)
			{
				messageLabel.Text = x.Message;
			}
		}
	}
}
