/*
 * Reads and writes the authentication mode and forms timeout of a web.config document. Load takes
 * the mode attribute of configuration/system.web/authentication, defaulting to Windows, and the
 * forms timeout, defaulting to 30 minutes. Save writes them back, creating a missing mode
 * attribute, forms element or timeout attribute. Unlike Console_AuthenticationSettings, it sets no
 * authMode application setting and leaves the sessionState element alone.
 */
using System;
using System.Windows.Forms;
using System.Xml;
namespace MMWebConfig
{
	/// <summary>
	/// Authenticatio Settings children class.
	/// </summary>
	public class Spam_AuthenticationSettings:MMWebLibrary.AppSettings
	{
		public Int32 timeOutMinutes;
		public string authenticationMode;

		public Spam_AuthenticationSettings()
		{
		}

		public void Load(XmlDocument xmlDocument)
		{
			// Load and Save both throw when the authentication element is absent; neither creates
			// it.
			XmlNode authenticationNode = xmlDocument.SelectSingleNode("configuration/system.web/authentication");
			if(authenticationNode == null)
			{
				throw new Exception("Invalid web.config file. Missing authentication node.");
			}

			if(authenticationNode.Attributes["mode"] == null)
			{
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
				// A non-numeric timeout makes Int32.Parse throw, so Load fails instead of falling
				// back to 30 minutes.
				timeOutMinutes = Int32.Parse(formsNode.Attributes["timeout"].Value);
			}
		}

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

			// Only Windows and Forms are kept; any other mode, whether read by Load or set by a
			// caller, is saved as Windows.
			switch(authenticationMode)
			{
				case "Windows":
					//Mode=Windows
					authenticationNode.Attributes["mode"].Value = "Windows";
					break;

				case "Forms":
					//Mode=Forms
					authenticationNode.Attributes["mode"].Value = "Forms";
					break;

				default:
					authenticationNode.Attributes["mode"].Value = "Windows";
					break;
			}

			// A missing forms element, which Load accepted, is created for the timeout.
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
		}
	}
}
