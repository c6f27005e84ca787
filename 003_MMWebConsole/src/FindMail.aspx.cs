/*
 * Serves the search form in two passes. When the form posts back with hidMode, the criteria from
 * the FindMailOptions control are packed with its flag fields into a ConsoleSearchParams. That
 * object is stored in the session, and the browser is sent to FindMailResults.aspx, which reads it
 * back. Otherwise the form is prepared: classifications are fetched once and cached in the
 * session, and the last saved search, or a blank one, is shown scoped to the current folder.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MMWebConsole.Modules;
using MMWebInterface;

namespace MMWebConsole
{
	public class FindMail : MMPage
	{
		protected FindMailOptions	modFindOptions = new FindMailOptions();
		private MMConsoleMails		m_findMails = null;
		protected Hashtable			m_classifications = null;

		public FindMail()
		{
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			m_findMails = new MMConsoleMails(Session);

			modFindOptions.Visible = true;

			// Any posted hidMode value, zero included, counts as a submitted search, because only
			// its presence is tested.
			if (Request.Form["hidMode"] != null)
			{
				// Display search results
				MessageSearchParams searchParams = new MessageSearchParams();
				modFindOptions.GetSearchOptions(ref searchParams);
				ConsoleSearchParams lclSearchParams = new ConsoleSearchParams();
				lclSearchParams.SearchParams		= searchParams;
				lclSearchParams.MsgArrivalFlag		= modFindOptions.m_msgArrivalFlag;
				lclSearchParams.MsgAddressFlag		= modFindOptions.m_msgAddressFlag;
				lclSearchParams.MsgSizeFlag			= modFindOptions.m_msgSizeFlag;
				lclSearchParams.MsgAddressTo		= modFindOptions.m_msgAddressTo;
				lclSearchParams.MsgAddressFrom		= modFindOptions.m_msgAddressFrom;
				lclSearchParams.MsgBlankSubject		= modFindOptions.m_msgBlankSubject;
				AddToSession(SessionVariables.svSearchParams, lclSearchParams);
				// A missing 'from' is only logged to an attached debugger, and the redirect still
				// goes ahead with an empty from value.
				if (Request.Form["from"] == null)
				{
					System.Diagnostics.Debugger.Log(1, "", "FindMail when showing results has got an empty 'from' param");
				}
				Response.Redirect("FindMailResults.aspx?from=" + Request.Form["from"]);
				return;
			}
			m_classifications = (Hashtable)GetFromSession(SessionVariables.svClassifications, false);
			if (m_classifications == null)
			{
				m_classifications = m_findMails.GetClassifications();
				AddToSession(SessionVariables.svClassifications, m_classifications);
			}
			modFindOptions.m_classifications = m_classifications;
			ConsoleSearchParams l_SearchParams = new ConsoleSearchParams();
			if( GetFromSession(SessionVariables.svSearchParams, false) != null )
			{
				l_SearchParams = (ConsoleSearchParams)GetFromSession(SessionVariables.svSearchParams);
			}
			// The cast needs an int stored under svCurrentFolder, as FolderContents and History
			// store it. A restored search is therefore re-scoped to the folder last opened, not
			// the one saved with it.
			l_SearchParams.SearchParams.m_folderId = (int)GetFromSession(SessionVariables.svCurrentFolder);
			if( Request.QueryString["from"] != null )
			{
				// from=2 switches the search to history items and any other value clears that
				// flag. With no from parameter the saved flag is left as it was.
				l_SearchParams.SearchParams.m_searchHistory = (Request.QueryString["from"] == "2");
			}
			modFindOptions.SearchParams = l_SearchParams;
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
	}
}
