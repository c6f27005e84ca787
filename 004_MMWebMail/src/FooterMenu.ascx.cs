/*
 * Footer menu user control that links to the site's main pages. It shows the current page as plain
 * text instead of a link. On load it sets the logout link and takes the change-password text from
 * Application["passwordLink"]. Under Windows authentication it hides the change-password link. It
 * then calls selectPage with the Pageid value. Pageid has to be assigned before the control's Load
 * event, or every link stays a hyperlink.
 */
namespace MMWebMail
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for FooterMenu.
	/// </summary>
	public class FooterMenu : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.HyperLink homeHyperlink;
		protected System.Web.UI.WebControls.HyperLink reviewHyperlink;
		protected System.Web.UI.WebControls.HyperLink allowHyperlink;
		protected System.Web.UI.WebControls.HyperLink blockHyperlink;
		protected System.Web.UI.WebControls.HyperLink alternateHyperlink;
		protected System.Web.UI.WebControls.HyperLink delegateHyperlink;
		protected System.Web.UI.WebControls.HyperLink changePWHyperlink;
		protected System.Web.UI.WebControls.HyperLink logOutHyperlink2;
		protected System.Web.UI.WebControls.Label homeLabel;
		protected System.Web.UI.WebControls.Label reviewLabel;
		protected System.Web.UI.WebControls.Label allowLabel;
		protected System.Web.UI.WebControls.Label blockLabel;
		protected System.Web.UI.WebControls.Label alternateLabel;
		protected System.Web.UI.WebControls.Label delegateLabel;
		protected System.Web.UI.WebControls.Label changePWLabel;
        protected System.Web.UI.WebControls.Label Label3;
		/// <summary>
		/// Key of the page hosting the footer, matched against the cases in selectPage.
		/// </summary>
		private string pageid;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.WebControls.Label Label9;
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label Label2;
		/// <summary>
		/// Set in HideOrShowLogOut on every load from the page user's identity.
		/// </summary>
		private bool windowsAuthentication;

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.HideOrShowLogOut();
			this.changePWHyperlink.Text=(string)this.Application["passwordLink"];
			this.changePWLabel.Text=(string)this.Application["passwordLink"];
			selectPage();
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		public string Pageid
		{
			get
			{
				return pageid;
			}

			set
			{
				this.pageid = value;
			}
		}

		/// <summary>
		/// Swaps the hyperlink for its label for the page matching pageid. A null or unmatched
		/// pageid leaves all hyperlinks visible, since no case applies.
		/// </summary>
		public void selectPage()
		{
			switch (this.pageid)
			{
				case "home":
					this.homeHyperlink.Visible=false;
					this.homeLabel.Visible=true;
					break;
				case "review":
					this.reviewHyperlink.Visible=false;
					this.reviewLabel.Visible=true;
					break;
				case "allow":
					this.allowHyperlink.Visible=false;
					this.allowLabel.Visible=true;
					break;
				case "block":
					this.blockHyperlink.Visible=false;
					this.blockLabel.Visible=true;
					break;
				case "alternate":
					this.alternateHyperlink.Visible=false;
					this.alternateLabel.Visible=true;
					break;
				case "delegate":
					this.delegateHyperlink.Visible=false;
					this.delegateLabel.Visible=true;
					break;
				case "changePW":
					this.changePWHyperlink.Visible=false;
					this.changePWLabel.Visible=true;
					break;
			}
		}

		/// <summary>
		/// Windows accounts do not change passwords through this site, so both the link and its
		/// Label3 separator are hidden.
		/// </summary>
		private void HideOrShowLogOut()
		{
			MMPage.SetLogoutLink(this.logOutHyperlink2);
			windowsAuthentication=Authenticator.IsWindowsAuthentication(this.Page.User.Identity);
			//If logged in via windows hide the change password link
			if(windowsAuthentication)
			{
				this.changePWHyperlink.Visible = false;
				this.Label3.Visible=false;
			}
		
		}
	}
}
