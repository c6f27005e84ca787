using System;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for Top.
	/// </summary>
	public class Top : MMWebConsole.MMPage
	{
		protected string m_statusImage = "images/th_welcome.gif";
		protected string m_statusText = "Welcome to MailMarshal Web Console";

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The welcome text and image stay unless the session holds a status. Text and image
			// are checked separately, so either can be replaced alone.
			if (GetFromSession(SessionVariables.svCurrentStatus, false) != null)
			{
				m_statusText = GetFromSession(SessionVariables.svCurrentStatus).ToString();
			}
			
			if (GetFromSession(SessionVariables.svCurrentStatusImage, false) != null)
			{
				m_statusImage = GetFromSession(SessionVariables.svCurrentStatusImage).ToString();
			}
		}

		protected override void OnInit(EventArgs e)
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
	}
}
