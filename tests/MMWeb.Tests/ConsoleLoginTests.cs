using Xunit;

namespace MMWeb.Tests
{
	/// <summary>Logging in to the admin console over HTTP (003_MMWebConsole behind ./start.sh).</summary>
	public class ConsoleLoginTests : IClassFixture<SitesFixture>
	{
		readonly SiteSession m_browser;

		public ConsoleLoginTests(SitesFixture sites)
		{
			m_browser = new SiteSession(sites.ConsoleUrl);
			m_browser.Get("");
		}

		[Fact]
		public void WrongPasswordIsRefusedWithTheLoginMessage()
		{
			string html = m_browser.PostBack("txtUsername", "ARRAY\\admin", "txtPwd", "wrong");

			Assert.EndsWith("/Login.aspx", m_browser.Url.AbsolutePath);
			Assert.Contains("Unable to connect to Array Manager", html);
		}

		[Fact]
		public void AccountWithoutTheConsoleRightIsRefused()
		{
			string html = m_browser.PostBack("txtUsername", "ARRAY\\config", "txtPwd", "config123");

			Assert.Contains("insufficient access rights", html);
		}

		[Fact]
		public void AdministratorReachesTheFramesAndTheFolderTree()
		{
			string frames = m_browser.PostBack("txtUsername", "ARRAY\\admin", "txtPwd", "admin123");
			Assert.Equal("/Default.aspx", m_browser.Url.AbsolutePath);
			Assert.Contains("name=\"frmMails\"", frames);

			// The tree frame loads the servers and folders; selecting a folder inside a container
			// then opens the branches down to it.
			Assert.Contains("> Folders</a>", m_browser.Get("tree.aspx"));
			string tree = m_browser.Get("Tree.aspx?folderid=4");
			foreach (string folder in new[] { "Content Security", "Virus", "Attachments", "Spam", "Parked", "Recycle Bin" })
				Assert.Contains("> " + folder + "</a>", tree);
			Assert.Contains("href=\"FolderContents.aspx?folderid=3\" target=\"frmMails\"", tree);
		}
	}
}
