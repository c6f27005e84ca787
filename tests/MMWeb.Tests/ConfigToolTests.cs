/*
 * Drives the configuration tool's forms and tabs against per-test copies of both sites' Web.config
 * and of the metabase file, with each copy's arrayMgrPort pointed at the process that
 * ArrayManagerFixture started. DisplayFixture makes sure an X display exists before any form is
 * built. The constructor writes the copies, sets the metabase path and MONO_REGISTRY_PATH, and
 * stores each tab's registry Location, all before any test creates a tab. Dialogs<T> polls for
 * modal forms on a timer, so a ShowDialog call or a save that shows a message box does not block
 * the test. The nested Tab class exposes MarshalTabBase's protected validators so single strings
 * can be checked against their ranges.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using MMWebConfig;
using MMWebInterface;
using MMWebLibrary;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>
	/// The configuration tool's forms and text boxes need an X display. Without one
	/// an Xvfb is started; the connection held here keeps it up until this process ends, and then
	/// it ends too (-terminate).
	/// </summary>
	public sealed class DisplayFixture
	{
		[DllImport("libc")]
		static extern int setenv(string name, string value, int overwrite);
		[DllImport("libX11")]
		static extern IntPtr XOpenDisplay(IntPtr name);
		/// <summary>
		/// Static, so a later instance of the fixture in this process sees the open connection and
		/// returns early instead of starting a second Xvfb.
		/// </summary>
		static IntPtr display;

		public DisplayFixture()
		{
			// When DISPLAY is already set, that display is used as it is and nothing is started.
			if (display != IntPtr.Zero || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
				return;
			// -displayfd 1 makes Xvfb choose a free display number and write it to standard
			// output, so output is redirected and its first line is read below.
			ProcessStartInfo info = new ProcessStartInfo("Xvfb", "-displayfd 1 -terminate -nolisten tcp -screen 0 640x480x24");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			Process xvfb = Process.Start(info);
			// Windows Forms opens the display named by the native environment.
			setenv("DISPLAY", ":" + xvfb.StandardOutput.ReadLine(), 1);
			// A null name opens the display named by DISPLAY, which is the one just set; holding
			// the handle keeps Xvfb running.
			display = XOpenDisplay(IntPtr.Zero);
		}
	}

	/// <summary>
	/// The configuration tool's jobs, on copies of the two sites' Web.config and of the IIS stand-in's
	/// file (laid out as in the repository, so the file's relative paths find the copies), with the
	/// sites' registry Location values in a registry store of the test run's own.
	/// </summary>
	public class ConfigToolTests : IClassFixture<DisplayFixture>, IClassFixture<ArrayManagerFixture>
	{
		/// <summary>
		/// Static, so every test instance in the run uses the same store folder, because Mono would
		/// not read a folder set after the registry was first used.
		/// </summary>
		static readonly string s_registry = Path.Combine(Path.GetTempPath(), "mmweb-registry-" + Guid.NewGuid().ToString("N"));
		readonly ArrayManagerFixture m_am;
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets fresh copies in its own
		/// folder and can edit them freely.
		/// </summary>
		readonly string m_dir = Path.Combine(Path.GetTempPath(), "mmweb-config-" + Guid.NewGuid().ToString("N"));

		public ConfigToolTests(ArrayManagerFixture am)
		{
			m_am = am;
			foreach (string site in new[] { "003_MMWebConsole", "004_MMWebMail" })
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(ArrayManagerFixture.RepoRoot, site, "Web.config"));
				// Rewrites the port so the tabs connect to the process the fixture started rather
				// than to the port in the repository's file.
				new AppSettings().SetSettingValue(doc, "arrayMgrPort", am.Port.ToString());
				doc.Save(Path.Combine(Directory.CreateDirectory(Path.Combine(m_dir, site)).FullName, "Web.config"));
			}
			// The copy sits under stubs/IIS inside m_dir, so the file's relative paths lead to the
			// copied sites.
			string metabase = Path.Combine(Directory.CreateDirectory(Path.Combine(m_dir, "stubs", "IIS")).FullName, "metabase.xml");
			File.Copy(Path.Combine(ArrayManagerFixture.RepoRoot, "stubs", "IIS", "metabase.xml"), metabase);
			// Must be set before any tab reads IIS.Metabase, which is why it is done in the
			// constructor.
			Environment.SetEnvironmentVariable(IIS.Metabase.PathVariable, metabase);
			// Mono reads the store's folder when the registry is first used.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", s_registry);
			SetLocation(typeof(AdminWebConsole), "MMWebConsole");
			SetLocation(typeof(SpamSelfMgmt), "MMWebMail");
		}

		/// <summary>What the installer writes: the site's virtual directory under the key the tab reads.</summary>
		static void SetLocation(Type tab, string virtualDirectory)
		{
			// Reads the tab's private static key through reflection, so the value lands exactly
			// where the tab looks; a renamed field makes GetField return null and the constructor
			// throw.
			string key = (string)tab.GetField("m_regPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// CreateSubKey opens the key if it exists, so running this again for each test only
			// overwrites Location.
			Registry.LocalMachine.CreateSubKey(key).SetValue("Location", virtualDirectory);
		}

		string Config(string site)
		{
			return Path.Combine(m_dir, site, "Web.config");
		}

		/// <summary>Edits the copy of a site's Web.config as a person might by hand.</summary>
		void Edit(string site, string pattern, string replacement)
		{
			// Singleline lets '.' cross line breaks, which patterns such as the multi-line
			// authentication block need.
			File.WriteAllText(Config(site), Regex.Replace(File.ReadAllText(Config(site)), pattern, replacement, RegexOptions.Singleline));
		}

		static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches nested controls too; an unknown name leaves the array empty, and indexing
			// it throws, which fails the test at that point.
			return (T)parent.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Until disposed, answers the modal forms that the code under test shows: the first form of
		/// type T is handed to answer, every other one (message boxes) is closed.
		/// </summary>
		sealed class Dialogs<T> : IDisposable where T : Form
		{
			/// <summary>
			/// A Windows Forms timer ticks through the message loop, which keeps running inside a
			/// modal loop, so it still fires while ShowDialog blocks the test.
			/// </summary>
			readonly Timer m_timer = new Timer();

			public Dialogs(Action<T> answer)
			{
				m_timer.Interval = 50;
				m_timer.Tick += delegate
				{
					// Only modal forms are touched, so a MainForm shown with Show stays open;
					// ToArray takes a snapshot because Close changes OpenForms.
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
					{
						if (form is T && answer != null)
						{
							// Answered from the form's own loop, so a message box it shows is closed here.
							form.BeginInvoke(answer, form);
							// Cleared so answer runs once; any later form of type T, and any
							// message box it raises, is closed on a following tick.
							answer = null;
						}
						else
							form.Close();
					}
				};
				m_timer.Start();
			}

			public void Dispose()
			{
				// Stops the ticks; a modal form shown after this is no longer answered.
				m_timer.Dispose();
			}
		}

		[Fact]
		public void MainFormFillsBothTabsAndCancelWritesNothing()
		{
			string console = File.ReadAllText(Config("003_MMWebConsole")), mail = File.ReadAllText(Config("004_MMWebMail"));
			// A null answer closes every modal form, such as message boxes raised while the form
			// loads.
			using (new Dialogs<Form>(null))
			using (MainForm form = new MainForm())
			{
				form.Show();
				TabControl tabs = Find<TabControl>(form, "tabControl");
				tabs.SelectedIndex = 1;
				Assert.Equal("5", Find<TextBox>(tabs.TabPages[0], "txtMailsPerPage").Text);
				Assert.Equal("ssm123", Find<TextBox>(tabs.TabPages[1], "passwordTextBox").Text);
				Button apply = Find<Button>(form, "btnApply");
				// Apply starts disabled and an edit on the second page enables it; Cancel then
				// hides the form, and the comparisons after the using block show that neither file
				// changed.
				Assert.False(apply.Enabled);
				Find<TextBox>(tabs.TabPages[1], "txtMailsPerPage").Text = "9";
				Assert.True(apply.Enabled);
				Find<Button>(form, "btnCancel").PerformClick();
				Assert.False(form.Visible);
			}
			Assert.Equal(console, File.ReadAllText(Config("003_MMWebConsole")));
			Assert.Equal(mail, File.ReadAllText(Config("004_MMWebMail")));
		}

		[Fact]
		public void ConsoleTabChecksTheConnectionRollsBackAFailedSaveAndSaves()
		{
			AdminWebConsole tab = new AdminWebConsole();
			Assert.True(tab.OnEnter());
			Find<TextBox>(tab, "usrTextBox").Text = "config";
			Find<TextBox>(tab, "domainTextBox").Text = "ARRAY";
			Find<TextBox>(tab, "pwdTextBox").Text = "wrong";
			Find<RadioButton>(tab, "windowsAuthRadioButton").Checked = true;
			Find<TextBox>(tab, "txtMailsPerPage").Text = "7";
			string config = Config("003_MMWebConsole"), original = File.ReadAllText(config);
			using (new Dialogs<Form>(null))
			{
				// The first save fails on the wrong password, before anything is written.
				Assert.False(tab.SaveSettings(true));
				Find<TextBox>(tab, "pwdTextBox").Text = "config123";
				// Someone breaks the file while the tab is open: the save fails after setting IIS.
				File.WriteAllText(config, "broken");
				Assert.False(tab.SaveSettings(true));
				// The failed save leaves the file as it was before the break and the metabase at
				// AuthFlags 1; the next save, with the good file content back, succeeds.
				Assert.Equal(original, File.ReadAllText(config));
				Assert.Equal(1, IIS.Metabase.Read("MMWebConsole").AuthFlags);
				Assert.True(tab.SaveSettings(true));
			}
			// With the Windows radio button chosen, the successful save sets AuthFlags to 4 and
			// authMode to "1".
			Assert.Equal(4, IIS.Metabase.Read("MMWebConsole").AuthFlags);
			XmlDocument doc = new XmlDocument();
			doc.Load(config);
			Assert.Equal("7", new AppSettings().GetSettingValue(doc, "pageSize"));
			Assert.Equal("1", new AppSettings().GetSettingValue(doc, "authMode"));
		}

		[Fact]
		public void QuarantineTabSavesAndRegistersTheSite()
		{
			SpamSelfMgmt tab = new SpamSelfMgmt();
			Assert.True(tab.OnEnter());
			Find<TextBox>(tab, "urlTextBox").Text = "http://127.0.0.1:8082/quarantine";
			Find<ComboBox>(tab, "logoutComboBox").Text = "2 hours";
			string config = Config("004_MMWebMail"), original = File.ReadAllText(config);
			using (new Dialogs<Form>(null))
			{
				// The file broken while the tab is open: the save fails after setting IIS and registering the site.
				File.WriteAllText(config, "broken");
				Assert.False(tab.SaveSettings(true));
				Assert.Equal(original, File.ReadAllText(config));
				// The failed save leaves the timeout at 30 minutes; the successful one stores "2
				// hours" as 120.
				Assert.Equal(30, IIS.Metabase.Read("MMWebMail").TimeoutMinutes);
				Assert.True(tab.SaveSettings(true));
			}
			Assert.Equal(120, IIS.Metabase.Read("MMWebMail").TimeoutMinutes);
			XmlDocument doc = new XmlDocument();
			doc.Load(config);
			Assert.Equal("http://127.0.0.1:8082/quarantine", new AppSettings().GetSettingValue(doc, "siteURL"));
			// The quarantine site reads the password with this key and IV (Global.asax.cs, SessionSettings.cs).
			Assert.Equal("ssm123", PasswordEncrypt.Decrypt(new AppSettings().GetSettingValue(doc, "arrayMgrPassword"), "KEY_PLACEHOLDER_", "IV_PLACE"));
			// The Array Manager links its mails to the registered site.
			SpamManager manager = new SpamManager();
			// Signing in with the credentials the tab saved and creating a user makes the process
			// write a mail to the outbox, which must carry the saved URL.
			Assert.True(manager.Connect(ArrayManagerFixture.Server, m_am.Port, "ssmsite", "ARRAY", "ssm123"));
			Assert.True(manager.CreateUserAndEmailPassword("dave@example.com"));
			Assert.Contains(Directory.GetFiles(m_am.Outbox).Select(File.ReadAllText), mail => mail.Contains("http://127.0.0.1:8082/quarantine"));
		}

		[Fact]
		public void UserAuthModeOKSetsTheModeOnTheArrayManager()
		{
			SpamManager manager = new SpamManager();
			Assert.True(manager.Connect(ArrayManagerFixture.Server, m_am.Port, "ssmsite", "ARRAY", "ssm123"));
			// Opened with Combined, so a change to ssmAuthNTLM shows that OK wrote the new mode.
			using (UserAuthMode dialog = new UserAuthMode(manager, SSMAuthMode.Combined, true))
			using (new Dialogs<UserAuthMode>(d =>
			{
				Find<ComboBox>(d, "modeComboBox").SelectedItem = SSMAuthMode.ssmAuthNTLM;
				Find<CheckBox>(d, "enableADCheckBox").Checked = false;
				Find<Button>(d, "btnOK").PerformClick();
			}))
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
			// Seeded with values the assertions reject, so passing them proves
			// GetAuthenticationMode overwrote both.
			SSMAuthMode mode = SSMAuthMode.LoginBy;
			bool enableAD = true;
			manager.GetAuthenticationMode(ref mode, ref enableAD);
			Assert.Equal(SSMAuthMode.ssmAuthNTLM, mode);
			Assert.False(enableAD);
		}

		[Fact]
		public void AdvancedSessionStateAndGeneratedKeysAreAppliedToTheQuarantineSite()
		{
			string validationKey = null;
			using (MainForm form = new MainForm())
			{
				form.Show();
				TabControl tabs = Find<TabControl>(form, "tabControl");
				tabs.SelectedIndex = 1;
				using (new Dialogs<SpamMgmt_Advanced>(d =>
				{
					Find<RadioButton>(d, "radStateServer").Checked = true;
					Find<RadioButton>(d, "radSpecifyAuthKeys").Checked = true;
					Find<Button>(d, "btnGenerateKeys").PerformClick();
					// Read while the dialog is still open, after Generate Keys fills the box.
					validationKey = Find<TextBox>(d, "txtValidationKey").Text;
					Find<Button>(d, "btnOK").PerformClick();
				}))
				{
					Find<Button>(tabs.TabPages[1], "advancedButton").PerformClick();
					Find<Button>(form, "btnApply").PerformClick();
				}
			}
			XmlDocument doc = new XmlDocument();
			doc.Load(Config("004_MMWebMail"));
			Assert.Equal("StateServer", doc.SelectSingleNode("configuration/system.web/sessionState/@mode").Value);
			// 128 upper-case hex digits encode a 64-byte key.
			Assert.Matches("^[0-9A-F]{128}$", validationKey);
			Assert.Equal(validationKey, doc.SelectSingleNode("configuration/system.web/machineKey/@validationKey").Value);
		}

		/// <summary>Opens the quarantine tab's advanced settings, answers them, then saves the tab.</summary>
		void AnswerAdvancedAndSave(Action<SpamMgmt_Advanced> answer)
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				TabControl tabs = Find<TabControl>(form, "tabControl");
				tabs.SelectedIndex = 1;
				using (new Dialogs<SpamMgmt_Advanced>(answer))
				{
					Find<Button>(tabs.TabPages[1], "advancedButton").PerformClick();
					Find<TextBox>(tabs.TabPages[1], "txtMailsPerPage").Text = "3";
					Find<Button>(form, "btnApply").PerformClick();
				}
			}
		}

		[Fact]
		public void AdvancedKeepsSessionStateOffAndAddsKeysToAMachineKeyWithoutThem()
		{
			// Done before MainForm is built, so the tab reads the edited file.
			Edit("004_MMWebMail", "<sessionState mode=\"InProc\"", "<sessionState mode=\"Off\"");
			Edit("004_MMWebMail", "<machineKey [^>]*>", "<machineKey validation=\"SHA1\" />");
			string validationKey = null;
			AnswerAdvancedAndSave(d =>
			{
				Find<Button>(d, "btnGenerateKeys").PerformClick();
				validationKey = Find<TextBox>(d, "txtValidationKey").Text;
				Find<Button>(d, "btnOK").PerformClick();
			});
			XmlDocument doc = new XmlDocument();
			doc.Load(Config("004_MMWebMail"));
			Assert.Equal("Off", doc.SelectSingleNode("configuration/system.web/sessionState/@mode").Value);
			Assert.Equal(validationKey, doc.SelectSingleNode("configuration/system.web/machineKey/@validationKey").Value);
		}

		[Fact]
		public void AdvancedOKRefusedForMissingKeysAndThenCancelledChangesNothing()
		{
			Edit("004_MMWebMail", "<machineKey [^>]*>", "");
			AnswerAdvancedAndSave(d =>
			{
				Find<RadioButton>(d, "radStateServer").Checked = true;
				Find<RadioButton>(d, "radSpecifyAuthKeys").Checked = true;
				// OK is refused for the missing keys, the message box is closed by the timer, and
				// Cancel then closes the still-open dialog.
				Find<Button>(d, "btnOK").PerformClick();
				Find<Button>(d, "btnCancel").PerformClick();
			});
			XmlDocument doc = new XmlDocument();
			doc.Load(Config("004_MMWebMail"));
			// The page size is saved while the session state stays InProc and no machineKey
			// element is added.
			Assert.Equal("3", new AppSettings().GetSettingValue(doc, "SSMPageSize"));
			Assert.Equal("InProc", doc.SelectSingleNode("configuration/system.web/sessionState/@mode").Value);
			Assert.Null(doc.SelectSingleNode("configuration/system.web/machineKey"));
		}

		[Fact]
		public void BothTabsSaveAWindowsConfigWithoutAFormsElement()
		{
			// The lazy .*? replaces only the first Forms block, up to its closing tag.
			Edit("003_MMWebConsole", "<authentication mode=\"Forms\">.*?</authentication>", "<authentication mode=\"Windows\" />");
			Edit("004_MMWebMail", "<authentication mode=\"Forms\">.*?</authentication>", "<authentication mode=\"Windows\" />");
			AdminWebConsole console = new AdminWebConsole();
			Assert.True(console.OnEnter());
			Find<TextBox>(console, "usrTextBox").Text = "config";
			Find<TextBox>(console, "domainTextBox").Text = "ARRAY";
			Find<TextBox>(console, "pwdTextBox").Text = "config123";
			SpamSelfMgmt mail = new SpamSelfMgmt();
			Assert.True(mail.OnEnter());
			using (new Dialogs<Form>(null))
			{
				Assert.True(console.SaveSettings(true));
				Assert.True(mail.SaveSettings(true));
			}
		}

		/// <summary>
		/// Box wraps each string in a TextBox because the validators take controls.
		/// </summary>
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
			// 256 characters, one more than the 255 allowed.
			Assert.False(tab.Server(new string('a', 256)));
		}

		[Fact]
		public void UserIsUpTo20CharactersWithoutReservedOnes()
		{
			Tab tab = new Tab();
			Assert.True(tab.User("admin"));
			// 21 characters, one more than the 20 allowed.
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
