using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using MMWebConsole;
using MMWebInterface;


namespace MMWebConsole
{
	/// <summary>
	/// Summary description for error.
	/// </summary>
	public class Error : System.Web.UI.Page
	{

		private void Page_Load(object sender, System.EventArgs e)
		{

			// The message is taken from the Msg query value first, then from the session, then
			// from the "LastError" cookie. The session read passes false, so a missing entry does
			// not redirect to login.
			if (Request.QueryString["Msg"] != null)
			{
				m_errMsg = Request.QueryString["Msg"].ToString();
			}
			else
			{
				m_errMsg = MMWebConsole.MMPage.GetFromSession(Session, Response, SessionVariables.svCurrentError, false) as string;  //Don't abort if not found for this case
			}

			// Any Mode value, including an empty one, marks the error as expected.
			if (Request.QueryString["Mode"] != null)
			{
				m_unexpected = false;
			}

			//If we still don't have an error message then get it from the cookie
			if(m_errMsg == null)
			{
				try
				{
					// A missing cookie gives a null reference, and the exception is swallowed, so
					// m_errMsg stays null.
					HttpCookie errCookie = Request.Cookies["LastError"];
					m_errMsg = errCookie.Value;
					System.Diagnostics.Trace.WriteLine("Error: " + m_errMsg);
				}
				catch (Exception)
				{
					// ignore for testing
				}	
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		protected string	m_errMsg = "";
		protected bool		m_unexpected = true;
	}
}
