/*
 * Ties the authentication, array-manager and UI settings of one site to the Web.config file in a
 * given directory. Load parses the file and creates and fills each settings object. Save re-reads
 * the file, lets each object write into that fresh document and writes it back, so Load must run
 * first or the settings fields are null.
 */
using System.Xml;
using System.Windows.Forms;

namespace MMWebConfig
{
	/// <summary>
	/// The class manages all the general settings and sub-settings for a web site.
	/// </summary>
	public class Console_WebSiteSettings
	{
		public Console_ArrayManagerSettings arrayManagerSettings;
		public Console_AuthenticationSettings authenticationSettings;		
		public Console_UISettings uiSettings;
		private XmlDocument xmlDocument;
		private string webDirPath;		
		private TabPage  parentWnd;

		public Console_WebSiteSettings(string physfilepath, TabPage parentWindow)
		{
			webDirPath = physfilepath;		
			parentWnd = parentWindow;
		}

		public void Load()
		{
			xmlDocument = new XmlDocument();
			xmlDocument.Load(webDirPath + "\\Web.config");

			//Prepare the sub settings
			arrayManagerSettings = new Console_ArrayManagerSettings();
			authenticationSettings = new Console_AuthenticationSettings();
			uiSettings = new Console_UISettings();

			arrayManagerSettings.Load(xmlDocument);
			authenticationSettings.Load(xmlDocument);
			uiSettings.Load(xmlDocument);			
		}

		public void Save()
		{
			// The document is reloaded and written only at the end, so an exception from any
			// settings Save leaves the file on disk unchanged.
			xmlDocument = new XmlDocument();
			xmlDocument.Load(webDirPath + "\\Web.config");
			arrayManagerSettings.Save(xmlDocument);			
			authenticationSettings.Save(xmlDocument);
			uiSettings.Save(xmlDocument);
			xmlDocument.Save(webDirPath + "\\Web.config");
		}
	}
}
