/*
 * Reads and writes the siteURL and isConfigured application settings of a web.config document
 * through the base class.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace MMWebConfig
{
	public class Spam_SiteURLSettings:MMWebLibrary.AppSettings
	{
		public string siteURL;
		public int isConfigured;
		/// <summary>
		/// Save writes isConfigured only when this flag is set; it starts false, so by default the
		/// loaded value is not written back.
		/// </summary>
		public bool saveIsConfigured = false;

		public void Load(XmlDocument xmlDocument)
		{
			siteURL = base.GetSettingValue(xmlDocument, "siteURL");
			
			//Get the siteconfig value
			isConfigured = Convert.ToInt16(base.GetSettingValue(xmlDocument, "isConfigured"));
		}

		public void Save(XmlDocument xmlDocument)
		{
			base.SetSettingValue(xmlDocument, "siteURL", siteURL);

			if(saveIsConfigured == true)
				//save the isconfigured value
				base.SetSettingValue(xmlDocument, "isConfigured", isConfigured.ToString());		
		}
	}
}
