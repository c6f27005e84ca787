/*
 * Signs sample users in to the quarantine site over HTTP and checks its pages, both by regular
 * expressions over the raw markup and by mail files that the site writes to the fixture's outbox.
 * Click, RowCheckBox, Subjects, ScriptQuotes and Entries all read the session's last response, so
 * each is called after the page it reads has been loaded. Several tests save Html and Url and
 * restore them before clicking again, which replays an earlier form. ReleaseLink and Key build a
 * one-click release link from data fetched directly from the Array Manager.
 * ArrayManagerStoppedTests is its own class with its own fixture instance, so stopping the manager
 * there leaves the other class's fixture running.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>
	/// The end-user quarantine site (004_MMWebMail behind ./start.sh) over HTTP, signed in as the sample
	/// end users. Each test acts on messages of its own, so the order they run in does not matter.
	/// </summary>
	public class QuarantineSiteTests : IClassFixture<SitesFixture>
	{
		/// <summary>
		/// The shared fixture, used for the site URL, the outbox directory and the Array Manager
		/// port.
		/// </summary>
		readonly SitesFixture m_sites;
		/// <summary>
		/// A new session for each test instance that is not yet signed in; each test signs in
		/// itself.
		/// </summary>
		readonly SiteSession m_site;

		public QuarantineSiteTests(SitesFixture sites)
		{
			m_sites = sites;
			m_site = new SiteSession(sites.MailUrl);
		}

		/// <summary>
		/// Loads the login page first so that the post has a form to submit, then returns the page
		/// that the sign-in lands on. It is internal so that ArrayManagerStoppedTests can sign in
		/// the same way.
		/// </summary>
		internal static string SignIn(SiteSession site, string email, string password)
		{
			site.Get("Default.aspx");
			return site.PostBack("emailTextBox", email, "passwordTextBox", password, "submitButton", "Log in");
		}

		string SignInAsAlice()
		{
			return SignIn(m_site, "alice@example.com", "alice123");
		}

		/// <summary>Clicks the link button with that text: posts the page back with its __doPostBack target.</summary>
		string Click(string text, params string[] fields)
		{
			// Finds an anchor whose href calls __doPostBack with entity-encoded apostrophes and an
			// empty argument, and whose text is exactly the given text. It captures the control
			// name as the post target. The Assert fails here, not later, when no such link is on
			// the page.
			string target = Regex.Match(m_site.Html, @"__doPostBack\(&#39;([^&]+)&#39;,&#39;&#39;\)""[^>]*>" + Regex.Escape(text) + "</a>").Groups[1].Value;
			Assert.NotEqual("", target);
			return m_site.PostBackFrom(target, fields);
		}

		/// <summary>The check box of the blocked-mail row with that subject.</summary>
		string RowCheckBox(string subject)
		{
			// Captures a row's check-box name, then allows any characters except another
			// "selectCheckBox" before the subject link. As a result, the subject belongs to the
			// check box that was found, not to a later row. Singleline lets the span cross lines.
			Match row = Regex.Match(m_site.Html, "name=\"(mailDataList\\$ctl\\d+\\$selectCheckBox)\"(?:(?!selectCheckBox).)*>" + Regex.Escape(subject) + "</a>", RegexOptions.Singleline);
			Assert.True(row.Success, subject + " is not listed");
			return row.Groups[1].Value;
		}

		/// <summary>The subjects listed on the blocked-mail page, in order.</summary>
		string[] Subjects()
		{
			// "ctl0*[1-9]\d*" accepts ctl01 or ctl12 but rejects ctl00, so only the list items'
			// subject links are counted, in page order.
			MatchCollection links = Regex.Matches(m_site.Html, @"__doPostBack\(&#39;mailDataList\$ctl0*[1-9]\d*\$ctl00&#39;,&#39;&#39;\)"">([^<]*)</a>");
			string[] subjects = new string[links.Count];
			for (int i = 0; i < links.Count; i++)
				subjects[i] = links[i].Groups[1].Value;
			return subjects;
		}

		/// <summary>The apostrophes that open or close a string in the confirmation script of that control.</summary>
		int ScriptQuotes(string id)
		{
			// Takes the control's OnClick attribute, decodes entities, and counts apostrophes not
			// preceded by a backslash. For example, confirm('Add o\'hara?') counts 2.
			string script = System.Net.WebUtility.HtmlDecode(Regex.Match(m_site.Html, "id=\"" + id + "\" OnClick=\"([^\"]*)\"").Groups[1].Value);
			return Regex.Matches(script, @"(?<!\\)'").Count;
		}

		/// <summary>The entries of a list box on the page.</summary>
		static string Entries(string html, string listBox)
		{
			// Returns the markup between the select's tags, up to the first closing tag. When no
			// such list box exists, the failed match yields an empty string.
			return Regex.Match(html, "<select[^>]*name=\"" + listBox + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
		}

		/// <summary>The text of the mail in the outbox to that address with that subject, or null.</summary>
		string Sent(string to, string subject)
		{
			// Checks every outbox file and returns the first one whose text starts with exactly
			// these two header lines. Directory.GetFiles gives no order, so each test relies on
			// the recipient and subject pair matching a single mail.
			foreach (string file in Directory.GetFiles(m_sites.Outbox))
			{
				string text = File.ReadAllText(file);
				if (text.StartsWith("To: " + to + "\r\nSubject: " + subject + "\r\n"))
					return text;
			}
			return null;
		}

		[Fact]
		public void UnknownAddressAndWrongPasswordAreRefusedWithTheirTextsAndTheRightOneReachesTheMainMenu()
		{
			// The site reports login errors through a hidden field, so the assertion matches the
			// whole input element.
			Assert.Contains("id=\"errorTextHidden\" type=\"hidden\" value=\"Log In Error - User does not exist.\"", SignIn(m_site, "nobody@example.com", "alice123"));
			string refused = SignIn(m_site, "alice@example.com", "wrong");
			// A wrong password keeps the session on the login page.
			Assert.EndsWith("/Default.aspx", m_site.Url.AbsolutePath);
			Assert.Contains("id=\"errorTextHidden\" type=\"hidden\" value=\"Log In Error - Incorrect password.\"", refused);

			string menu = SignInAsAlice();
			Assert.EndsWith("/MainMenu.aspx", m_site.Url.AbsolutePath);
			Assert.Contains("Welcome alice@example.com", menu);
			Assert.Contains("Review my blocked mail", menu);
		}

		[Fact]
		public void NewAddressRegistersAndSignsInWithTheMailedPassword()
		{
			// Register is reached as a postback from the login page, then the address is submitted
			// on the register page.
			m_site.Get("Default.aspx");
			m_site.PostBack("Button1", "Register");
			m_site.PostBack("emailTextBox", "frank@example.com", "submitButton", "Send password");
			Assert.EndsWith("/Register2.aspx", m_site.Url.AbsolutePath);

			// The new password is the first run of non-space characters after "Password: " in the
			// mailed text.
			string password = Regex.Match(Sent("frank@example.com", "Your spam quarantine password"), @"Password: (\S+)").Groups[1].Value;
			// A separate session signs in, so the result does not depend on the registering
			// session's state.
			Assert.Contains("Welcome frank@example.com", SignIn(new SiteSession(m_sites.MailUrl), "frank@example.com", password));
		}

		[Fact]
		public void ChangedPasswordSignsIn()
		{
			SignIn(m_site, "bob@example.com", "bob123");
			m_site.Get("Password.aspx");
			// The old, new and confirmation fields are posted together with the change button.
			string changed = m_site.PostBack("oldPWTextBox", "bob123", "newPWTextBox", "bob456", "confirmNewTextBox", "bob456", "changeButton", "Change password");
			Assert.Contains("Password was successfully changed.", changed);

			Assert.Contains("Welcome bob@example.com", SignIn(new SiteSession(m_sites.MailUrl), "bob@example.com", "bob456"));
		}

		[Fact]
		public void BlockedMailIsPagedSortedAndShownForTheDelegatingAccount()
		{
			SignInAsAlice();
			m_site.Get("blocked.aspx");
			// The first page lists two subjects and links to Page=1 of folder 3, and that page
			// does not show the first page's first subject.
			string[] first = Subjects();
			Assert.Equal(2, first.Length);
			Assert.Contains("href=\"blocked.aspx?Page=1&amp;Folder=3\"", m_site.Html);
			m_site.Get("blocked.aspx?Page=1&Folder=3");
			Assert.DoesNotContain(first[0], Subjects());

			// The page and URL are kept so that the same sort click can be posted a second time.
			string form = m_site.Html;
			Uri page = m_site.Url;
			Click("From");
			// Each match is a sender cell followed by the signed-in user's recipient cell. The two
			// senders must be in ascending ordinal order.
			MatchCollection senders = Regex.Matches(m_site.Html, @"<td>([^<@]+@[^<]+)</td>\s*<td>alice@example.com</td>");
			Assert.Equal(2, senders.Count);
			Assert.True(string.CompareOrdinal(senders[0].Groups[1].Value, senders[1].Groups[1].Value) < 0);
			string[] sorted = Subjects();
			// A browser's refresh posts the same form again.
			m_site.Html = form;
			m_site.Url = page;
			Click("From");
			// Posting the kept form again gives the same order, so a repeated click does not
			// reverse the sort.
			Assert.Equal(sorted, Subjects());

			// Switching the account drop-down to the delegating account lists that account's
			// messages and recipient cells in place of the user's own.
			m_site.PostBack("addressDropDownList", "bob@example.com");
			Assert.Contains("You have won!", Subjects());
			Assert.Contains("<td>bob@example.com</td>", m_site.Html);
			Assert.DoesNotContain("<td>alice@example.com</td>", m_site.Html);
		}

		[Fact]
		public void BlockedMailOfAFolderNotPublishedOrAPagePastTheLastShowsTheFirstFolderOrTheLastPage()
		{
			SignInAsAlice();
			m_site.Get("blocked.aspx?Page=1&Folder=3");
			string[] last = Subjects();
			// A page number beyond the last page shows the last page's subjects, and no link
			// points further.
			m_site.Get("blocked.aspx?Page=5&Folder=3");
			Assert.Equal(last, Subjects());
			Assert.DoesNotContain("Page=6", m_site.Html);

			// Folder 4 falls back to a page where the drop-down has value 3 selected, and the
			// folder's message is not shown.
			m_site.Get("blocked.aspx?Folder=4");
			Assert.DoesNotContain("Security alert for your account", m_site.Html);
			Assert.Contains("<option selected=\"selected\" value=\"3\">Spam</option>", m_site.Html);
		}

		[Fact]
		public void MessageClickedOnceTheSessionExpiredTellsOfTheTimeout()
		{
			SignInAsAlice();
			m_site.Get("blocked.aspx");
			// Expiring the site's session cookie makes the next click report the timeout.
			m_site.Expire("MMWebMail_SessionId");
			Assert.Contains("It has timed out.", Click(Subjects()[0]));
		}

		[Fact]
		public void MessageShowsThePreviousAndNextAcrossPagesWithTheirAttachmentsAndSortOrder()
		{
			SignInAsAlice();
			m_site.Get("blocked.aspx");
			string[] first = Subjects();
			// Opens the second message of the first page. That message has an attachment, and the
			// one after it does not.
			Click(first[1]);
			Assert.EndsWith("/DisplayMsg.aspx", m_site.Url.AbsolutePath);
			Assert.Contains(">" + first[1] + "</span>", m_site.Html);
			Assert.Contains("id=\"attachmentIcon\"", m_site.Html);

			string form = m_site.Html;
			Click("Next");
			Assert.DoesNotContain(">" + first[1] + "</span>", m_site.Html);
			Assert.DoesNotContain("id=\"attachmentIcon\"", m_site.Html);
			// A browser's refresh posts the same form again.
			m_site.Html = form;
			// Replaying the kept form still lands on the message without an attachment. Two
			// Previous clicks then reach the two messages of the first page in order, so the
			// replay did not move two places.
			Click("Next");
			Assert.DoesNotContain("id=\"attachmentIcon\"", m_site.Html);
			Click("Previous");
			Assert.Contains(">" + first[1] + "</span>", m_site.Html);
			Assert.Contains("id=\"attachmentIcon\"", m_site.Html);
			Click("Previous");
			Assert.Contains(">" + first[0] + "</span>", m_site.Html);
			Assert.DoesNotContain("id=\"attachmentIcon\"", m_site.Html);

			m_site.Get("blocked.aspx");
			// After sorting by sender, Next follows the sorted order, not the default order.
			Click("From");
			Click("You have won!");
			Click("Next");
			Assert.Contains(">Cheap medicines online</span>", m_site.Html);
		}

		[Fact]
		public void ReleasedMessageLeavesTheListAndIsSent()
		{
			SignInAsAlice();
			m_site.Get("blocked.aspx");
			// Selects folder 5 in the folder drop-down before a row is ticked.
			m_site.PostBack("folderDropdownlist", "5");
			// Click posts the row's check box as "on" along with the link's target.
			Click("Release", RowCheckBox("Invoice 2291"), "on");

			Assert.DoesNotContain("Invoice 2291", Subjects());
			Assert.NotNull(Sent("alice@example.com", "Invoice 2291"));
		}

		[Fact]
		public void DeletedMessageOfTheDelegatingAccountLeavesTheListAndARefreshDeletesNothingMore()
		{
			SignInAsAlice();
			m_site.Get("blocked.aspx");
			m_site.PostBack("addressDropDownList", "bob@example.com");
			string form = m_site.Html;
			Uri page = m_site.Url;
			string row = RowCheckBox("Double your savings");
			// Deletes one message of the delegating account; no mail is sent for it.
			Click("Delete", row, "on");
			string[] left = Subjects();

			Assert.DoesNotContain("Double your savings", left);
			Assert.Null(Sent("bob@example.com", "Double your savings"));

			// A browser's refresh posts the same form again.
			m_site.Html = form;
			m_site.Url = page;
			// The replayed delete posts the same row name again, and the list that comes back is
			// unchanged.
			Click("Delete", row, "on");
			Assert.Equal(left, Subjects());
		}

		[Fact]
		public void SafeSenderAndReleaseListsTheSenderAndSendsTheMessage()
		{
			SignInAsAlice();
			m_site.Get("blocked.aspx");
			m_site.PostBack("addressDropDownList", "bob@example.com");
			m_site.PostBack("folderDropdownlist", "5");
			// The action both releases the message and adds its sender to the safe-sender list of
			// the account selected in the drop-down.
			Click("Add to Safe Senders and release", RowCheckBox("Scanned document"), "on");

			Assert.DoesNotContain("Scanned document", Subjects());
			Assert.NotNull(Sent("bob@example.com", "Scanned document"));
			Assert.Contains(">scanner@office.example.com</option>", Entries(m_site.Get("allowlist.aspx"), "neverBlockList"));
		}

		[Fact]
		public void SafeSendersAreAddedEditedAndRemovedForOwnAndDelegatingAccount()
		{
			SignInAsAlice();
			m_site.Get("allowlist.aspx");
			// Adds an address, then posts Edit, which links to the edit page with action=1. It
			// then saves a new address there and removes an existing entry. Finally it adds a
			// wildcard entry after switching to the delegating account.
			m_site.PostBack("addressTextBox", "pal@example.org", "addNever", "Add");
			Assert.Contains(">pal@example.org</option>", Entries(m_site.Html, "neverBlockList"));

			Assert.Contains("EditAddress.aspx?action=1", m_site.PostBack("neverBlockList", "pal@example.org", "editNever", "Edit"));
			Assert.Contains("value=\"pal@example.org\"", m_site.Get("EditAddress.aspx?action=1"));
			m_site.PostBack("addressTextBox", "pal@example.net");
			m_site.Get("allowlist.aspx");
			m_site.PostBack("neverBlockList", "news@example.org", "removeNever", "Remove");
			m_site.PostBack("addressDropDownList", "bob@example.com");
			m_site.PostBack("addressTextBox", "*@friends.example", "addNever", "Add");

			// A fresh sign-in shows that the changes persisted for both the user's own account and
			// the delegating account.
			SiteSession again = new SiteSession(m_sites.MailUrl);
			SignIn(again, "alice@example.com", "alice123");
			string own = Entries(again.Get("allowlist.aspx"), "neverBlockList");
			Assert.Contains(">pal@example.net</option>", own);
			Assert.DoesNotContain("pal@example.org", own);
			Assert.DoesNotContain("news@example.org", own);
			Assert.Contains(">*@friends.example</option>", Entries(again.PostBack("addressDropDownList", "bob@example.com"), "neverBlockList"));
		}

		[Fact]
		public void BlockedSendersAreAddedEditedAndRemovedForOwnAndDelegatingAccount()
		{
			SignInAsAlice();
			m_site.Get("blocklist.aspx");
			m_site.PostBack("addressTextBox", "*@junk.example", "addAlways", "Add");
			Assert.Contains(">*@junk.example</option>", Entries(m_site.Html, "alwaysBlockList"));

			// The block list uses action=3 on the same edit page, and the steps follow the
			// safe-sender test.
			Assert.Contains("EditAddress.aspx?action=3", m_site.PostBack("alwaysBlockList", "*@junk.example", "alwaysEdit", "Edit"));
			m_site.Get("EditAddress.aspx?action=3");
			m_site.PostBack("addressTextBox", "*@junk.example.net");
			m_site.Get("BlockList.aspx");
			m_site.PostBack("alwaysBlockList", "offers@spam.example", "removeAlways", "Remove");
			m_site.PostBack("addressDropDownList", "bob@example.com");
			m_site.PostBack("addressTextBox", "pest@example.net", "addAlways", "Add");

			SiteSession again = new SiteSession(m_sites.MailUrl);
			SignIn(again, "alice@example.com", "alice123");
			string own = Entries(again.Get("blocklist.aspx"), "alwaysBlockList");
			Assert.Contains(">*@junk.example.net</option>", own);
			Assert.DoesNotContain(">*@junk.example</option>", own);
			Assert.DoesNotContain("offers@spam.example", own);
			Assert.Contains(">pest@example.net</option>", Entries(again.PostBack("addressDropDownList", "bob@example.com"), "alwaysBlockList"));
		}

		[Fact]
		public void DelegatingAccountWithAnApostropheIsQuotedInTheConfirmationsAndLeavesTheListsOnceItWithdraws()
		{
			// Registers an address containing an apostrophe in its own session, signs it in with
			// the mailed password, and names the sample user as its delegate.
			SiteSession hara = new SiteSession(m_sites.MailUrl);
			hara.Get("Default.aspx");
			hara.PostBack("Button1", "Register");
			hara.PostBack("emailTextBox", "o'hara@example.com", "submitButton", "Send password");
			SignIn(hara, "o'hara@example.com", Regex.Match(Sent("o'hara@example.com", "Your spam quarantine password"), @"Password: (\S+)").Groups[1].Value);
			hara.Get("delegate.aspx");
			hara.PostBack("addressTextBox", "alice@example.com", "addButton", "Add");

			SignInAsAlice();
			m_site.Get("blocked.aspx");
			// Opening a message first gives the message page a current message to show when it is
			// loaded again below.
			Click(Subjects()[0]);
			m_site.Get("blocked.aspx");
			m_site.PostBack("addressDropDownList", "o'hara@example.com");
			// With the apostrophe account selected, the blocked page's confirmation script has
			// four unescaped apostrophes and the message page's has two. The apostrophe in the
			// address is therefore escaped, not counted.
			Assert.Equal(4, ScriptQuotes("safeSendersLinkButton"));
			// Forward again to the message, now for o'hara.
			m_site.Get("DisplayMsg.aspx");
			Assert.Equal(2, ScriptQuotes("safeSendersLinkButton"));

			m_site.Get("blocklist.aspx");
			m_site.PostBack("addressDropDownList", "o'hara@example.com");
			// The other session withdraws the delegation while the block list has that account
			// selected. The reload still returns the list, with that entry in it.
			hara.PostBack("delegateList", "alice@example.com", "removeDelegate", "Remove");
			Assert.Contains(">winner@lottery.example</option>", Entries(m_site.Get("blocklist.aspx"), "alwaysBlockList"));
		}

		[Fact]
		public void AlternateAddressIsVerifiedThroughTheMailedLinkAndRemoved()
		{
			SignInAsAlice();
			m_site.Get("address.aspx");
			m_site.PostBack("addressTextBox", "alice@work.example", "addButton", "Add");
			// The new address is not listed until it is confirmed.
			Assert.DoesNotContain("alice@work.example", Entries(m_site.Html, "emailListBox"));

			// Captures the confirmation page and its query from the mailed link, dropping the
			// scheme and host. A separate session that is not signed in opens it and answers Yes.
			string link = Regex.Match(Sent("alice@work.example", "Confirm your alternate address"), @"http://\S+/(confirm\.aspx\?\S+)").Groups[1].Value;
			SiteSession mailReader = new SiteSession(m_sites.MailUrl);
			mailReader.Get(link);
			Assert.Contains("has been added to the list of alternate email addresses", mailReader.PostBack("submitButton", "Yes"));
			Assert.Contains(">alice@work.example</option>", Entries(m_site.Get("address.aspx"), "emailListBox"));

			// The list box value prefixes the address with "False_"; removing it takes the address
			// off the list.
			m_site.PostBack("emailListBox", "False_alice@work.example", "removeButton", "Remove");
			Assert.DoesNotContain("alice@work.example", Entries(m_site.Html, "emailListBox"));
		}

		[Fact]
		public void DelegatesAreAddedEditedAndRemoved()
		{
			SignInAsAlice();
			m_site.Get("delegate.aspx");
			m_site.PostBack("addressTextBox", "carol@example.com", "addButton", "Add");
			m_site.PostBack("addressTextBox", "dave@example.com", "addButton", "Add");
			Assert.Contains(">carol@example.com</option>", Entries(m_site.Html, "delegateList"));

			// Delegates use action=4 on the edit page. The edited delegate replaces the old one,
			// and the other delegate is removed.
			Assert.Contains("EditAddress.aspx?action=4", m_site.PostBack("delegateList", "carol@example.com", "editDelegate", "Edit"));
			m_site.Get("EditAddress.aspx?action=4");
			m_site.PostBack("addressTextBox", "erin@example.com");
			m_site.Get("Delegate.aspx");
			string delegates = Entries(m_site.PostBack("delegateList", "dave@example.com", "removeDelegate", "Remove"), "delegateList");
			Assert.Contains(">erin@example.com</option>", delegates);
			Assert.DoesNotContain("carol@example.com", delegates);
			Assert.DoesNotContain("dave@example.com", delegates);
		}

		[Fact]
		public void MalformedAddressesAreNeitherAddedNorMailed()
		{
			SignInAsAlice();
			m_site.Get("address.aspx");
			// An address with spaces is refused, so no confirmation mail is sent.
			m_site.PostBack("addressTextBox", "alice at work", "addButton", "Add");
			Assert.Null(Sent("alice at work", "Confirm your alternate address"));

			m_site.Get("delegate.aspx");
			m_site.PostBack("addressTextBox", "carol at example", "addButton", "Add");
			m_site.Get("EditAddress.aspx?action=4");
			m_site.PostBack("addressTextBox", "dave at example");
			// Neither the malformed added delegate nor the malformed edited delegate appears in
			// the delegate list.
			Assert.DoesNotContain(" at example", Entries(m_site.Get("delegate.aspx"), "delegateList"));
		}

		/// <summary>The one-click release link of a notification mail: the message's key, RC4 with the message name as key, URL-safe base64.</summary>
		static string ReleaseLink(string messageName, string key)
		{
			MMWebMail.RC4 rc4 = new MMWebMail.RC4();
			rc4.init(messageName);
			// The base64 of the RC4 output then has "/" replaced by "-" and "+" by "*", and is
			// escaped for the query string.
			string code = Convert.ToBase64String(rc4.encrypt(Encoding.ASCII.GetBytes(key))).Replace('/', '-').Replace('+', '*');
			return "release.aspx?sid=1&mn=" + messageName + "&code=" + Uri.EscapeDataString(code);
		}

		/// <summary>The key of a release link for the recipient's listed Spam message of that name.</summary>
		string Key(string recipient, string messageName)
		{
			// Connects directly to the Array Manager as a site account and reads up to 100
			// messages of folder 3 for the recipient. Array.Find returns null when the name is not
			// among them, and the property reads below then throw.
			MMWebInterface.QuarantineManager q = new MMWebInterface.QuarantineManager();
			Assert.True(q.Connect("127.0.0.1", m_sites.ArrayManagerPort, "ssmsite", "ARRAY", "ssm123"));
			MMWebInterface.Message m = Array.Find(q.GetMailsInFolder(3, recipient, 100), x => x.MessageName == messageName);
			// The logged time is converted to UTC and formatted with the invariant culture, so the
			// key is the same on any machine.
			return "bn=" + m.BlockNumber + "&fid=" + m.FolderId + "&tl=" + m.TimeLogged.ToUniversalTime().ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)
				+ "&r=" + recipient + "&e=" + m.Edition;
		}

		[Fact]
		public void ReleaseLinkReleasesTheMessage()
		{
			// The key and link are built for the same message, so the site releases it and the
			// message reaches the outbox.
			string key = Key("bob@example.com", "B5C1D202.0001");
			Assert.Contains("The message has been released.", m_site.Get(ReleaseLink("B5C1D202.0001", key)));
			Assert.NotNull(Sent("bob@example.com", "Your weekly offers"));
		}

		[Fact]
		public void ReleaseLinkWithAWrongCodeShowsAnError()
		{
			string key = Key("alice@example.com", "B5C1D207.0001");
			// The code is encrypted under another message's name, then that name is replaced in
			// the link. The code does not match the name in the link, so the site shows the error
			// page and releases nothing.
			m_site.Get(ReleaseLink("B5C1D201.0001", key).Replace("B5C1D201.0001", "B5C1D207.0001"));
			Assert.EndsWith("/Error.aspx", m_site.Url.AbsolutePath);
			Assert.Null(Sent("alice@example.com", "Last-minute holiday deals"));
		}
	}

	/// <summary>The quarantine site when the Array Manager stops under a signed-in user.</summary>
	public class ArrayManagerStoppedTests : IClassFixture<SitesFixture>
	{
		/// <summary>
		/// Its own fixture instance, because xUnit creates a class fixture per test class, so
		/// stopping the manager here affects only these tests.
		/// </summary>
		readonly SitesFixture m_sites;

		public ArrayManagerStoppedTests(SitesFixture sites)
		{
			m_sites = sites;
		}

		[Fact]
		public void ListThatCannotBeReloadedShowsWhyOnTheErrorPage()
		{
			// Each list page with Remove clicked while nothing is selected: only the reload runs.
			string[][] pages = { new[] { "delegate.aspx", "removeDelegate" }, new[] { "address.aspx", "removeButton" } };
			// One signed-in session per page, each sitting on its list page before the manager
			// stops.
			SiteSession[] sites = { new SiteSession(m_sites.MailUrl), new SiteSession(m_sites.MailUrl) };
			for (int i = 0; i < 2; i++)
			{
				QuarantineSiteTests.SignIn(sites[i], "alice@example.com", "alice123");
				sites[i].Get(pages[i][0]);
			}
			// Stops the Array Manager only after both pages have loaded, so the reload is the
			// first request to fail.
			m_sites.StopArrayManager();

			for (int i = 0; i < 2; i++)
			{
				// The response must not carry the thread-abort text, and the session must end on
				// the error page.
				Assert.DoesNotContain("Thread was being aborted", sites[i].PostBack(pages[i][1], "Remove"));
				Assert.EndsWith("/Error.aspx", sites[i].Url.AbsolutePath);
			}
		}
	}
}
