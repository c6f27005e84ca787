using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using MMWebConfig;
using MMWebLibrary;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>
	/// The tabs' validators work on Windows Forms text boxes, which need an X display. Without one
	/// an Xvfb is started; the connection held here keeps it up until this process ends, and then
	/// it ends too (-terminate).
	/// </summary>
	public sealed class DisplayFixture
	{
		[DllImport("libc")]
		static extern int setenv(string name, string value, int overwrite);
		[DllImport("libX11")]
		static extern IntPtr XOpenDisplay(IntPtr name);
		static IntPtr display;

		public DisplayFixture()
		{
			if (display != IntPtr.Zero || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
				return;
			ProcessStartInfo info = new ProcessStartInfo("Xvfb", "-displayfd 1 -terminate -nolisten tcp -screen 0 640x480x24");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			Process xvfb = Process.Start(info);
			// Windows Forms opens the display named by the native environment.
			setenv("DISPLAY", ":" + xvfb.StandardOutput.ReadLine(), 1);
			display = XOpenDisplay(IntPtr.Zero);
		}
	}

	public class ConfigToolTests : IClassFixture<DisplayFixture>
	{
		// Used when a site's Web.config is not in the repository: the keys and nodes the tool reads.
		const string ConsoleConfig = @"<configuration>
  <appSettings>
    <add key=""arrayMgrServer"" value=""127.0.0.1"" /><add key=""arrayMgrPort"" value=""19001"" />
    <add key=""isConfigured"" value=""1"" /><add key=""pageSize"" value=""50"" /><add key=""authMode"" value=""3"" />
  </appSettings>
  <system.web>
    <authentication mode=""Forms""><forms loginUrl=""Login.aspx"" timeout=""30"" /></authentication>
    <sessionState mode=""InProc"" timeout=""30"" />
  </system.web>
</configuration>";

		const string MailConfig = @"<configuration>
  <appSettings>
    <add key=""arrayMgrServer"" value=""127.0.0.1"" /><add key=""arrayMgrPort"" value=""19001"" />
    <add key=""arrayMgrUser"" value=""admin"" /><add key=""arrayMgrDomain"" value=""local"" />
    <add key=""arrayMgrPassword"" value="""" /><add key=""siteURL"" value="""" />
    <add key=""isConfigured"" value=""0"" /><add key=""SSMPageSize"" value=""50"" />
  </appSettings>
  <system.web>
    <authentication mode=""Forms""><forms loginUrl=""Default.aspx"" timeout=""30"" /></authentication>
    <sessionState mode=""InProc"" timeout=""30"" />
  </system.web>
</configuration>";

		static string SiteCopy(string part, string minimal)
		{
			string dir = Path.Combine(Path.GetTempPath(), "mmweb-config-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			DirectoryInfo root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (root != null && !File.Exists(Path.Combine(root.FullName, "MMWeb.slnx")))
				root = root.Parent;
			string source = root == null ? "" : Path.Combine(root.FullName, part, "Web.config");
			if (File.Exists(source))
				File.Copy(source, Path.Combine(dir, "Web.config"));
			else
				File.WriteAllText(Path.Combine(dir, "Web.config"), minimal);
			return dir;
		}

		[Fact]
		public void ConsoleSettingsSurviveSaveAndLoad()
		{
			string dir = SiteCopy("003_MMWebConsole", ConsoleConfig);
			Console_WebSiteSettings settings = new Console_WebSiteSettings(dir, null);
			settings.Load();
			settings.arrayManagerSettings.server = "mail.example";
			settings.uiSettings.mailsPerPage = 25;
			settings.authenticationSettings.authenticationMode = "Windows";
			settings.authenticationSettings.timeOutMinutes = 120;
			settings.Save();

			Console_WebSiteSettings reread = new Console_WebSiteSettings(dir, null);
			reread.Load();
			Assert.Equal("mail.example", reread.arrayManagerSettings.server);
			Assert.Equal(25, reread.uiSettings.mailsPerPage);
			Assert.Equal("Windows", reread.authenticationSettings.authenticationMode);
			Assert.Equal(120, reread.authenticationSettings.timeOutMinutes);
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(dir, "Web.config"));
			Assert.Equal("1", new AppSettings().GetSettingValue(doc, "authMode"));
		}

		[Fact]
		public void QuarantineSettingsSurviveSaveAndLoadWithThePasswordEncrypted()
		{
			string dir = SiteCopy("004_MMWebMail", MailConfig);
			Spam_WebSiteSettings settings = new Spam_WebSiteSettings(dir, null);
			settings.Load();
			settings.arrayManagerSettings.password = "s3cret";
			settings.uiSettings.SSMMailsPerPage = 15;
			settings.machineKeySettings.autoGenerateKeys = false;
			settings.machineKeySettings.GenerateNewKeys();
			settings.sessionStateSettings.mode = "StateServer";
			settings.Save();

			Spam_WebSiteSettings reread = new Spam_WebSiteSettings(dir, null);
			reread.Load();
			Assert.Equal("s3cret", reread.arrayManagerSettings.password);
			Assert.Equal(15, reread.uiSettings.SSMMailsPerPage);
			Assert.False(reread.machineKeySettings.autoGenerateKeys);
			Assert.Equal(settings.machineKeySettings.validationKey, reread.machineKeySettings.validationKey);
			Assert.Equal("StateServer", reread.sessionStateSettings.mode);

			// The quarantine site reads the password with this key and IV (Global.asax.cs, SessionSettings.cs).
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(dir, "Web.config"));
			string stored = new AppSettings().GetSettingValue(doc, "arrayMgrPassword");
			Assert.NotEqual("s3cret", stored);
			Assert.Equal("s3cret", PasswordEncrypt.Decrypt(stored, "KEY_PLACEHOLDER_", "IV_PLACE"));
		}

		[Fact]
		public void FailedSaveRestoresTheBackupAndTheWebServerSettings()
		{
			string dir = SiteCopy("003_MMWebConsole", ConsoleConfig);
			string metabase = Path.Combine(dir, "metabase.xml");
			File.WriteAllText(metabase, "<metabase><virtualDirectory name=\"Console\" path=\"" + dir + "\" authFlags=\"1\" timeout=\"30\" /></metabase>");
			Environment.SetEnvironmentVariable(IIS.Metabase.PathVariable, metabase);
			try
			{
				IISUtil iis = new IISUtil("Console");
				iis.GetVirtualDirInfo();
				string original = File.ReadAllText(Path.Combine(iis.PhysicalFilePath, "Web.config"));
				XMLConfigUtil backup = new XMLConfigUtil(iis.PhysicalFilePath);
				Assert.True(backup.CreateBackup());

				iis.SaveIISAuthSettings(4, 60);
				Console_WebSiteSettings settings = new Console_WebSiteSettings(iis.PhysicalFilePath, null);
				settings.Load();
				settings.uiSettings.mailsPerPage = 7;
				settings.Save();
				// What a tab does when its save fails after writing.
				backup.RestoreBackup();
				iis.RollbackIISChanges();

				Assert.Equal(original, File.ReadAllText(Path.Combine(dir, "Web.config")));
				IIS.VirtualDirectory restored = IIS.Metabase.Read("Console");
				Assert.Equal(1, restored.AuthFlags);
				Assert.Equal(30, restored.TimeoutMinutes);
			}
			finally
			{
				Environment.SetEnvironmentVariable(IIS.Metabase.PathVariable, null);
			}
		}

		class Tab : MarshalTabBase
		{
			public bool Port(string text) { return ValidatePort(Box(text)); }
			public bool Server(string text) { return ValidateServer(Box(text)); }
			public bool User(string text) { return ValidateUser(Box(text)); }
			public bool URL(string text) { return ValidateURL(Box(text)); }
			public bool MailsPerPage(string text) { return ValidateMailsPerPage(Box(text)); }
			public bool NotEmpty(string text) { return ValidateNotEmpty(Box(text)); }
			static TextBox Box(string text) { TextBox box = new TextBox(); box.Text = text; return box; }
		}

		[Fact]
		public void PortMustBeANumberFrom1To65535()
		{
			Tab tab = new Tab();
			Assert.True(tab.Port("65535"));
			Assert.False(tab.Port("65536"));
			Assert.False(tab.Port("0"));
			Assert.False(tab.Port("port"));
		}

		[Fact]
		public void ServerAllowsLettersDigitsHyphenAndDotUpTo255()
		{
			Tab tab = new Tab();
			Assert.True(tab.Server("mail-1.example"));
			Assert.False(tab.Server("mail_1"));
			Assert.False(tab.Server(""));
			Assert.False(tab.Server(new string('a', 256)));
		}

		[Fact]
		public void UserIsUpTo20CharactersWithoutReservedOnes()
		{
			Tab tab = new Tab();
			Assert.True(tab.User("admin"));
			Assert.False(tab.User(new string('u', 21)));
			Assert.False(tab.User("admin@local"));
		}

		[Fact]
		public void URLRefusesAmpersandPlusAtAndPercent()
		{
			Tab tab = new Tab();
			Assert.True(tab.URL("http://host/My Site"));
			Assert.False(tab.URL("http://host/?a=1&b=2"));
		}

		[Fact]
		public void ItemsPerPageMustBeFrom1To9999()
		{
			Tab tab = new Tab();
			Assert.True(tab.MailsPerPage("9999"));
			Assert.False(tab.MailsPerPage("10000"));
			Assert.False(tab.MailsPerPage("ten"));
		}

		[Fact]
		public void NotEmptyTakesWhitespace()
		{
			Tab tab = new Tab();
			Assert.True(tab.NotEmpty(" "));
			Assert.False(tab.NotEmpty(""));
		}
	}
}
