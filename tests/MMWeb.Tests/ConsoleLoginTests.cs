using System.Text.RegularExpressions;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>Logging in to the admin console over HTTP (003_MMWebConsole behind ./start.sh).</summary>
	public class ConsoleLoginTests : IClassFixture<SitesFixture>
	{
		readonly SitesFixture m_sites;
		readonly SiteSession m_browser;

		public ConsoleLoginTests(SitesFixture sites)
		{
			m_sites = sites;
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
		public void EmptyPasswordIsRefusedWithTheRequiredMessage()
		{
			string html = m_browser.PostBack("txtUsername", "ARRAY\\admin", "txtPwd", "");

			Assert.Contains("You must enter a username and a password.", html);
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

		[Fact]
		public void SyncedTreeLeavesOutDeletedFoldersAndSelectsTheListedDay()
		{
			SiteSession browser = m_sites.SignInToConsole("ARRAY\\admin", "admin123");
			// The sample's deleted folder (Old Rules, in Content Security) is shown in neither build.
			foreach (string tree in new[] { "Tree.aspx?folderid=4", "Tree.aspx?folderid=4&sync=1" })
			{
				Assert.Contains("> Virus</a>", browser.Get(tree));
				Assert.DoesNotContain("Old Rules", browser.Html);
			}

			// A mail list hands the tree its path (Parked: the second folder, with one day), which
			// the tree then selects.
			string path = Regex.Match(browser.Get("Mails.aspx?dayfolderid=6;0&folderid=6"), "SyncTree\\(\"([^\"]+)\"\\)").Groups[1].Value;
			browser.Get("tree.aspx");
			string synced = browser.PostBack("__EVENTTARGET", "TreeView1", "__EVENTARGUMENT", "syncit", "hidGoTo", path);
			Assert.Contains("href=\"Mails.aspx?dayfolderid=6;0&amp;folderid=6\" target=\"frmMails\" class=\"selected\"", synced);
		}

		[Fact]
		public void EachPageActsWithTheRightsOfTheSignedInAccount()
		{
			// ARRAY\reader may connect and read the Spam folder, nothing more; ARRAY\admin may do all.
			foreach (string[] account in new[] { new[] { "ARRAY\\admin", "admin123" }, new[] { "ARRAY\\reader", "reader123" } })
			{
				bool admin = account[0] == "ARRAY\\admin";
				SiteSession browser = m_sites.SignInToConsole(account[0], account[1]);
				string tree = browser.Html;
				foreach (string node in new[] { "> Servers</a>", "> Alert History</a>", "MMToday.aspx" })
					Assert.Equal(admin, tree.Contains(node));
				string mails = browser.Get("Mails.aspx?dayfolderid=3;1&folderid=3");
				Assert.Contains(">You have won!</a>", mails);
				foreach (string button in new[] { "Release", "Forward", "Delete" })
					Assert.Equal(admin, mails.Contains("value=\"" + button + "\""));
			}
		}
	}
}
