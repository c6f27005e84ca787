/*
 * Drives the admin console over HTTP and checks either its raw markup or the tag-free text that
 * Text produces. xUnit creates a new class instance for every test, so the constructor signs in
 * again each time, while every test of the class shares one SitesFixture. The fixture supplies the
 * session and reads the mail that the console sends. A session's Html and Url hold its last
 * response, and the posts act on that page, so each test loads a page before posting to it.
 * ServersAndServices reads the alert rows from that same last response.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>
	/// The admin console's dashboard, alerts, server and queued-domain pages over HTTP
	/// (003_MMWebConsole behind ./start.sh), signed in as the sample administrator. Each test acts
	/// on items of its own, so the order they run in does not matter.
	/// </summary>
	public class ConsoleServerTests : IClassFixture<SitesFixture>
	{
		/// <summary>
		/// Shared by every test of this class; here it is used only to look up notices that reach
		/// the outbox.
		/// </summary>
		readonly SitesFixture m_sites;
		/// <summary>
		/// A new signed-in session for each test, because xUnit constructs the class once per test.
		/// Its Html holds the page that the next PostBack or PostBackFrom submits.
		/// </summary>
		readonly SiteSession m_console;

		public ConsoleServerTests(SitesFixture sites)
		{
			m_sites = sites;
			// Signs in as the console's sample administrator account, so every page that follows
			// is served to that account.
			m_console = sites.SignInToConsole("ARRAY\\admin", "admin123");
		}

		/// <summary>The page's text without tags and scripts, white space collapsed.</summary>
		static string Text(string html)
		{
			// Runs in three steps. First it replaces whole script blocks and every remaining tag
			// with a space, where Singleline lets the lazy .*? cross newlines inside a script.
			// Then it decodes entities and finally collapses runs of white space. For example,
			// "<td>Total messages</td>\n<td>3140</td>" becomes " Total messages 3140 ". Decoding
			// before stripping would turn an encoded "&lt;" into a tag opener and strip real text.
			return Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<script.*?</script>|<[^>]+>", " ", RegexOptions.Singleline)), "\\s+", " ");
		}

		/// <summary>
		/// Asks the server page for a service id that the other tests never use, then checks the
		/// raw markup so the error element's id and its message are matched together.
		/// </summary>
		[Fact]
		public void FaultShowsTheErrorPageWithItsMessage()
		{
			string html = m_console.Get("Server.aspx?ServerId=1&ServiceId=9");

			Assert.Contains("id=\"errMsg\">Badly formed request to Server.aspx<", html);
		}

		[Fact]
		public void TodayShowsServersStatisticsAndLicenceAndHidesSections()
		{
			// Table cells become one space-separated phrase, so each assertion reads as a row of
			// the dashboard.
			string today = Text(m_console.Get("MMToday.aspx"));
			Assert.Contains("2 server(s), 1 with errors.", today);
			Assert.Contains("MAIL02 Sender service is not running", today);
			Assert.Contains("The Sender service on MAIL02 is not running.", today);
			Assert.Contains("Total messages 3140", today);
			Assert.Contains("Blacklisted hosts 66", today);
			Assert.Contains("Attachments 68", today);
			Assert.Contains("Spam definitions version 3.1.0412", today);
			Assert.Contains("Licensed users 500 Users seen 342", today);

			// Posts every hide flag: only the server summary and the licence section are set to
			// true, and the other sections stay shown.
			today = Text(m_console.PostBack("hideServerSummary", "true", "hideMailStatistics", "false", "hideBlockedContent", "false",
				"hideQuarantineFolders", "false", "hideBlockedPolicy", "false", "hideLicenseInfo", "true"));
			// The server names appear only in the hidden summary, so their absence proves the
			// summary is gone, while the statistics checked below remain.
			Assert.DoesNotContain("MAIL02", today);
			Assert.DoesNotContain("Licensed users", today);
			Assert.Contains("Total messages 3140", today);
		}

		[Fact]
		public void FailedSpamDefinitionUpdateFollowsTheLastCheck()
		{
			// The leading space checks that the failure text follows directly after the preceding
			// text once tags are stripped and white space is collapsed.
			Assert.Contains(" Failed: The update server could not be reached.", Text(m_console.Get("MMToday.aspx")));
		}

		[Fact]
		public void AlertsAreListedNewestFirstAndSortedByServer()
		{
			// The links spell the page Alerts.aspx; the file is alerts.aspx.
			m_console.Get("Alerts.aspx");
			// The default order, newest first, lists the second server's Sender alert twice.
			Assert.Equal(new[] { "MAIL01 Controller", "MAIL02 Sender", "MAIL01 Receiver", "MAIL02 Sender" }, ServersAndServices());
			Assert.Contains("The DNS server could not be reached.", m_console.Html);

			// Posts from the grid's first header control with the sort fields set. After this post
			// the rows group by server, so only the server half of each pair is compared.
			m_console.PostBackFrom("dgAlerts$ctl00$ctl01", "hidSortExpression", "Time", "hidSortAscending", "False");
			Assert.Equal(new[] { "MAIL01", "MAIL01", "MAIL02", "MAIL02" }, ServersAndServices().Select(s => s.Split(' ')[0]));
		}

		string[] ServersAndServices()
		{
			// Matches a server cell directly followed by a service cell in the raw markup and
			// joins them with a space, in page order. Only server names of "MAIL0" plus one digit
			// are counted.
			return Regex.Matches(m_console.Html, "<td>(MAIL0\\d)</td><td>(\\w+)</td>").Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
		}

		[Fact]
		public void ServersAndTheirServicesAreShown()
		{
			string servers = Text(m_console.Get("ServerInfo.aspx"));
			// One server's row read as a single line: name, description, site and version.
			Assert.Contains("MAIL01 Main mail server Head office 6.2.0", servers);
			Assert.Contains("Branch office 6.2.0", servers);
			Assert.Contains("Sender service is not running", servers);

			// Without a ServiceId the page lists the server's services with their states. The
			// stopped Sender also shows its message on the Domains row.
			string server = Text(m_console.Get("Server.aspx?ServerId=2"));
			Assert.Contains("Receiver Running. 1 thread(s) currently active", server);
			Assert.Contains("Sender Sender service is not running.", server);
			Assert.Contains("Domains Sender service is not running.", server);

			// ServiceId 0 shows the receiver's active threads; each assertion checks one thread's
			// three cells in order.
			string receiver = Text(m_console.Get("Server.aspx?ServerId=1&ServiceId=0"));
			Assert.Contains("news@example.org alice@example.com mail.example.org", receiver);
			Assert.Contains("carol@example.net bob@example.com smtp.example.net", receiver);
		}

		[Fact]
		public void SenderKillsTheMessageOfAThreadWithANotice()
		{
			// ServiceId 2 lists the sender's threads with the domain, message name and size of
			// each.
			string sender = Text(m_console.Get("Server.aspx?ServerId=1&ServiceId=2"));
			Assert.Contains("example.net B4F0A1C2.0001 10.0 KB", sender);

			// Posts the sender page back with mode 1, notify 1 and one ticked message name. The
			// message leaves the list, another message of the same batch stays, and a notice
			// reaches the outbox.
			sender = Text(m_console.PostBack("hidMode", "1", "hidNotify", "1", "chkMail", "B4F0A1C2.0001"));
			Assert.DoesNotContain("B4F0A1C2.0001", sender);
			Assert.Contains("B4F0A1C2.0002", sender);
			// OutboxMail finds the notice by its subject; the notice is addressed to the killed
			// message's sender.
			Assert.Contains("To: alice@example.com", m_sites.OutboxMail("Undeliverable: B4F0A1C2.0001"));
		}

		[Fact]
		public void QueuedDomainsAreProcessedDialledAndKilled()
		{
			// ServiceId -1 is the queued-domains view. No domain is marked to send immediately
			// yet.
			string domains = Text(m_console.Get("Server.aspx?ServerId=1&ServiceId=-1"));
			Assert.Contains("example.net No 2 3", domains);
			Assert.Contains("example.org Yes", domains);
			Assert.DoesNotContain("Immediately", domains);

			// The ticked value joins the domain name and its flag with "+". Mode 5 marks only that
			// domain as Immediately, and the other domain keeps its row unchanged.
			domains = Text(m_console.PostBack("hidMode", "5", "hidNotify", "0", "chkMail", "example.org+True"));
			Assert.Matches("example.org Yes \\d+ 1 Immediately", domains);
			Assert.DoesNotMatch("example.net No 2 3 Immediately", domains);

			// Dialling now sends the whole queue now.
			m_console.Get("Server.aspx?ServerId=1&ServiceId=2");
			// Mode 7 is posted from the sender page loaded just before. Afterwards, the domains
			// list shows the other domain as Immediately too.
			m_console.PostBack("hidMode", "7", "hidNotify", "0");
			Assert.Contains("example.net No 2 3 Immediately", Text(m_console.Get("Server.aspx?ServerId=1&ServiceId=-1")));

			// Mode 6 with notify 0 removes the ticked domain from the list. No "Undeliverable"
			// notice is sent for the message that was queued for it.
			domains = Text(m_console.PostBack("hidMode", "6", "hidNotify", "0", "chkMail", "example.net+False"));
			Assert.DoesNotContain("example.net", domains);
			Assert.Contains("example.org", domains);
			Assert.Null(m_sites.OutboxMail("Undeliverable: Quarterly figures"));
		}

		[Fact]
		public void DomainShowsItsMXRecordsAndKillsAMessageWithANotice()
		{
			// The domain page takes its server, domain name and special-route flag from the query
			// string. It shows the last error, the MX records and the queued messages.
			string domain = Text(m_console.Get("domain.aspx?serverId=1&domainName=example.org&specialRoute=True"));
			Assert.Contains("Last error Connection timed out", domain);
			Assert.Contains("relay.example.org Special Route 0 Never Expires 127.0.0.1", domain);
			Assert.Contains("B4F0A10A.0005 alice@example.com frank@example.org Invoice 1042", domain);

			// The killmsg_notify action removes the ticked message, leaves the other message, and
			// mails a notice to the sender.
			domain = Text(m_console.PostBack("hidAction", "killmsg_notify", "chkMail", "B4F0A10A.0005"));
			Assert.DoesNotContain("B4F0A10A.0005", domain);
			Assert.Contains("B4F0A112.0006", domain);
			Assert.Contains("To: alice@example.com", m_sites.OutboxMail("Undeliverable: Invoice 1042"));
		}

		[Fact]
		public void DomainKillWithNoMessageTickedKillsNothing()
		{
			m_console.Get("domain.aspx?serverId=1&domainName=example.org&specialRoute=True");

			// Posting killmsg with no chkMail field leaves every listed message in place.
			Assert.Contains("B4F0A112.0006 alice.smith@example.com", Text(m_console.PostBack("hidAction", "killmsg")));
		}

		[Fact]
		public void KillQueueForADomainNoLongerQueuedStaysOnTheServerPage()
		{
			m_console.Get("Server.aspx?ServerId=1&ServiceId=-1");
			// Posts mode 6 for a domain that the queued list no longer shows.
			m_console.PostBack("hidMode", "6", "hidNotify", "0", "chkMail", "example.com+False");

			// The response still comes from the server page, not from the error page.
			Assert.Equal("/Server.aspx", m_console.Url.AbsolutePath);
		}
	}
}
