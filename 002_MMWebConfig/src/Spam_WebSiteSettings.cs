using System.Xml;
using System.Windows.Forms;

namespace MMWebConfig
{
	/// <summary>
	/// The class manages all the general settings and sub-settings for a web site.
	/// </summary>
	public class Spam_WebSiteSettings
	{
		public Spam_SiteURLSettings siteURLSettings;
		public Spam_ArrayManagerSettings arrayManagerSettings;
		public Spam_AuthenticationSettings authenticationSettings;
		public Spam_MachineKeySettings machineKeySettings;
		public Spam_SessionStateSettings sessionStateSettings;		
		public Spam_UISettings uiSettings;
        private XmlDocument xmlDocument;
		private string webDirPath;

		public Spam_WebSiteSettings(string physfilepath,  TabPage parentWindow)
		{
			webDirPath = physfilepath;											
		}
		
		/// <summary>
		/// Loads every sub-setting, including the machine key and session state settings that the
		/// advanced settings form edits.
		/// </summary>
		public void Load()
		{
			xmlDocument = new XmlDocument();
			xmlDocument.Load(webDirPath + "\\Web.config");

			//Prepare the sub settings
			arrayManagerSettings = new Spam_ArrayManagerSettings();
			siteURLSettings = new Spam_SiteURLSettings();
			authenticationSettings = new Spam_AuthenticationSettings();
			uiSettings = new Spam_UISettings();
			machineKeySettings = new Spam_MachineKeySettings();
			sessionStateSettings = new Spam_SessionStateSettings();

			arrayManagerSettings.Load(xmlDocument);
			siteURLSettings.Load(xmlDocument);
			authenticationSettings.Load(xmlDocument);
			uiSettings.Load(xmlDocument);
			machineKeySettings.Load(xmlDocument);
			sessionStateSettings.Load(xmlDocument);
		}

		/// <summary>
		/// Save must follow Load, because it uses sub-settings created there. The file is read
		/// again first so that other content is kept.
		/// </summary>
		public void Save()
		{
			xmlDocument = new XmlDocument();
			xmlDocument.Load(webDirPath + "\\Web.config");

			//Save all the settings
			siteURLSettings.Save(xmlDocument);
			arrayManagerSettings.Save(xmlDocument);			
			authenticationSettings.Save(xmlDocument);
			uiSettings.Save(xmlDocument);
			machineKeySettings.Save(xmlDocument);
			sessionStateSettings.Save(xmlDocument);
						
			xmlDocument.Save(webDirPath + "\\Web.config");
		}
	}
	
}
