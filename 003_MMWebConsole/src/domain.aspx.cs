// Main panel - MTA domain information
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net;
using System.Net.Sockets;
using Microsoft.Web.UI.WebControls;

using MMWebInterface;


namespace MMWebConsole
{
	/// <summary>
	/// Summary description for server.
	/// </summary>
	public class Domain : MMPage
	{
		protected int m_serverId;
		protected string m_domainName;
		protected bool m_specialRoute;
		protected MMDomainDetails m_details;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// serverId and specialRoute are parsed straight from the query string, and int.Parse
			// and bool.Parse throw when a value is missing or malformed, so the page needs all
			// three parameters.
			m_serverId = int.Parse(Request.QueryString["serverId"]);
			m_domainName = Request.QueryString["domainName"];
			m_specialRoute = bool.Parse(Request.QueryString["specialRoute"]);

			MMConsoleServers consoleServ = new MMConsoleServers(Session);
			// A non-empty hidAction means the form posted a kill request. The checked chkMail
			// boxes arrive as one comma-joined string, and each id is killed before the details
			// are fetched below, so the shown list already reflects the kills.
			string action = Request.Form["hidAction"];
			if(action != null && action.Length > 0)
			{
				string ret = Request.Form["chkMail"];
				string[] ids = (ret == null) ? new string[0] : ret.Split(',');
				bool notify;
				switch (action)
				{
					case "killmsg_notify":
						notify = true;
						break;
					case "killmsg":
						notify = false;
						break;
					default:
						// Any other action value throws before the loop, so no message is killed
						// for an unknown action.
						throw new ApplicationException(string.Format("Invalid action: {0}", action));
				}
				
				foreach (string id in ids)
				{
					consoleServ.KillSenderMessage(m_serverId, id, notify);
				}

			}
			// A null result sends the user back to the server page with ServiceId -1. Redirect
			// with true ends the response, so the return is only reached if that does not happen.
			m_details = consoleServ.GetSenderDomainDetails(m_serverId, m_domainName, m_specialRoute);
			if (m_details == null)
			{
				Response.Redirect(string.Format("Server.aspx?serverid={0}&ServiceId={1}", m_serverId, -1), true);
				return;
			}
		}

		protected string GetAddressString(MMMXDetails mx)
		{
			// Each address is a uint widened to long for IPAddress, which takes the low byte as
			// the first dotted part. Two addresses come out as "w.x.y.z; a.b.c.d".
			ArrayList addrStrings = new ArrayList(mx.Addresses.Length);
			foreach (uint ip in mx.Addresses)
			{
				addrStrings.Add(new System.Net.IPAddress(ip).ToString());
			}
			return string.Join("; ", (string[])addrStrings.ToArray(typeof(string)));
		}

		/// <summary>
		/// Values outside the listed cases show as "Unknown" rather than throwing.
		/// </summary>
		protected string MXTypeStr(MXType type)
		{
			switch (type)
			{
				case MXType.mxDNS:
					return "DNS";
				case MXType.mxA:
					return "A Record";
				case MXType.mxDomainLiteral:
					return "Domain Literal";
				case MXType.mxFallback:
					return "Fallback";
				case MXType.mxForward:
					return "Forwarding Host";
				case MXType.mxLocalDomain:
					return "Local Domain";
				case MXType.mxOther:
					return "Other";
				case MXType.mxSpecialRoute:
					return "Special Route";
				default:
					return "Unknown";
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
	}

}
