using System.IO;

namespace MMWebLibrary
{
	/// <summary>
	/// Keeps a copy of a site's Web.config (web.config.backup beside it) while it is being edited.
	/// </summary>
	public class XMLConfigUtil
	{
		private string m_configFile;
		private string m_backupFile;

		public XMLConfigUtil(string dir)
		{
			m_configFile = Path.Combine(dir, "Web.config");
			m_backupFile = Path.Combine(dir, "web.config.backup");
		}

		public bool CreateBackup()
		{
			try
			{
				File.Copy(m_configFile, m_backupFile, true);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (System.UnauthorizedAccessException)
			{
				return false;
			}
		}

		public void DeleteBackup()
		{
			File.Delete(m_backupFile);
		}

		/// <summary>
		/// Puts the backup back in place; the backup is kept.
		/// </summary>
		public void RestoreBackup()
		{
			if (File.Exists(m_backupFile))
				File.Copy(m_backupFile, m_configFile, true);
		}
	}
}
