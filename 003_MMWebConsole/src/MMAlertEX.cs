using System;

using MMWebInterface;

namespace MMWebConsole
{
	/// <summary>
	/// Adds extra entities so we can hide presentation data without major modifications
	/// to MMServer
	/// </summary>
	public class MMAlertEX
	{
		/// <summary>
		/// Every property reads through this wrapped alert, so a null passed to the constructor
		/// only fails on the first property access.
		/// </summary>
		MMAlert m_internalAlert;

		public MMAlertEX(MMAlert setObj)
		{
			m_internalAlert = setObj;
		}

		public string IconType
		{
			get
			{
				// Active alerts get the warning icon and all others the info icon. The paths are
				// relative to the page that renders them.
				if (m_internalAlert.Active == true)
					return "images/alert_warning.gif";
				else
					return "images/alert_info.gif";
			}
		}

		// just wrapper methods
		public string Description
		{
			get
			{
				return m_internalAlert.Description;
			}
		}

		public string Source
		{
			get
			{
				return m_internalAlert.Source;
			}
		}

		public string ServerNode
		{
			get
			{
				return m_internalAlert.ServerNode;
			}
		}

		public DateTime Triggered
		{
			get
			{
				return m_internalAlert.Triggered;
			}
		}

		public string AlertTypeString
		{
			get
			{
				return m_internalAlert.AlertTypeString;
			}
		}
	}
}
