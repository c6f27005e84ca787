/*
 * Runs the admin console's mail pages over HTTP through a SiteSession that SitesFixture signs in
 * as the sample administrator. Subjects and RowValue scrape the HTML last fetched by that session,
 * so each call reads whichever page came before it. Post-backs send form fields as name and value
 * pairs; in these tests hidMode 1 deletes, 4 restores and 7 searches. Each test moves its own
 * messages, and the assertions rely on those messages still being in the state set by the sample
 * data.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>
	/// The admin console's mail jobs over HTTP (003_MMWebConsole behind ./start.sh), signed in as the
	/// sample administrator. Each test acts on messages of its own, so the order they run in does not
	/// matter. Day folders are "folder;index", the index counting the folder's days oldest first.
	/// </summary>
	public class ConsoleMailTests : IClassFixture<SitesFixture>
	{
		readonly SitesFixture m_sites;
		readonly SiteSession m_console;

		public ConsoleMailTests(SitesFixture sites)
		{
			m_sites = sites;
			// xUnit builds an instance for each test, so every test starts from a fresh sign-in.
			m_console = sites.SignInToConsole("ARRAY\\admin", "admin123");
		}

		/// <summary>The subjects of the listed messages, in order.</summary>
		string[] Subjects()
		{
			// Takes the text of links whose href ends in ShowFrom and a digit, skipping link text
			// that starts with a digit.
			return Regex.Matches(m_console.Html, "ShowFrom=\\d\">([^<0-9][^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		/// <summary>The value of the check box in the row of the message with that subject.</summary>
		string RowValue(string subject)
		{
			// The tempered part (?:(?!chkMail).)* forbids another chkMail between the check box
			// and the subject, so the value belongs to that message's row; Singleline lets the row
			// span line breaks.
			Match row = Regex.Match(m_console.Html, "name=\"chkMail\" value=\"([^\"]+)\">(?:(?!chkMail).)*>" + Regex.Escape(subject) + "</a>", RegexOptions.Singleline);
			Assert.True(row.Success, subject + " is not listed");
			return row.Groups[1].Value;
		}

		[Fact]
		public void FoldersDaysAndMailsAreListedAndSorted()
		{
			string container = m_console.Get("FolderContents.aspx?folderid=7");
			Assert.Contains(">Virus</a>", container);
			Assert.Contains(">Attachments</a>", container);

			string days = m_console.Get("FolderContents.aspx?folderid=3");
			// Five day links for folder 3; the pattern allows a single-digit index only.
			Assert.Equal(5, Regex.Matches(days, "href=\"Mails.aspx\\?dayfolderid=3;\\d&amp;folderid=3\"").Count);

			m_console.Get("Mails.aspx?dayfolderid=3;1&folderid=3");
			Assert.Equal(new[] { "You have won!", "Your weekly offers" }, Subjects());
			// Pulls the post-back target out of the Date/Time header link, where &#39; is the
			// HTML-encoded quote.
			string header = Regex.Match(m_console.Html, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">Date/Time<").Groups[1].Value;
			// Posting from the header sorts by date, which reverses the order of the two subjects.
			m_console.PostBackFrom(header, "hidMode", "0", "hidSortExpression", "", "hidSortAscending", "True");
			Assert.Equal(new[] { "Your weekly offers", "You have won!" }, Subjects());

			// The recycle bin lists what was moved there with the folder it came from.
			Assert.Matches(">Claim your prize</a></td><td>[^<]*</td><td>Spam</td>", m_console.Get("Mails.aspx?folderid=2"));
		}

		[Fact]
		public void MessageShowsItsHeaderSafeBodyLogAndNextMessage()
		{
			m_console.Get("Mails.aspx?dayfolderid=3;1&folderid=3");
			string mail = m_console.Get("ShowMail.aspx?MsgID=0&ShowFrom=1");
			Assert.Contains("id=\"msgSubject\">You have won!<", mail);
			Assert.Contains("Rule &quot;Block spam&quot;: spam score 97", mail);

			// Mode 5 moves to the next message; mode 0 with lstComponents 1 then shows the HTML
			// part, without its script or onclick.
			mail = m_console.PostBack("hidShowMailMode", "5", "hidMsgID", "0");
			Assert.Contains("id=\"msgSubject\">Your weekly offers<", mail);
			mail = m_console.PostBack("hidShowMailMode", "0", "hidMsgID", "1", "lstComponents", "1");
			Assert.Contains("<h1>Weekly offers</h1>", mail);
			Assert.DoesNotContain("<script>document.location", mail);
			Assert.DoesNotContain("onclick=\"track()\"", mail);
		}

		[Fact]
		public void AttachmentDownloadsWithItsBytes()
		{
			m_console.Get("Mails.aspx?dayfolderid=5;0&folderid=5");
			string mail = m_console.Get("ShowMail.aspx?MsgID=0&ShowFrom=1");
			Assert.Contains(">payment-details.vbs (VBS)</option>", mail);

			// CompIdx 2 is the .vbs attachment, and download=1 returns its raw content as the
			// response body.
			Assert.Equal("MsgBox \"Payment details for invoice 2291\"", m_console.Get("GetAttachment.aspx?MsgIdx=0&CompIdx=2&ShowFrom=1&download=1"));
		}

		[Fact]
		public void ReleasedMessageLeavesTheFolderForTheOutbox()
		{
			m_console.Get("Mails.aspx?dayfolderid=3;2&folderid=3");
			string index = RowValue("Cheap medicines online");
			Assert.Contains("<h2>Release Message</h2>", m_console.Get("ReleaseOptions.aspx?MsgID=" + index + "&from=1&FolderID=3"));

			// Release with hidDelMsg False; the list then keeps only the other message of that
			// day.
			m_console.PostBackFrom("__Page", "hidMsgId", index, "hidDelMsg", "False", "processAction", "0");

			Assert.Equal("/Mails.aspx", m_console.Url.AbsolutePath);
			Assert.Equal(new[] { "Double your savings" }, Subjects());
			Assert.StartsWith("To: alice@example.com\r\n", m_sites.OutboxMail("Cheap medicines online"));
		}

		[Fact]
		public void ForwardedMessageGoesToTheOutboxAndIsDeleted()
		{
			m_console.Get("Mails.aspx?dayfolderid=4;1&folderid=4");
			m_console.Get("ForwardMail.aspx?MsgID=" + RowValue("Security alert for your account") + "&from=1");

			string done = m_console.PostBack("txtFwdTo", "security@example.com", "chkDelete", "on");

			Assert.Contains("forwarded to security@example.com", done);
			Assert.StartsWith("To: security@example.com\r\n", m_sites.OutboxMail("FW: Security alert for your account"));
			m_console.Get("Mails.aspx");
			// Empty because chkDelete removed the forwarded message from its folder.
			Assert.Empty(Subjects());
		}

		[Fact]
		public void DeletedMessageGoesToTheRecycleBinAndComesBackOnRestore()
		{
			m_console.Get("Mails.aspx?dayfolderid=3;0&folderid=3");
			m_console.PostBack("hidMode", "1", "chkMail", RowValue("Huge discounts this week only"), "hidSortExpression", "", "hidSortAscending", "True");
			Assert.Empty(Subjects());

			m_console.Get("Mails.aspx?folderid=2");
			// Restores from the recycle bin (folder 2), and the message is listed again in its old
			// day.
			m_console.PostBack("hidMode", "4", "chkMail", RowValue("Huge discounts this week only"), "hidSortExpression", "", "hidSortAscending", "True");
			Assert.DoesNotContain("Huge discounts this week only", Subjects());

			m_console.Get("Mails.aspx?dayfolderid=3;0&folderid=3");
			Assert.Equal(new[] { "Huge discounts this week only" }, Subjects());
		}

		[Fact]
		public void SearchFindsMessagesBySubjectAndBySender()
		{
			m_console.Get("FolderContents.aspx?folderid=3");
			m_console.Get("FindMail.aspx?from=1");
			// Fields shared by both searches; each search appends its own subject and sender
			// fields.
			string[] search = { "hidMode", "7", "from", "1", "radArrival", "0", "cmbMsgSize", "1", "cmbClassification", "0", "cmbFolder", "1" };

			m_console.PostBack(search.Concat(new[] { "txtSubject", "holiday", "cmbToFrom", "3" }).ToArray());
			Assert.Equal("/FindMailResults.aspx", m_console.Url.AbsolutePath);
			Assert.Equal(new[] { "Last-minute holiday deals", "Updated holiday schedule" }, Subjects());

			m_console.PostBack(search.Concat(new[] { "txtSubject", "", "cmbToFrom", "2", "txtMailFrom", "@coins.example.net" }).ToArray());
			Assert.Equal(new[] { "Double your savings" }, Subjects());
		}

		[Fact]
		public void HistoryListsEveryMessageAndDeletesFromIt()
		{
			m_console.Get("History.aspx?tree=1");
			Assert.Contains("Team lunch", Subjects());
			Assert.Contains("Scanned document", Subjects());
			// History row values are comma-separated, and their first part is the message ID that
			// ShowFrom=2 takes.
			Assert.Contains("Delivered<br>Message Log is not available", m_console.Get("ShowMail.aspx?MsgID=" + RowValue("Team lunch").Split(',')[0] + "&ShowFrom=2"));

			m_console.Get("History.aspx");
			// The last part goes from 0 to 2 after the delete, 2 being the recycle bin's folder
			// ID.
			Assert.EndsWith(",6,0", RowValue("Project archive"));
			m_console.PostBack("hidMode", "1", "chkMail", RowValue("Project archive"), "hidSortExpression", "", "hidSortAscending", "True");

			// Still in the history, now in the recycle bin.
			Assert.EndsWith(",6,2", RowValue("Project archive"));
		}

		[Fact]
		public void HtmlComponentShownOnItsOwnIsSandboxed()
		{
			m_console.Get("Mails.aspx?dayfolderid=3;1&folderid=3");
			string index = RowValue("Your weekly offers");

			Assert.Contains("<h1>Weekly offers</h1>", m_console.Get("GetAttachment.aspx?MsgIdx=" + index + "&CompIdx=1&ShowFrom=1"));
			// The part is served with a sandbox policy, so its script cannot run as the console's
			// page.
			Assert.Equal("sandbox", m_console.Headers["Content-Security-Policy"]);
		}

		[Fact]
		public void MessageFoundInTheRecycleBinIsTheOneRestored()
		{
			m_console.Get("Mails.aspx?dayfolderid=3;1&folderid=3");
			m_console.PostBack("hidMode", "1", "chkMail", RowValue("Your weekly offers"), "hidSortExpression", "", "hidSortAscending", "True");
			m_console.Get("Mails.aspx?folderid=2");
			m_console.Get("FindMail.aspx?from=1");
			// cmbFolder 2 with the subject text "weekly" finds only the message just deleted.
			m_console.PostBack("hidMode", "7", "from", "1", "radArrival", "0", "cmbMsgSize", "1", "cmbClassification", "0", "cmbFolder", "2", "txtSubject", "weekly", "cmbToFrom", "3");
			Assert.Equal(new[] { "Your weekly offers" }, Subjects());

			m_console.Get("ShowMail.aspx?MsgID=0&ShowFrom=3");
			// Opened from the search results (ShowFrom=3); mode 4 restores this message to its day
			// folder.
			m_console.PostBack("hidShowMailMode", "4", "hidMsgID", "0");

			m_console.Get("Mails.aspx?dayfolderid=3;1&folderid=3");
			Assert.Contains("Your weekly offers", Subjects());
		}
	}
}
