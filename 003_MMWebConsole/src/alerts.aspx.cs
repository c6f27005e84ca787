using System;
using System.Collections;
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
	/// Summary description for notification.
	/// </summary>
	public class Alerts : MMPage
	{
		protected System.Web.UI.WebControls.DataGrid dgAlerts;

		private MMConsoleAlerts	m_alerts = null; 
		protected string m_nodeDescription = "Alert History";
		protected ArrayList m_ALAlerts = new ArrayList();
		protected int	m_Rows = 0;
		protected Boolean m_active = false;

		//Sorting
		protected string m_SortExpression = string.Empty;
		protected bool m_SortAscending = true;
		

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The sort state comes from hidden form fields. A missing expression defaults to
			// "Time", and a missing direction means descending. A direction value other than true
			// or false throws.
			m_SortExpression = Request.Form["hidSortExpression"] == null ? "Time" : Request.Form["hidSortExpression"];
			m_SortAscending = Request.Form["hidSortAscending"] != null && Convert.ToBoolean(Request.Form["hidSortAscending"]);

			m_alerts = new MMConsoleAlerts(Session);
			m_ALAlerts = m_alerts.GetAllAlerts(false);

			// if no mail folders that means some kind of error occurred, so bail out back to errors page
			if (m_ALAlerts.Count == 0 && m_alerts.ErrorMsg.Length > 0)
			{
				// assign error message location to session state and goto errors page
				AddToSession(SessionVariables.svCurrentError, m_alerts.ErrorMsg);
				// Server.Transfer ends the request, so InitGrid is not reached after an error.
				Server.Transfer("Error.aspx");				
			}
			
			InitGrid();
		}

		private void InitGrid()
		{
			ArrayList extData = new ArrayList();
			// The alerts must be wrapped before sorting, because AlertComparer casts each item to
			// MMAlertEX.
			MakeAlertsEX(ref extData);
			m_ALAlerts = extData;
			dgAlerts.PageSize = MMPage.m_pageSize;
			dgAlerts.DataSource = m_ALAlerts;

			if (m_ALAlerts.Count <= dgAlerts.PageSize)
			{
				dgAlerts.AllowPaging = false;
			}

			if (m_ALAlerts.Count > 0)
			{
				//general sort
				m_ALAlerts.Sort( new AlertComparer("Time", false) );

				// sorting subset
				// current page setting does not work on initial case, needs it according to spec 
				if (m_SortExpression != null && m_SortExpression.Length > 0)
				{
					int fromIdx = dgAlerts.CurrentPageIndex * dgAlerts.PageSize;
					int toIdx = Math.Min(fromIdx + dgAlerts.PageSize, m_ALAlerts.Count);	
	                
					//subset sort
					m_ALAlerts.Sort(fromIdx, toIdx - fromIdx, new AlertComparer(m_SortExpression, m_SortAscending) );
				}

				dgAlerts.DataBind();
				m_Rows = dgAlerts.Items.Count;
			}
			else
			{
				//special case, creating a "No Items" row in the grid
				m_Rows = 0;

				m_ALAlerts = new ArrayList();
				// The placeholder is a bare MMAlert that is never sorted. m_Rows stays 0 so the
				// page can tell it from real data.
				MMAlert dummy = new MMAlert();
				m_ALAlerts.Add(dummy);

				dgAlerts.DataSource = m_ALAlerts;
				dgAlerts.DataBind();
			}
		}

		private void MakeAlertsEX(ref ArrayList extData)
		{
			for (int index = 0; index < m_ALAlerts.Count; index++)
			{
				MMAlertEX alertEx = m_ALAlerts[index] as MMAlertEX;
				extData.Add(alertEx != null ? alertEx : new MMAlertEX((MMAlert) m_ALAlerts[index]));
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
			this.dgAlerts.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgAlerts_PageIndexChanged);
			this.dgAlerts.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.dgAlerts_SortCommand);

		}
		#endregion

		private void dgAlerts_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			dgAlerts.CurrentPageIndex = e.NewPageIndex;
			InitGrid();
		}

		private void dgAlerts_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// Clicking the same column flips the direction, and a new column starts ascending.
			if (m_SortExpression == e.SortExpression)
			{
				m_SortAscending = !m_SortAscending;
			}
			else
			{
				m_SortExpression = e.SortExpression;
				m_SortAscending = true;
			}
			InitGrid();
		}

		class AlertComparer : IComparer
		{
			public string			SortExpression;
			public bool             SortAscending;

			public AlertComparer(string sortExpression,
				bool sortAscending)
			{
				SortExpression = sortExpression;
				SortAscending = sortAscending;
			}
			
			public int Compare(Object x, Object y)
			{
				MMAlertEX first = (MMAlertEX)x;
				MMAlertEX second = (MMAlertEX)y;
				bool ascending = SortAscending;
				int comparison = 0;

				// Performed this way to make it more flexible when we add more columns to sort on
				switch (SortExpression)
				{
					case "Type" : comparison = first.AlertTypeString.CompareTo(second.AlertTypeString); break;
					case "Server" : comparison = first.ServerNode.CompareTo(second.ServerNode); break;
					case "ServiceName" : comparison = first.Source.CompareTo(second.Source); break;
					case "Time" : comparison = first.Triggered.CompareTo(second.Triggered); break;
					case "Description" : comparison = first.Description.CompareTo(second.Description); break;
					// An unknown expression throws. Every compared string field must be non-null,
					// because CompareTo is called on the first item's value.
					default : throw new ApplicationException("Unexpected SortExpression: " + SortExpression);
				}

				return ascending ? comparison : -comparison;
			}
		}
	}
}
