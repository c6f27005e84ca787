/*
 * Moves the array manager connection settings between public fields and application settings of a
 * web.config document through the base class. The password is kept readable in memory and stored
 * encrypted. Load decrypts and Save encrypts with the same key and IV arguments, so a value saved
 * here reads back unchanged.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace MMWebConfig
{
	public class Spam_ArrayManagerSettings:MMWebLibrary.AppSettings
	{
		public string   server;
		/// <summary>
		/// The port is kept as text and is not checked for being numeric.
		/// </summary>
		public string   port;
		public string   user;
		public string   domain;
		public string   password;

		public Spam_ArrayManagerSettings()
		{
		}

		public void Load(XmlDocument xmlDocument)
		{
			server = base.GetSettingValue(xmlDocument, "arrayMgrServer");
			port   = base.GetSettingValue(xmlDocument, "arrayMgrPort");
			user   = base.GetSettingValue(xmlDocument, "arrayMgrUser");
			domain = base.GetSettingValue(xmlDocument, "arrayMgrDomain");
			
			password = base.GetSettingValue(xmlDocument, "arrayMgrPassword");
			password = MMWebLibrary.PasswordEncrypt.Decrypt(
				password, 
				"KEY_PLACEHOLDER_", 
				"IV_PLACE"
			);			
		}

		public void Save(XmlDocument xmlDocument)
		{
			base.SetSettingValue(xmlDocument, "arrayMgrServer", server);
			base.SetSettingValue(xmlDocument, "arrayMgrPort", port);
			base.SetSettingValue(xmlDocument, "arrayMgrUser", user);
			base.SetSettingValue(xmlDocument, "arrayMgrDomain", domain);			
			
			//Encript and save the Array Manager password
			base.SetSettingValue(
				xmlDocument, 
				"arrayMgrPassword", MMWebLibrary.PasswordEncrypt.Encrypt(
					password, 
					"KEY_PLACEHOLDER_", 
					"IV_PLACE"
				)
			);
		}
	}
}
