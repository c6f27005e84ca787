using System;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography;

namespace MMWebConfig
{
	public class Spam_MachineKeySettings
	{
		public bool autoGenerateKeys;
		public string validationKey;
		public string decryptionKey;
        
		/// <summary>
		/// With no machineKey element the keys stay unset and autoGenerateKeys is true; an element
		/// without key attributes gives empty strings.
		/// </summary>
		public void Load(XmlDocument xmlDocument)
		{
			XmlNode machineKeyNode;
			
			machineKeyNode = xmlDocument.SelectSingleNode("configuration/system.web/machineKey");
			if(machineKeyNode == null)
			{
				//if there is no machine key than autoGenerateKeys
				//will be written into web.config when it is #saved#
				autoGenerateKeys = true;
			}
			else
			{
				autoGenerateKeys = false;
				
				if(machineKeyNode.Attributes["validationKey"] != null)
				{
					validationKey = machineKeyNode.Attributes["validationKey"].Value;
				}
				else
				{
					validationKey = "";
				}

				if(machineKeyNode.Attributes["decryptionKey"] != null)
				{
					decryptionKey = machineKeyNode.Attributes["decryptionKey"].Value;
				}
				else
				{
					decryptionKey = "";
				}
			}
		}

		/// <summary>
		/// Hex-encodes random bytes at two characters per byte, so 64 bytes give a 128-character
		/// key.
		/// </summary>
		string GenerateKey(int byteLength)
		{			
			byte[] keyBytes = new byte[byteLength];
			RNGCryptoServiceProvider rngServiceProvider = new RNGCryptoServiceProvider();
			rngServiceProvider.GetBytes(keyBytes);

			System.Text.StringBuilder keyStrBuilder = new System.Text.StringBuilder(byteLength *2);
			foreach(byte b in keyBytes)
			{
				keyStrBuilder.Append( string.Format("{0:X2}", b));
			}
			return (keyStrBuilder.ToString());
		}
        
       
		/// <summary>
		/// This gives a 128-character validation key and a 48-character decryption key.
		/// </summary>
		public void GenerateNewKeys()
		{
			validationKey = GenerateKey(64);
			decryptionKey = GenerateKey(24);
		}

		public void Save(XmlDocument xmlDocument)
		{
			XmlNode systemWebNode = xmlDocument.SelectSingleNode("configuration/system.web");
			if(systemWebNode == null)
			{
				throw new Exception("Invalid web.config file. Missing configuration/system.web entry.");
			}

			// When keys are generated automatically, any existing machineKey element is removed
			// rather than left with stale values.
			if(autoGenerateKeys == true)
			{
				//Delete the machine key if there is one
				XmlNode machineKeyNode = systemWebNode.SelectSingleNode("machineKey");
				if(machineKeyNode != null)
				{
					systemWebNode.RemoveChild(machineKeyNode);
				}
			}
			else
			{
				//Save the keys
				XmlNode machineKeyNode = systemWebNode.SelectSingleNode("machineKey");
				// A new element gets both key attributes; SetAttribute below adds one that an existing
				// element lacks. An empty key, read from an element without it, is not written.
				if(machineKeyNode == null)
				{
					machineKeyNode = xmlDocument.CreateElement("machineKey");
					machineKeyNode.Attributes.Append(xmlDocument.CreateAttribute("validationKey"));
					machineKeyNode.Attributes.Append(xmlDocument.CreateAttribute("decryptionKey"));
					systemWebNode.AppendChild(machineKeyNode);
				}
				if(validationKey.Length > 0)
					((XmlElement)machineKeyNode).SetAttribute("validationKey", validationKey);
				if(decryptionKey.Length > 0)
					((XmlElement)machineKeyNode).SetAttribute("decryptionKey", decryptionKey);
			}			
		}
	}
}
