using Xunit;

namespace MMWeb.Tests
{
	/// <summary>Both sites with isConfigured 0 in their Web.config.</summary>
	public class NotConfiguredSitesFixture : SitesFixture
	{
		public NotConfiguredSitesFixture() : base("0")
		{
		}
	}

	/// <summary>The sites before the configuration tool has saved their settings.</summary>
	public class NotConfiguredTests : IClassFixture<NotConfiguredSitesFixture>
	{
		readonly NotConfiguredSitesFixture m_sites;

		public NotConfiguredTests(NotConfiguredSitesFixture sites)
		{
			m_sites = sites;
		}

		[Fact]
		public void EveryPageShowsTheNotConfiguredPageAloneFromTheFirstRequest()
		{
			foreach (string[] site in new[] { new[] { m_sites.ConsoleUrl, "Login.aspx" }, new[] { m_sites.MailUrl, "Default.aspx" }, new[] { m_sites.MailUrl, "Register.aspx" } })
			{
				SiteSession browser = new SiteSession(site[0]);
				string first = browser.Get(site[1]);
				string alone = browser.Get("NotConfigured.aspx");
				Assert.StartsWith("<", alone);
				Assert.Contains("Not configured", alone);
				Assert.Equal(alone, first);
				for (int i = 0; i < 10; i++)
					Assert.Equal(alone, browser.Get(site[1]));
			}
		}
	}
}
