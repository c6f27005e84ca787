/*
 * Holds the sessionState mode and its two connection strings for a web.config document. Load
 * requires the sessionState element and its mode attribute and throws if either is missing. It
 * copies each connection string only when its attribute is present. Save also requires the
 * element, adds whichever of the three attributes are missing and then writes all three fields.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace MMWebConfig
{
	public class Spam_SessionStateSettings
	{		
		public string mode;
		public string stateConnectionString;
		public string sqlConnectionString;		

		public void Load(XmlDocument xmlDocument)
		{
			XmlNode sessionStateNode = xmlDocument.SelectSingleNode("configuration/system.web/sessionState");
			if(sessionStateNode == null)
			{
				throw new Exception("Invalid web.config file. Missing sessionState setting.");
			}

			if(sessionStateNode.Attributes["mode"] == null)
			{
				throw new Exception("Invalid web.config file. Missing sessionState mode.");
			}
			mode = sessionStateNode.Attributes["mode"].Value;

			// A missing attribute leaves the field as it was, null on a new object, rather than
			// clearing it.
			if(sessionStateNode.Attributes["stateConnectionString"] != null)
			{
				stateConnectionString = sessionStateNode.Attributes["stateConnectionString"].Value;
			}

			if(sessionStateNode.Attributes["sqlConnectionString"] != null)
			{
				sqlConnectionString = sessionStateNode.Attributes["sqlConnectionString"].Value;
			}
		}

		public void Save(XmlDocument xmlDocument)
		{
			XmlNode sessionStateNode = xmlDocument.SelectSingleNode("configuration/system.web/sessionState");
			if(sessionStateNode == null)
			{
				throw new Exception("Unable to save sessionState settings. web.config is invalid.");
			}

			if(sessionStateNode.Attributes["mode"] == null)
			{
				sessionStateNode.Attributes.Append(xmlDocument.CreateAttribute("mode"));
			}

			// All three attributes are created before any value is set, so the indexer lookups
			// below always find them.
			if(sessionStateNode.Attributes["stateConnectionString"] == null)
			{
				sessionStateNode.Attributes.Append(xmlDocument.CreateAttribute("stateConnectionString"));
			}

			if(sessionStateNode.Attributes["sqlConnectionString"] == null)
			{
				sessionStateNode.Attributes.Append(xmlDocument.CreateAttribute("sqlConnectionString"));
			}

			sessionStateNode.Attributes["mode"].Value = mode;
			// Both connection strings are written whatever the mode, so each attribute is present
			// after saving even when only one is in use.
			sessionStateNode.Attributes["stateConnectionString"].Value = stateConnectionString;
			sessionStateNode.Attributes["sqlConnectionString"].Value = sqlConnectionString;
		}
	}
}
