/*
 * Builds the two sites with the isConfigured setting either "0" or left out, through two
 * SitesFixture subclasses that pass that value to the base constructor. One test class takes both
 * fixtures, and xUnit creates each fixture once for that class. The tests send fresh sessions to
 * the login, start and register pages and expect the not-configured page in place of each.
 */
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>Both sites with isConfigured 0 in their Web.config.</summary>
	public class NotConfiguredSitesFixture : SitesFixture
	{
		/// <summary>
		/// The string passed to the base constructor becomes the isConfigured value.
		/// </summary>
		public NotConfiguredSitesFixture() : base("0")
		{
		}
	}

	/// <summary>Both sites without isConfigured in their Web.config.</summary>
	public class UnsetConfiguredSitesFixture : SitesFixture
	{
		/// <summary>
		/// A null value tells the base fixture to leave isConfigured out.
		/// </summary>
		public UnsetConfiguredSitesFixture() : base(null)
		{
		}
	}

	/// <summary>The sites before the configuration tool has saved their settings.</summary>
	public class NotConfiguredTests : IClassFixture<NotConfiguredSitesFixture>, IClassFixture<UnsetConfiguredSitesFixture>
	{
		readonly NotConfiguredSitesFixture m_sites;
		readonly UnsetConfiguredSitesFixture m_unset;

		public NotConfiguredTests(NotConfiguredSitesFixture sites, UnsetConfiguredSitesFixture unset)
		{
			m_sites = sites;
			m_unset = unset;
		}

		[Fact]
		public void SitesWithoutTheSettingShowTheNotConfiguredPage()
		{
			Assert.Contains("Not configured", new SiteSession(m_unset.ConsoleUrl).Get("Login.aspx"));
			Assert.Contains("Not configured", new SiteSession(m_unset.MailUrl).Get("Default.aspx"));
		}

		[Fact]
		public void EveryPageShowsTheNotConfiguredPageAloneFromTheFirstRequest()
		{
			// Each entry pairs a site's base URL with a page of that site; the quarantine site is
			// checked on two pages.
			foreach (string[] site in new[] { new[] { m_sites.ConsoleUrl, "Login.aspx" }, new[] { m_sites.MailUrl, "Default.aspx" }, new[] { m_sites.MailUrl, "Register.aspx" } })
			{
				SiteSession browser = new SiteSession(site[0]);
				// This is the session's first request, before any other page has been visited.
				string first = browser.Get(site[1]);
				string alone = browser.Get("NotConfigured.aspx");
				// Requires the response to begin as markup, so neither an empty body nor plain
				// text passes.
				Assert.StartsWith("<", alone);
				Assert.Contains("Not configured", alone);
				// The first response must equal the not-configured page exactly, with nothing of
				// the requested page around it.
				Assert.Equal(alone, first);
				// Ten more requests must each return the same page, so the result does not change
				// once the session exists.
				for (int i = 0; i < 10; i++)
					Assert.Equal(alone, browser.Get(site[1]));
			}
		}
	}
}
