/*
 * Keeps the mails-per-page count in the SSMPageSize application setting and falls back to 50 when
 * that setting is empty.
 */
using System;
using System.Xml;

namespace MMWebConfig
{
	public class Spam_UISettings:MMWebLibrary.AppSettings
	{
		public  int  SSMMailsPerPage;
	
		public void Load(XmlDocument xmlDocument)
		{
			string SSMpagesize = base.GetSettingValue(xmlDocument, "SSMPageSize");
						
			// An empty setting gives 50; a non-numeric one makes Convert.ToInt32 throw.
			if (SSMpagesize.Length == 0)
				SSMMailsPerPage = 50;
			else
				SSMMailsPerPage	= System.Convert.ToInt32 ( base.GetSettingValue(xmlDocument, "SSMPageSize"));
		}
		

		public void Save(XmlDocument xmlDocument)
		{
			base.SetSettingValue(xmlDocument, "SSMPageSize", SSMMailsPerPage.ToString());
		}

		
	}
}
