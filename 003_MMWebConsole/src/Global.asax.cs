/*
 * Hooks the application lifetime. The MMWebInterface layer is initialized when the application
 * starts and terminated when it ends, and any unhandled error leaves its innermost exception
 * message in a LastError cookie.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;

namespace MMWebConsole
{
	public class Global : System.Web.HttpApplication
	{
	
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	

		protected void Application_Start(Object sender, EventArgs e)
		{
			MMWebInterface.InitInterface.minitialize();
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
			HttpCookie lastErrorCookie = new HttpCookie("LastError");
			// The cookie expires 30 minutes after the error, computed from the server's local
			// time.
			lastErrorCookie.Expires = DateTime.Now.AddMinutes(30);
			// GetBaseException gives the innermost exception, so wrapper exceptions do not hide
			// the underlying message.
			lastErrorCookie.Value = Server.GetLastError().GetBaseException().Message;
			Response.Cookies.Add(lastErrorCookie);
		}
		protected void Session_End(Object sender, EventArgs e)
		{
		}

		protected void Application_End(Object sender, EventArgs e)
		{
			MMWebInterface.InitInterface.mterminate();
		}
			
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
