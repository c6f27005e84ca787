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
	/// Summary description for parameters.
	/// </summary>
	public class parameters : MMPage
	{
		protected System.Web.UI.WebControls.Image logoutSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink logoutHyperlink;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.Label detailsLabel;

		/// <summary>
		/// The first assignment replaces the label text and the later ones append to it. It is
		/// rebuilt on every request, including postbacks, and shows the identity name, whether it
		/// is authenticated, and the authentication type.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			detailsLabel.Text="<b>User:</b> "+User.Identity.Name+"<br>";
			detailsLabel.Text+="<b>Authenticated:</b> "+User.Identity.IsAuthenticated+"<br>";
			detailsLabel.Text+="<b>Authentication Type:</b> "+User.Identity.AuthenticationType+"<br>";
			if(!IsPostBack)
			{
				SetLogoutLink(logoutHyperlink);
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

	}
}
