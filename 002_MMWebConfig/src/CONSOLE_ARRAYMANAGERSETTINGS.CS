using System;
using System.Xml;
using MMWebLibrary;

namespace MMWebConfig
{
	/// <summary>
	/// Summary description for Console_ArrayManagerSettings.
	/// </summary>
	public class Console_ArrayManagerSettings : MMWebLibrary.AppSettings
	{
		#region Data Members
		public string	server;
		public string	port;
		public int		isConfigured;
		#endregion

		#region Constructor
		public Console_ArrayManagerSettings()
		{
		}
		#endregion
		#region Load Values
		public void Load (XmlDocument xmlDocument)
		{
			server = this.GetSettingValue(xmlDocument,"arrayMgrServer");
			port = this.GetSettingValue(xmlDocument,"arrayMgrPort");
			string isConfiguredString = this.GetSettingValue(xmlDocument,"isConfigured");
			isConfigured = Convert.ToInt16(this.GetSettingValue(xmlDocument,"isConfigured"));
		}
		#endregion
		
		#region Save Values
		public void Save (XmlDocument xmlDocument)
		{
			this.SetSettingValue(xmlDocument,"arrayMgrServer",server);
			this.SetSettingValue(xmlDocument,"arrayMgrPort",port);
			if (saveIsConfigured)
			{
				this.SetSettingValue(xmlDocument,"isConfigured",isConfigured.ToString());
			}	
		}
		#endregion

		public bool saveIsConfigured = false;
	}
}
