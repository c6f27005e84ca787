/*
 * Reads and writes the authentication section of a web.config document held as an XmlDocument.
 * Load fills the two public fields from configuration/system.web/authentication, using Windows
 * mode and 30 minutes when attributes are absent. Callers may then change the fields and pass a
 * document to Save. Save writes the mode back and mirrors it into an authMode application setting
 * through the base class. It also copies the single timeout into both the forms element and the
 * sessionState element, so the two timeouts end up equal.
 */
using System;
using System.Windows.Forms;
using System.Xml;
namespace MMWebConfig
{
	/// <summary>
	/// Authenticatio Settings children class.
	/// </summary>
	public class Console_AuthenticationSettings:MMWebLibrary.AppSettings
	{
		public Int32 timeOutMinutes;
		public string authenticationMode;

		public Console_AuthenticationSettings()
		{
		}

		public void Load(XmlDocument xmlDocument)
		{
			XmlNode authenticationNode = xmlDocument.SelectSingleNode("configuration/system.web/authentication");
			if(authenticationNode == null)
			{
				throw new Exception("Invalid web.config file. Missing authentication node.");
			}

			if(authenticationNode.Attributes["mode"] == null)
			{
				// With no mode attribute the mode is treated as Windows, which matches the default
				// branch in Save.
				authenticationMode = "Windows";
			}
			else
			{
				authenticationMode = authenticationNode.Attributes["mode"].Value;
			}
		
			XmlNode formsNode = authenticationNode.SelectSingleNode("forms");
			if((formsNode == null) || 
				(formsNode.Attributes["timeout"] == null))
			{
				timeOutMinutes = 30;
			}
			else
			{
				// Int32.Parse throws for a non-numeric timeout such as "30m", so Load fails
				// instead of using the 30-minute default.
				timeOutMinutes = Int32.Parse(formsNode.Attributes["timeout"].Value);
			}
		}

		/// <summary>
		/// Unlike Load, Save requires the sessionState node to exist and throws if it is missing;
		/// a missing forms node is created.
		/// </summary>
		public void Save(XmlDocument xmlDocument)
		{
			XmlNode authenticationNode = xmlDocument.SelectSingleNode("configuration/system.web/authentication");
			if(authenticationNode == null)
			{
				throw new Exception("Invalid web.config file. Missing authentication node.");
			}

			if(authenticationNode.Attributes["mode"] == null)
			{
				//The mode attribute does not exists create one
				authenticationNode.Attributes.Append(xmlDocument.CreateAttribute("mode"));
			}

			// Any value other than the two names, for example "None", is saved as Windows with
			// authMode 1, so a Load then Save turns such a mode into Windows.
			switch(authenticationMode)
			{
				case "Windows":
					//Mode=Windows(1)
					authenticationNode.Attributes["mode"].Value = "Windows";				
					base.SetSettingValue(xmlDocument, "authMode", "1");
					break;

				case "Forms":
					//Mode=Forms
					authenticationNode.Attributes["mode"].Value = "Forms";
					base.SetSettingValue(xmlDocument, "authMode", "3");
					break;

				default:
					authenticationNode.Attributes["mode"].Value = "Windows";
					base.SetSettingValue(xmlDocument, "authMode", "1");
					break;
			}

			XmlNode formsNode = xmlDocument.SelectSingleNode("configuration/system.web/authentication/forms");
			if(formsNode == null)
			{
				formsNode = authenticationNode.AppendChild(xmlDocument.CreateElement("forms"));
			}

			if(formsNode.Attributes["timeout"] == null)
			{
				//The timeout attribute does not exists create one
				formsNode.Attributes.Append(xmlDocument.CreateAttribute("timeout"));
			}			
			formsNode.Attributes["timeout"].Value = timeOutMinutes.ToString();

			XmlNode sessionNode = xmlDocument.SelectSingleNode("configuration/system.web/sessionState");
			if(sessionNode == null)
			{
				throw new Exception("Invalid web.config file. Missing configuration/system.web/sessionState node.");
			}

			if(sessionNode.Attributes["timeout"] == null)
			{
				sessionNode.Attributes.Append(xmlDocument.CreateAttribute("timeout"));
			}			
			sessionNode.Attributes["timeout"].Value = timeOutMinutes.ToString();
		}
	}
}
