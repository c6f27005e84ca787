/*
 * Exercises SpamManager, signed in with the site's own account, for end-user accounts, aliases,
 * safe and blocked senders, delegates and the authentication mode. Mail the server sends lands in
 * the fixture's outbox, and FromMail reads a password or link back out of it so a test can finish
 * a step the way a user would. The sample data and outbox are shared by the tests in the class, so
 * changes made by one are seen by those after it; some tests put back what they change for that
 * reason.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using MMWebInterface;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>001's SpamManager (the quarantine site's end-user calls) against the Array Manager stand-in.</summary>
	public class SpamManagerTests : IClassFixture<ArrayManagerFixture>
	{
		readonly ArrayManagerFixture m_am;

		public SpamManagerTests(ArrayManagerFixture am)
		{
			m_am = am;
		}

		SpamManager Site()
		{
			SpamManager manager = new SpamManager();
			Assert.True(manager.Connect(ArrayManagerFixture.Server, m_am.Port, "ssmsite", "ARRAY", "ssm123"));
			return manager;
		}

		/// <summary>The one value captured by pattern in the outbox mail sent to the address.</summary>
		string FromMail(string to, string pattern)
		{
			// Takes the first outbox file whose text starts with that To header; when the pattern
			// does not match, the captured value is an empty string.
			foreach (string file in Directory.GetFiles(m_am.Outbox))
			{
				string text = File.ReadAllText(file);
				if (text.StartsWith("To: " + to + "\r\n"))
					return Regex.Match(text, pattern).Groups[1].Value;
			}
			throw new FileNotFoundException("No mail to " + to);
		}

		[Fact]
		public void RegisteredUserLogsInWithTheMailedPasswordAndChangesIt()
		{
			SpamManager manager = Site();
			// Creating the user mails a generated password, which the test reads back and signs in
			// with before changing it.
			Assert.True(manager.CreateUserAndEmailPassword("carol@example.com"));
			string password = FromMail("carol@example.com", @"Password: (\S+)");
			Assert.True(manager.AuthenticateUser("carol@example.com", password));
			Assert.True(manager.ChangePassword("carol@example.com", password, "carol456"));
			Assert.True(manager.AuthenticateUser("carol@example.com", "carol456"));
		}

		[Fact]
		public void WrongPasswordsAndVerificationCodeAreRefusedAndChangeNothing()
		{
			SpamManager manager = Site();
			Assert.False(manager.AuthenticateUser("alice@example.com", "wrong"));
			Assert.Contains("Incorrect password", manager.ErrorMsg);
			// The refused change leaves bob's password as it was, as the next sign-in shows.
			Assert.False(manager.ChangePassword("bob@example.com", "wrong", "bob456"));
			Assert.Contains("old password", manager.ErrorMsg);
			Assert.True(manager.AuthenticateUser("bob@example.com", "bob123"));
			Assert.True(manager.RequestAliasAssociation("alice@example.com", "a.smith@example.com", "http://127.0.0.1:8081/confirm.aspx"));
			// A wrong code leaves alice's aliases as in the sample, without the requested one.
			Assert.False(manager.VerifyAliasAssociation("alice@example.com", "a.smith@example.com", "wrong"));
			Assert.Contains("verification code", manager.ErrorMsg);
			SpamAlias[] aliases = null;
			Assert.True(manager.GetAliases("alice@example.com", ref aliases));
			Assert.Equal(new[] { "alice@example.com", "alice.smith@example.com" }, Array.ConvertAll(aliases, a => a.m_alias));
		}

		[Fact]
		public void AddsAndRemovesSafeAndBlockedSenders()
		{
			SpamManager manager = Site();
			string[] safe = null, blocked = null;
			// true adds to the safe senders and false to the blocked ones; a new safe sender is
			// appended after the sample's.
			Assert.True(manager.AddAliasToWhitelist("alice@example.com", true, "friend@example.net"));
			Assert.True(manager.AddAliasToWhitelist("alice@example.com", false, "pest@example.net"));
			Assert.True(manager.GetWhiteList("alice@example.com", ref safe));
			Assert.True(manager.GetBlockedList("alice@example.com", ref blocked));
			Assert.Equal(new[] { "news@example.org", "carol@example.net", "friend@example.net" }, safe);
			Assert.Contains("pest@example.net", blocked);

			Assert.True(manager.DeleteAliasFromWhitelist("alice@example.com", "friend@example.net"));
			Assert.True(manager.DeleteAddressFromBlockedList("alice@example.com", "pest@example.net"));
			Assert.True(manager.GetWhiteList("alice@example.com", ref safe));
			Assert.True(manager.GetBlockedList("alice@example.com", ref blocked));
			Assert.DoesNotContain("friend@example.net", safe);
			Assert.DoesNotContain("pest@example.net", blocked);
		}

		[Fact]
		public void AliasIsAddedWithTheCodeFromTheMailedLink()
		{
			SpamManager manager = Site();
			Assert.True(manager.RequestAliasAssociation("bob@example.com", "rob+mail@example.com", "http://127.0.0.1:8081/confirm.aspx"));
			// The mailed link's query must percent-encode @ as %40 and + as %2B; the code is
			// unescaped before it is verified.
			string query = FromMail("rob+mail@example.com", @"http://127\.0\.0\.1:8081/confirm\.aspx\?(\S+)");
			Match link = Regex.Match(query, "^username=bob%40example.com&alias=rob%2Bmail%40example.com&code=(.+)$");
			Assert.True(link.Success, query);

			Assert.True(manager.VerifyAliasAssociation("bob@example.com", "rob+mail@example.com", Uri.UnescapeDataString(link.Groups[1].Value)));
			SpamAlias[] aliases = null;
			Assert.True(manager.GetAliases("bob@example.com", ref aliases));
			Assert.Equal(new[] { "bob@example.com", "rob+mail@example.com" }, Array.ConvertAll(aliases, a => a.m_alias));
			// The primary address comes first and the verified alias after it.
			Assert.True(aliases[0].m_isPrimary);
			Assert.False(aliases[1].m_isPrimary);

			Assert.True(manager.DeleteAlias("bob@example.com", "rob+mail@example.com"));
			Assert.True(manager.GetAliases("bob@example.com", ref aliases));
			Assert.Single(aliases);
		}

		[Fact]
		public void DelegatesAndDelegaters()
		{
			SpamManager manager = Site();
			string[] delegates = null, delegaters = null;
			Assert.True(manager.DelegateUser("alice@example.com", "bob@example.com"));
			Assert.True(manager.GetDelegates("alice@example.com", ref delegates));
			Assert.Equal(new[] { "bob@example.com" }, delegates);
			Assert.True(manager.GetDelegaters("bob@example.com", ref delegaters));
			Assert.Equal(new[] { "alice@example.com" }, delegaters);
			// Alice's delegaters come from the sample data, not from the delegation made above.
			Assert.True(manager.GetDelegaters("alice@example.com", ref delegaters));
			Assert.Equal(new[] { "bob@example.com" }, delegaters);

			Assert.True(manager.DeleteDelegate("alice@example.com", "bob@example.com"));
			Assert.True(manager.GetDelegates("alice@example.com", ref delegates));
			Assert.Empty(delegates);
		}

		[Fact]
		public void WindowsUserMustBeMapped()
		{
			SpamManager manager = Site();
			// A mapped Windows account is accepted; an unmapped one fails with that code in
			// ErrorMsg.
			Assert.True(manager.CheckNTLMUser("EXAMPLE\\alice"));
			Assert.False(manager.CheckNTLMUser("EXAMPLE\\nobody"));
			Assert.Contains("80072116", manager.ErrorMsg);
		}

		[Fact]
		public void SetsTheAuthenticationMode()
		{
			SpamManager manager = Site();
			// Both start opposite to the expected values, so the assertions prove
			// GetAuthenticationMode wrote them.
			SSMAuthMode mode = SSMAuthMode.LoginBy;
			bool enableAD = true;
			Assert.True(manager.SetAuthenticationMode(SSMAuthMode.ssmAuthNTLM, false));
			manager.GetAuthenticationMode(ref mode, ref enableAD);
			Assert.Equal(SSMAuthMode.ssmAuthNTLM, mode);
			Assert.False(enableAD);
			// the other tests read the sample's mode
			Assert.True(manager.SetAuthenticationMode(SSMAuthMode.Combined, true));
		}
	}
}
