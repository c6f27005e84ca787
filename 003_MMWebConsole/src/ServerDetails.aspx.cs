/*
 * Lists the servers held in the session in a grid. Each MMServerInfo is wrapped in MMServerInfoEX,
 * which passes values through and derives a status icon path. MMServiceInfoEX does the same for
 * services. ServerDetails is the row type that Server.aspx binds: setting Category fixes
 * ServiceId, and setting IsRunning picks an icon from the current Category. Category must
 * therefore be set before IsRunning. Server.aspx keeps to that order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Summary description for ServerInfo.
	/// </summary>
        public class ServerInfo : MMPage
	{
		protected System.Web.UI.WebControls.DataGrid dgServers;
		/// <summary>
		/// At most 50 rows per page; paging is switched off when the list fits on one page.
		/// </summary>
		private static int m_serversPerPage = 50;
		protected ArrayList m_ALServers = new ArrayList();
		protected int m_Rows = 0;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// MakeServersEX reads this session list, so it must be loaded before InitGrid replaces
			// it with the wrapped list.
			m_ALServers = (ArrayList)GetFromSession(SessionVariables.svServers);
			InitGrid();
		}

		private void InitGrid()
		{
			ArrayList serversEX = new ArrayList();
			MakeServersEX(ref serversEX);

			// Make "extended" objects from the retrieved server list and store them.
			m_ALServers = serversEX;

			dgServers.PageSize = m_serversPerPage;
			dgServers.DataSource  = m_ALServers;

			if (m_ALServers.Count <= m_serversPerPage)
			{
				dgServers.AllowPaging = false;
			}
			
			if(m_ALServers.Count > 0) 
			{
				dgServers.DataBind();
				// Counts only the rows on the current page, so it is at most 50 while paging is
				// on.
				m_Rows =  dgServers.Items.Count;
			}
			else 
			{
				// An empty list is bound as one blank MMServerInfo row so the grid still renders,
				// with m_Rows left at 0.
				m_Rows = 0;
				m_ALServers = new ArrayList(); 
				m_ALServers.Add(new MMServerInfo()); 
				dgServers.DataSource = m_ALServers; 
				dgServers.DataBind(); 
			} 


		}

		private void MakeServersEX(ref ArrayList extData)
		{
			for(int i = 0; i < m_ALServers.Count; i++)
			{
				extData.Add(new MMServerInfoEX((MMServerInfo)m_ALServers[i]));
			}
		}


        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// The initialization of this Web form. Required by design support.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion

	}

	#region MMServerInfoEX
	// MMServerInfoEX can be used as a means of encapsulating a team of
	// MMServerInfo objects with some extra attributes that allow better 
	// display binding in DataGrid controls.

	/// <summary>
	/// Summary description for MMServerInfoEX.
	/// </summary>
	public class MMServerInfoEX
	{

		private MMServerInfo m_internalServerInfo;

		public MMServerInfoEX(MMServerInfo setObj)
		{
			m_internalServerInfo = setObj;
		}

		/// <summary>
		/// An inactive server gives Server_Down, whatever its services. An active server with no
		/// stopped services gives Server_OK, and an active server with stopped services gives
		/// Server_Stopped.
		/// </summary>
		public string IconType
		{
			get
			{
				if (m_internalServerInfo.Active == false)
				{
					return "images/Server_Down.gif";
				}

				if (m_internalServerInfo.StoppedServices.Length == 0)
				{
					return "images/Server_OK.gif";
				}

				return "images/Server_Stopped.gif";
			}
		}

		public string ServerName
		{
			get
			{
				return m_internalServerInfo.ServerName;
			}
		}

		public string ProductVersion
		{
			get
			{
				return m_internalServerInfo.ProductVersion;
			}
		}

		public string Configuration
		{
			get
			{
				return m_internalServerInfo.Configuration;
			}
		}

		public string State
		{
			get
			{
				return m_internalServerInfo.State;
			}
		}

		public string Location
		{
			get
			{
				return m_internalServerInfo.Location;
			}
		}

		public string ServerDescription
		{
			get
			{
				return m_internalServerInfo.ServerDescription;
			}
		}

		public long ServerId
		{
			get
			{
				return m_internalServerInfo.ServerId;
			}
		}

		public bool Active
		{
			get
			{
				return m_internalServerInfo.Active;
			}
		}

		public MMServiceInfo[] Services
		{
			get
			{
				return m_internalServerInfo.Services;
			}
		}
	}

	#endregion

	#region MMServiceInfoEX
	// MMServiceInfoEX can be used as a means of encapsulating a team of
	// MMServiceInfo objects with some extra attributes that allow better 
	// display binding in DataGrid controls.

	/// <summary>
	/// Summary description for MMServiceInfoEX.
	/// </summary>
	public class MMServiceInfoEX
	{
		private MMServiceInfo m_internalServiceInfo;

		public MMServiceInfoEX(MMServiceInfo setObj)
		{
			m_internalServiceInfo = setObj;
		}

		/// <summary>
		/// Matches Receiver or Sender ignoring case. Any state other than ssRunning gives the
		/// stopped icon, and any other service name gives an empty path.
		/// </summary>
		public string IconType
		{
			get
			{
				string icoPath = "";

				if (string.Compare(ServiceName, "Receiver", true) == 0)
				{
					if (ServiceState == MMServiceState.ssRunning)
						icoPath = "images/Receiver_OK.gif";
					else
						icoPath = "images/Receiver_Stopped.gif";
				}
				else if (string.Compare(ServiceName, "Sender", true) == 0)
				{
					if (ServiceState == MMServiceState.ssRunning)
						icoPath = "images/Sender_OK.gif";
					else
						icoPath = "images/Sender_Stopped.gif";
				}

				return icoPath;

			}
		}

		public string ServiceName
		{
			get
			{
				return m_internalServiceInfo.ServiceName;
			}
		}

		public long ServiceId
		{
			get
			{
				return m_internalServiceInfo.ServiceId;
			}
		}

		public string ServiceDescription
		{
			get
			{
				return m_internalServiceInfo.ServiceDescription;
			}
		}

		public string LastError
		{
			get
			{
				return m_internalServiceInfo.LastError;
			}
		}

		public MMServiceState ServiceState
		{
			get
			{
				return m_internalServiceInfo.ServiceState;
			}
		}
	}

	#endregion

	/// <summary>
	/// Summary description for ServerDetails.
	/// </summary>
	public class ServerDetails
	{
		
		private string             m_imagePath;
		private string             m_category;
		private string             m_summary;
		private bool               m_isRunning;
		private int                m_svcId;


		private MMReceiverDetails  m_receiverDetails;
		private MMSenderDetails    m_senderDetails;
		private ArrayList          m_domains;

		/// <summary>
		/// m_domains stays null and m_svcId stays 0 until their setters run. The detail objects are
		/// created up front so a failed fetch still leaves readable defaults.
		/// </summary>
		public ServerDetails()
		{
			m_imagePath				= "images/spacer.gif";
            m_category = String.Empty;
            m_summary = String.Empty;
			m_isRunning				= false;

            m_receiverDetails		= new MMReceiverDetails();
            m_senderDetails			= new MMSenderDetails();
		}

        public string ImagePath
        {
            get
            { 
                return m_imagePath; 
            }
        }

		public string Category
		{
			get
			{ 
				return m_category; 
			}
			// Matches ignoring case: "sender" maps to mmsSender. "Domains" and any other text map
			// to mmsNone.
			set
			{
				m_category = value;

				if(string.Compare(m_category, "Receiver", true) == 0)
				{
					m_svcId = (int)MMServiceEnum.mmsReceiver;
				}
				else if(string.Compare(m_category, "Sender", true) == 0)
				{
					m_svcId = (int)MMServiceEnum.mmsSender;
				}
				else
				{
					m_svcId = (int)MMServiceEnum.mmsNone;
				}
				
			}
		}

		public string Summary
		{
			get
			{
				return m_summary;
			}
			set
			{
				m_summary = value;
			}
		}

		public bool IsRunning
		{
			get
			{
				return m_isRunning;
			}
			// The icon depends on Category at the moment of the call. Called before Category is
			// set, no branch matches and the spacer image stays. Domains gets its icon whether or
			// not the service is running.
			set
			{
				m_isRunning = value;
				if(string.Compare(Category, "Receiver", true) == 0)
				{
					if(m_isRunning == true)
					{
						m_imagePath = "images/receiver_ok.gif";
					}
					else
					{
						m_imagePath = "images/receiver_stopped.gif";
					}
				}
				else if(string.Compare(Category, "Sender", true) == 0)
				{
					if(m_isRunning == true)
					{
						m_imagePath = "images/sender_ok.gif";
					}
					else
					{
						m_imagePath = "images/sender_stopped.gif";
					}
				}
				else if(string.Compare(Category, "Domains", true) == 0)
				{
					m_imagePath = "images/queued_domains.gif";
				}
			}
		}

		public int ServiceId
		{
			get
			{
				return m_svcId;
			}
		}

		public MMSenderDetails SenderInfo
		{
			get
			{
				return m_senderDetails;
			}
			set
			{
				m_senderDetails = value;
			}
		}

		public MMReceiverDetails ReceiverInfo
		{
			get
			{
				return m_receiverDetails;
			}
			set
			{
				m_receiverDetails = value;
			}
		}

		public ArrayList DomainList
		{
			get
			{
				return m_domains;
			}
			set
			{
				m_domains = value;
			}
		}
	}

}
