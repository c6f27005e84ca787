using System.Xml;

namespace MMWebLibrary
{
	/// <summary>
	/// Base of the settings classes: reads and writes configuration/appSettings/add[@key]/@value.
	/// </summary>
	public class AppSettings
	{
		/// <summary>
		/// Returns "" when the key is missing.
		/// </summary>
		public string GetSettingValue(XmlDocument xmlDocument, string key)
		{
			XmlElement node = (XmlElement)xmlDocument.SelectSingleNode("configuration/appSettings/add[@key='" + key + "']");
			return node == null ? "" : node.GetAttribute("value");
		}

		/// <summary>
		/// Adds the key to appSettings when it is missing.
		/// </summary>
		public void SetSettingValue(XmlDocument xmlDocument, string key, string value)
		{
			XmlElement node = (XmlElement)xmlDocument.SelectSingleNode("configuration/appSettings/add[@key='" + key + "']");
			if (node == null)
			{
				node = xmlDocument.CreateElement("add");
				node.SetAttribute("key", key);
				xmlDocument.SelectSingleNode("configuration/appSettings").AppendChild(node);
			}
			node.SetAttribute("value", value);
		}
	}
}
