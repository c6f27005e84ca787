/*
 * Builds the data for the dashboard page in Page_Load, using one MMConsoleServers object to fetch
 * the config time stamp, today's array statistics, license, spam censor state and server list. The
 * results go into protected fields that the page markup reads. The config time stamp is loaded
 * first because HasError compares every server's time stamp against it. HasError, GetServerState
 * and GetServerErrors are per-server helpers. GetServerErrors builds its own MMConsoleAlerts and
 * fetches the alerts again on every call.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for MMToday.
	/// </summary>
	public class MMToday : MMPage
	{
		protected MMWebInterface.MMArrayStats	 m_stats;
		protected MMWebInterface.MMLicenseDetails m_licenseDetails;
		protected MMWebInterface.MMSpamCensorDetails m_spamCensorDetails;

		protected string m_spamCensorLastChk;
		protected string m_spamCensorVersion;
		protected string m_spamCensorLastUpdate;
		protected bool m_spamCensorUpdateFailed;
		protected string m_spamCensorUpdateFailedReason;
		/// <summary>
		/// Inline style for the quarantine count cells, chosen in Page_Load from
		/// IsQuarantineCountsEnabled.
		/// </summary>
		protected string	m_countMessageStyle;

		protected System.Collections.ArrayList	m_servers;
		protected int							m_numErrorServers;
		
		protected System.DateTime m_configTimeStamp;
		/// <summary>
		/// Per-category threat totals for today; they start at zero and only grow while Page_Load
		/// walks m_stats.Threats.
		/// </summary>
		protected int m_hostBlacklisted = 0;
		protected int m_localPolicies = 0;
		protected int m_relayAttempts = 0;
		protected int m_dosBlocked = 0;
		protected int m_dhaBlocked = 0;
		protected int m_userCount;
		protected string m_licenseExpiryStyle;
		protected string m_licenseExpiry;
		/// <summary>
		/// Panel visibility flags; they stay false on the first request and are read from the
		/// posted form only on postback.
		/// </summary>
		protected bool m_hideServerSummary;
		protected bool m_hideMailStatistics;
		protected bool m_hideBlockedContent;
		protected bool m_hideQuarantineFolders;
		protected bool m_hideBlockedPolicy;
		protected bool m_hideLicenseInfo;
		protected bool m_showCount = false;

        //------------------

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			SetCulture( Request );

			MMConsoleServers consoleServers = null;
			try
			{
				consoleServers = new MMConsoleServers( Session );
			}
			catch( BadSessionException )
			{
				MMPage.SendToLogin( Response );
			}

			consoleServers.GetCurrentConfigTimeStamp( ref m_configTimeStamp );

			// Loads the stats for the combined MailMarshal array
			consoleServers.GetArrayStats( System.DateTime.Now.Date, ref m_stats );

			m_showCount = consoleServers.IsQuarantineCountsEnabled();

			if (m_showCount)
			{
				m_countMessageStyle = "TEXT-ALIGN:center";
			}
			else
				m_countMessageStyle = "COLOR:white;";

			m_licenseDetails = consoleServers.GetLicense();
			m_userCount = consoleServers.GetUserCount();
			// Three outcomes: an unlimited license reads "Never", an expired one reads "Expired"
			// in red bold, and any other shows its end as a full date and time in the "F" format.
			if( m_licenseDetails.UnlimitedTime )
			{
				m_licenseExpiry = "Never";
			}
				// Expired
			else if( m_licenseDetails.IsExpired )
			{
				m_licenseExpiry = "Expired";
				m_licenseExpiryStyle = "color: red; font-weight: bold;";
			}
			else
			{
				m_licenseExpiry = m_licenseDetails.EndTime.ToString( "F" );

				TimeSpan timeLeft = m_licenseDetails.EndTime - System.DateTime.Now;
				// The style depends on days left: under 7 gives red bold, 7 up to 14 gives bold,
				// and 14 or more leaves the style null; 10.5 days left, for example, is only bold.
				if( timeLeft.TotalDays < 7 )
				{
					m_licenseExpiryStyle = "color: red; font-weight: bold;";
				}
				else if( timeLeft.TotalDays < 14 )
				{
					m_licenseExpiryStyle = "font-weight: bold;";
				}
			}

			if( m_stats == null )
			{
				Response.Redirect( "Error.aspx?Msg=" + HttpUtility.UrlEncode( consoleServers.ErrorMsg ), true );
			}

			m_spamCensorDetails = consoleServers.GetSpamCensorData();

			m_spamCensorLastChk = m_spamCensorDetails.LastCheck.ToString( "F" );
			m_spamCensorVersion = m_spamCensorDetails.SpamCensorVersion;
			m_spamCensorLastUpdate = m_spamCensorDetails.LastUpdate.ToString( "F" );
			m_spamCensorUpdateFailed = m_spamCensorDetails.IsUpdateFailure;
			m_spamCensorUpdateFailedReason = m_spamCensorDetails.UpdateFailureReason;

			// 1969 is the default value of the spam censor update
			// Indicates it has never been updated or attempted to be updated
			if( m_spamCensorLastUpdate.IndexOf("1969") > -1 )
			{
				m_spamCensorLastUpdate = "No updates downloaded";
			}

			// The same test is applied to the last check time, and it runs before the failure text
			// is appended, so a failed first check reads "Not checked yet Failed: " followed by
			// the reason.
			if( m_spamCensorLastChk.IndexOf("1969") > -1 )
			{
				m_spamCensorLastChk = "Not checked yet";
			}


			if(m_spamCensorUpdateFailed)
			{
				m_spamCensorLastChk = m_spamCensorLastChk + " Failed: " + m_spamCensorUpdateFailedReason;
			}



			m_servers = consoleServers.GetAllServers();

			m_numErrorServers = 0;
			// Each server that HasError flags adds one, so three servers of which one has a
			// stopped service leave m_numErrorServers at 1.
			foreach( MMWebInterface.MMServerInfo server in m_servers )
			{
				if( HasError(server) ) { m_numErrorServers++; }
			}

			foreach( MMWebInterface.MMStatsCount threat in m_stats.Threats )
			{
				switch( (MMWebInterface.MMStatsLogThreatType) threat.ID )
				{
					// sltBlockedHost has no body and falls through, so it and sltBlockedNoPtr both
					// add to m_hostBlacklisted; counts of 4 and 2 give 6. Threat types not listed
					// here are ignored.
					case MMWebInterface.MMStatsLogThreatType.sltBlockedHost:

					case MMWebInterface.MMStatsLogThreatType.sltBlockedNoPtr:
						m_hostBlacklisted += threat.Count;
						break;

					case MMWebInterface.MMStatsLogThreatType.sltRelayAttempt:
						m_relayAttempts += threat.Count;
						break;

					case MMWebInterface.MMStatsLogThreatType.sltReceiverRule:
						m_localPolicies += threat.Count;
						break;

					case MMWebInterface.MMStatsLogThreatType.sltDOSBlocked:
						m_dosBlocked += threat.Count;
						break;

					case MMWebInterface.MMStatsLogThreatType.sltDHABlocked:
						m_dhaBlocked += threat.Count;
						break;
				}
			}

			// We are doing a postback due to a filter change so we need to display correct panels
			if(IsPostBack)
			{
				// bool.Parse accepts only "True" or "False" in any letter case; a missing field or
				// any other text throws, so a postback must carry all six fields.
				m_hideServerSummary = bool.Parse(Request.Form["hideServerSummary"]);
				m_hideMailStatistics = bool.Parse(Request.Form["hideMailStatistics"]);
				m_hideBlockedContent = bool.Parse(Request.Form["hideBlockedContent"]);
				m_hideQuarantineFolders = bool.Parse(Request.Form["hideQuarantineFolders"]);
				m_hideBlockedPolicy = bool.Parse(Request.Form["hideBlockedPolicy"]);
				m_hideLicenseInfo = bool.Parse(Request.Form["hideLicenseInfo"]);

			}
		}

		protected bool HasError( MMWebInterface.MMServerInfo server )
		{
			// A server is in error if any of its services is stopped, if it is inactive, or if its
			// config time stamp differs from the current one loaded at the start of Page_Load.
			return( server.StoppedServices.Length > 0 || server.Active == false || server.ConfigTimeStamp != m_configTimeStamp );
		}

		protected string GetServerState( MMWebInterface.MMServerInfo server )
		{
			// "Running" needs both an active server and no stopped services; an inactive server
			// reports offline whatever its services show.
			if( ( server.Active == true ) && ( server.StoppedServices.Length == 0 ) ) {
				return "Running";
			}
			
			if( !server.Active ) {
				return "Server appears to be offline";
			}
			else if( server.StoppedServices.Length == 1 )
			{
				return string.Format( "{0} service is not running", server.StoppedServices[0] );
			}
			else if( server.StoppedServices.Length > 1 )
			{
				// With several stopped services the names are joined by ", ", giving for example
				// "A, B services are not running.".
				return string.Format( "{0} services are not running.", String.Join( ", ", server.StoppedServices ) );
			}

			return String.Empty;
		}

		protected string[] GetServerErrors( MMWebInterface.MMServerInfo server )
		{
			// Get all errors that don't suggest a restart of the system
			ArrayList errorList = new ArrayList();

			MMConsoleAlerts consoleAlerts = new MMConsoleAlerts( Session );
			ArrayList alerts = consoleAlerts.GetAllAlerts( true );
			
			foreach( MMWebInterface.MMAlert alert in alerts )
			{
				// Keeps only active alerts for this server, leaving out the atRetryDeliveryIn
				// type.
				if( alert.ServerId != server.ServerId ) continue;
				if( alert.AlertTypeId == MMWebInterface.MMAlertType.atRetryDeliveryIn ) continue;
				if( alert.Active == false ) continue;

				// Each entry reads "[triggered] description", with the trigger value written by
				// its default ToString.
				errorList.Add( String.Format( "[{0}] {1}",
				               alert.Triggered, alert.Description ) );
			}

			return (string[]) errorList.ToArray( typeof( string ) );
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
