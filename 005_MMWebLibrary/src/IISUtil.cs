namespace MMWebLibrary
{
	/// <summary>
	/// A virtual directory of the web server: its physical path and its authentication settings.
	/// </summary>
	public class IISUtil
	{
		private string m_virtualDirName;
		private IIS.VirtualDirectory m_oldSettings = null;

		public string PhysicalFilePath = "";

		public IISUtil(string virtualDirName)
		{
			m_virtualDirName = virtualDirName;
		}

		public void GetVirtualDirInfo()
		{
			PhysicalFilePath = IIS.Metabase.Read(m_virtualDirName).Path;
		}

		/// <summary>
		/// Sets the authentication flags (1 anonymous, 4 Windows) and the timeout in minutes;
		/// the settings they replace are kept for RollbackIISChanges.
		/// </summary>
		public void SaveIISAuthSettings(long authFlags, int timeoutMinutes)
		{
			IIS.VirtualDirectory dir = IIS.Metabase.Read(m_virtualDirName);
			m_oldSettings = IIS.Metabase.Read(m_virtualDirName);
			dir.AuthFlags = authFlags;
			dir.TimeoutMinutes = timeoutMinutes;
			IIS.Metabase.Write(dir);
		}

		public void RollbackIISChanges()
		{
			if (m_oldSettings != null)
			{
				IIS.Metabase.Write(m_oldSettings);
				m_oldSettings = null;
			}
		}
	}
}
