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
	/// Summary description for Error.
	/// </summary>
	public class Error : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.HyperLink changePWHyperlink;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.HyperLink logOutHyperlink2;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.Label messageProperties;
		protected System.Web.UI.WebControls.Label errorMessageLabel;

		/// <summary>
		/// Shows the message left by the failing page, then clears it so a later visit does not
		/// repeat it. With no message stored, the label keeps its markup text.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// This page derives from Page, not MMPage, so the logout link is set through the
			// class.
			MMPage.SetLogoutLink(logoutHyperlink);
			// Put user code to initialize the page here
			if(Session["errorMessage"]!=null)
			{
				errorMessageLabel.Text=(string)Session["errorMessage"];
			}
			Session["errorMessage"]=null;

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
	}
}
