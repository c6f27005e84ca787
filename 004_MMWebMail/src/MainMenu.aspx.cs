/*
 * Renders the main menu for a signed-in user and sends each menu choice to its page. On the first
 * request Page_Load sets up the logout link and hides the password-change controls for
 * Windows-authenticated users. It also sends the NTLM logon notice if Session_Start did not record
 * it in NTLMDone, and sets the rollover images and label texts. Every feature has a LinkButton and
 * an ImageButton whose Click handlers redirect to the same page, so every postback this page
 * handles leaves it at once.
 */
namespace MMWebMail
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Summary description for MainMenu.
	/// </summary>
	public class MainMenu : MMPage
	{
		protected System.Web.UI.WebControls.Label Label13;
		protected System.Web.UI.WebControls.Label Label14;
		protected System.Web.UI.WebControls.Label Label15;
		protected System.Web.UI.WebControls.Label Label16;
		protected System.Web.UI.WebControls.Label Label17;
		/// <summary>
		/// Each of these link buttons has an image button twin below that redirects to the same
		/// page, so change both handlers when a destination changes.
		/// </summary>
		protected System.Web.UI.WebControls.LinkButton revBlockedLinkButton;
		protected System.Web.UI.WebControls.LinkButton editSafeLinkButton;
		protected System.Web.UI.WebControls.LinkButton editBlockedLinkButton;
		protected System.Web.UI.WebControls.LinkButton addAlternateLinkButton;
		protected System.Web.UI.WebControls.LinkButton changePasswordLinkButton;
		protected System.Web.UI.WebControls.LinkButton letOtherLinkButton;
		protected System.Web.UI.WebControls.ImageButton revBlockedImageButton;
		protected System.Web.UI.WebControls.ImageButton editSafeImageButton;
		protected System.Web.UI.WebControls.ImageButton editBlockedImageButton;
		protected System.Web.UI.WebControls.ImageButton addAlternateImageButton;
		protected System.Web.UI.WebControls.ImageButton letOtherImageButton;
		protected System.Web.UI.WebControls.ImageButton changePasswordImageButton;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Label Label1;
		/// <summary>
		/// Hidden together with the two change-password buttons for Windows-authenticated users.
		/// </summary>
		protected System.Web.UI.WebControls.Label changePasswordLabel;
		protected System.Web.UI.WebControls.Label loggedOnAsLabel;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
        protected System.Web.UI.WebControls.Label versionLabel;
        protected System.Web.UI.WebControls.Image testImage;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Setup runs only on the first request because the only postbacks come from the menu
			// buttons, whose handlers redirect away.
			if (!IsPostBack)
			{
				SetLogoutLink(logoutHyperlink);
				// Windows-authenticated users get no change-password choice: its image, link and
				// label are all hidden.
				if (Authenticator.IsWindowsAuthentication(User.Identity))
				{
					changePasswordImageButton.Visible = false;
					changePasswordLinkButton.Visible = false;
					changePasswordLabel.Visible = false;

					// Session_Start sets NTLMDone only after a successful notice, so this sends it
					// again when that step was skipped or its error was ignored. Any exception
					// thrown here is not caught by this page.
					if (Session["NTLMDone"] == null)
					{
						DataSource.GetDataSource(Session).NotifyNTLMLogon(User.Identity.Name);
						Session["NTLMDone"] = true;
					}
				}

				// Each image button gets client-side handlers that swap its src to an _on image on
				// hover and back to an _off image when the pointer leaves.
				revBlockedImageButton.Attributes.Add("OnMouseOver", "src='./Images/RevBlockedMail_on.gif'");
				revBlockedImageButton.Attributes.Add("OnMouseOut", "src='./Images/RevBlockedMail_off.gif'");

				editSafeImageButton.Attributes.Add("OnMouseOver", "src='./Images/EditSafeSenders_on.gif'");
				editSafeImageButton.Attributes.Add("OnMouseOut", "src='./Images/EditSafeSenders_off.gif'");

				editBlockedImageButton.Attributes.Add("OnMouseOver", "src='./Images/EditBlockSenders_on.gif'");
				editBlockedImageButton.Attributes.Add("OnMouseOut", "src='./Images/EditBlockSenders_off.gif'");

				addAlternateImageButton.Attributes.Add("OnMouseOver", "src='./Images/AddEmail_on.gif'");
				addAlternateImageButton.Attributes.Add("OnMouseOut", "src='./Images/AddEmail_off.gif'");

				letOtherImageButton.Attributes.Add("OnMouseOver", "src='./Images/LetUser_on.gif'");
				letOtherImageButton.Attributes.Add("OnMouseOut", "src='./Images/LetUser_off.gif'");

				changePasswordImageButton.Attributes.Add("OnMouseOver", "src='./Images/ChangePsswd_on.gif'");
				changePasswordImageButton.Attributes.Add("OnMouseOut", "src='./Images/ChangePsswd_off.gif'");

				// Uses the title stored by Application_Start. If that entry is absent, the null is
				// concatenated as empty text.
				changePasswordLinkButton.Text = "Change my " + Application["appTitle"] + " password";

				loggedOnAsLabel.Text = "Welcome " + User.Identity.Name;
                versionLabel.Text = "Version: BrimeMex 2006";
            }
        }

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit so the Load and Click handlers are
		/// attached before the page raises those events.
		/// </summary>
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
			this.revBlockedLinkButton.Click += new System.EventHandler(this.revBlockedLinkButton_Click);
			this.editSafeLinkButton.Click += new System.EventHandler(this.editSafeLinkButton_Click);
			this.editBlockedLinkButton.Click += new System.EventHandler(this.editBlockedLinkButton_Click);
			this.addAlternateLinkButton.Click += new System.EventHandler(this.addAlternateLinkButton_Click);
			this.changePasswordLinkButton.Click += new System.EventHandler(this.changePasswordLinkButton_Click);
			this.letOtherLinkButton.Click += new System.EventHandler(this.letOtherLinkButton_Click);
			this.revBlockedImageButton.Click += new System.Web.UI.ImageClickEventHandler(this.revBlockedImageButton_Click);
			this.editSafeImageButton.Click += new System.Web.UI.ImageClickEventHandler(this.editSafeImageButton_Click);
			this.editBlockedImageButton.Click += new System.Web.UI.ImageClickEventHandler(this.editBlockedImageButton_Click);
			this.addAlternateImageButton.Click += new System.Web.UI.ImageClickEventHandler(this.addAlternateImageButton_Click);
			this.letOtherImageButton.Click += new System.Web.UI.ImageClickEventHandler(this.letOtherImageButton_Click);
			this.changePasswordImageButton.Click += new System.Web.UI.ImageClickEventHandler(this.changePasswordImageButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region page navigations
		/// <summary>
		/// The six link-button handlers and the six image-button handlers map pairwise to the same
		/// six pages.
		/// </summary>
		private void revBlockedLinkButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("blocked.aspx");
		}

		private void editSafeLinkButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("allowlist.aspx");
		}

		private void editBlockedLinkButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("blocklist.aspx");
		}

		private void addAlternateLinkButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("address.aspx");
		}

		private void letOtherLinkButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("delegate.aspx");
		}

		private void changePasswordLinkButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("password.aspx");
		}

		/// <summary>
		/// Image-button versions of the handlers above. The click point carried in
		/// ImageClickEventArgs is not used.
		/// </summary>
		private void revBlockedImageButton_Click(object sender, ImageClickEventArgs e)
		{
			Response.Redirect("blocked.aspx");
		}

		private void editSafeImageButton_Click(object sender, ImageClickEventArgs e)
		{
			Response.Redirect("allowlist.aspx");
		}

		private void editBlockedImageButton_Click(object sender, ImageClickEventArgs e)
		{
			Response.Redirect("blocklist.aspx");
		}

		private void addAlternateImageButton_Click(object sender, ImageClickEventArgs e)
		{
			Response.Redirect("address.aspx");
		}

		private void letOtherImageButton_Click(object sender, ImageClickEventArgs e)
		{
			Response.Redirect("delegate.aspx");
		}

		private void changePasswordImageButton_Click(object sender, ImageClickEventArgs e)
		{
			Response.Redirect("password.aspx");
		}
		#endregion
	}
}
