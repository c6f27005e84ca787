using System;
using System.Xml;
using MMWebLibrary;

namespace MMWebConfig
{
	/// <summary>
	/// Summary description for Console_UISettings.
	/// </summary>
	public class Console_UISettings : MMWebLibrary.AppSettings
	{
		#region Data Members
		public int mailsPerPage;

		#endregion
		
		#region Constructor
		public Console_UISettings()
		{
			this.mailsPerPage = 50;
		}
		#endregion

		#region Load Values
		public void Load (XmlDocument xmlDocument)
		{
			string strMailsPerPage = GetSettingValue(xmlDocument,"pageSize");			
			mailsPerPage = Convert.ToInt32 (strMailsPerPage);			
		}
		#endregion
		
		#region Save Values
		public void Save (XmlDocument xmlDocument)
		{			
			SetSettingValue(xmlDocument, "pageSize", mailsPerPage.ToString());			
		}		
		#endregion
	}

}
