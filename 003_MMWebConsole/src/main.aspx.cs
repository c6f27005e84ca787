using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Configuration;
using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// This page is sent to the browser to setup frames and link other pages.
	/// </summary>
	public class Main : System.Web.UI.Page
	{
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			// This runs before any authentication work, so an unconfigured site goes to
			// NotConfigured.aspx first.
			MMPage.ConfirmSiteConfigured(Server);

			int authMode = Convert.ToInt16(ConfigurationSettings.AppSettings.Get("authMode"));
			// Only Windows authentication (mode 1) with an authenticated user is validated here,
			// using empty credentials. On failure, Mode=1 marks the error as expected and the
			// message is URL-encoded for the query string.
			if(authMode == 1 && this.User.Identity.IsAuthenticated)
			{
				MMConsoleLogin consoleLogin = new MMConsoleLogin("","");
				string outMsg = null;
				if(!consoleLogin.Validate(ref outMsg))
				{
					Response.Redirect("Error.aspx?Mode=1&Msg=" + HttpUtility.UrlEncode(outMsg), true);
				}
			}
		}
	}
}
