/*
 * Exercises QuarantineManager against the sample data served on the class fixture's port, signing
 * in as the admin account unless a test needs another. List, Find and Props build on one another:
 * List fetches up to 100 messages logged over the last year, Find picks one of them by name, and
 * Props copies that message's full key into the one-element array the manager's calls take. The
 * fixture and its outbox are shared by every test in the class, so deletes, releases and mailed
 * copies made by one test stay in place for tests that run later.
 */
using System;
using System.IO;
using MMWebInterface;
using Xunit;

namespace MMWeb.Tests
{
	// The native client's structures of the same names live in the global namespace.
	using MessageComponent = MMWebInterface.MessageComponent;
	using MessageDetails = MMWebInterface.MessageDetails;

	/// <summary>001's QuarantineManager against the Array Manager stand-in's sample data.</summary>
	public class QuarantineTests : IClassFixture<ArrayManagerFixture>
	{
		/// <summary>
		/// Folder ids in the sample data for the folders these tests open; the Content Security
		/// container listed between Spam and Virus gets none.
		/// </summary>
		const int RecycleBin = 2, Spam = 3, Virus = 4, Attachments = 5, Parked = 6;
		readonly ArrayManagerFixture m_am;

		public QuarantineTests(ArrayManagerFixture am)
		{
			m_am = am;
		}

		QuarantineManager Connect(string user, string password)
		{
			QuarantineManager manager = new QuarantineManager();
			// Asserting the sign-in makes a refused account fail the calling test here rather than
			// at its first quarantine call.
			Assert.True(manager.Connect(ArrayManagerFixture.Server, m_am.Port, user, "ARRAY", password));
			return manager;
		}

		QuarantineManager Admin()
		{
			return Connect("admin", "admin123");
		}

		static Message[] List(QuarantineManager q, int folderId)
		{
			// GetFiles reports through this whether messages lie beyond the returned page; List
			// ignores it, so a folder with more than 100 messages in the window would be cut
			// short.
			IntPtr more = IntPtr.Zero;
			return q.GetFiles(folderId, "", DateTime.UtcNow.AddDays(-365), DateTime.UtcNow, 100, 0, true, ref more);
		}

		static Message Find(QuarantineManager q, int folderId, string name)
		{
			// Array.Find yields null when no message has that name, which the tests use to check
			// that a message left a folder.
			return Array.Find(List(q, folderId), m => m.MessageName == name);
		}

		static MessageProps[] Props(Message m, string recipient)
		{
			// Every identifying field is copied, because changing any one of them, recipient
			// included, makes the manager refuse the key; a null recipient acts for all
			// recipients, a named one for that one alone.
			MessageProps p = new MessageProps();
			p.MessageName = m.MessageName;
			p.Edition = m.Edition;
			p.BlockNumber = m.BlockNumber;
			p.ServerID = m.ServerId;
			p.FolderID = m.FolderId;
			p.TimeLogged = m.TimeLogged;
			p.Recipient = recipient;
			return new[] { p };
		}

		[Fact]
		public void ListsFoldersWithTheAccountsRightsAndDayFolders()
		{
			MailFolder[] folders = Admin().GetAllFolders();
			// Folders come back in the sample's order with the container included, so index 1 is
			// Spam, 2 the container and 3 Virus.
			Assert.Equal(new[] { "Recycle Bin", "Spam", "Content Security", "Virus", "Attachments", "Parked", "Old Rules" }, Array.ConvertAll(folders, f => f.FolderName));
			MailFolder spam = folders[1];
			Assert.Equal((ushort)FolderRights.frFullAccess, spam.Rights);
			Assert.Equal(7, spam.NumFiles);
			Assert.Equal("Content Security\\Virus", folders[3].FolderPath);
			Assert.Equal((int)MMConsoleFolderType.ftContainer, folders[2].FolderType);
			// The config account sees the same folders but has no rights on Spam.
			Assert.Equal(0, Connect("config", "config123").GetAllFolders()[1].Rights);
			Assert.Equal(new[] { "Spam", "Attachments" }, Array.ConvertAll(Admin().GetPublishedFolders(), f => f.FolderName));

			// The first day folder starts four days before today's local midnight and the fourth
			// ends one second before today begins, with the fifth after it.
			MailDayFolder[] days = Admin().GetFolderDayInfo(Spam, 30);
			Assert.Equal(new[] { 1, 2, 2, 1, 1 }, Array.ConvertAll(days, d => d.NumFiles));
			Assert.Equal(DateTime.Today.AddDays(-4), days[0].StartTime);
			Assert.Equal(DateTime.Today.AddSeconds(-1), days[3].EndTime);
		}

		[Fact]
		public void PagesThroughAFolderWithOneMessageLookAhead()
		{
			QuarantineManager q = Admin();
			IntPtr more = IntPtr.Zero;
			// Three are asked for but four come back: the extra message is the look-ahead, and
			// more is set to 1 to say a further page exists.
			Message[] first = q.GetFiles(Spam, "", DateTime.UtcNow.AddDays(-365), DateTime.UtcNow, 3, 0, true, ref more);
			Assert.Equal(1, more.ToInt32());
			Assert.Equal(new[] { "Last-minute holiday deals", "Top search ranking guaranteed", "Double your savings", "Cheap medicines online" },
				Array.ConvertAll(first, m => m.Subject));

			Message last = first[2];
			// This call pages backwards (false) from the third message: its logged time, converted
			// back to UTC like the other bounds, ends the range, and its block number is the start
			// position.
			Message[] next = q.GetFiles(Spam, "", DateTime.UtcNow.AddDays(-365), last.TimeLogged.ToUniversalTime(), 3, last.BlockNumber, false, ref more);
			Assert.Equal(1, more.ToInt32());
			Assert.Equal(new[] { "B5C1D204.0001", "B5C1D203.0001", "B5C1D202.0001", "B5C1D201.0001" }, Array.ConvertAll(next, m => m.MessageName));
			Message[] back = q.GetFiles(Spam, "", next[0].TimeLogged.ToUniversalTime(), DateTime.UtcNow, 3, next[0].BlockNumber, true, ref more);
			Assert.Equal(0, more.ToInt32());
			Assert.Equal(new[] { 1007L, 1006, 1005 }, Array.ConvertAll(back, m => m.BlockNumber));

			// Only messages for that recipient come back, highest block number first, each
			// carrying the recipient it was filtered on.
			Message[] alices = q.GetMailsInFolder(Spam, "alice@example.com", 500);
			Assert.Equal(new[] { 1007L, 1004, 1003, 1001 }, Array.ConvertAll(alices, m => m.BlockNumber));
			Assert.Equal("alice@example.com", alices[2].Recipient);
		}

		[Fact]
		public void OpensAMessageWithItsAttachmentAndLog()
		{
			QuarantineManager q = Admin();
			Message invoice = Find(q, Attachments, "B5C1D208.0001");
			Assert.True(invoice.HasAttachments);
			MessageDetails details = new MessageDetails();
			// The context keeps the opened message for the component reads that follow until
			// CloseMessageDetail releases it.
			MessageDetailsContext context = new MessageDetailsContext();
			Assert.True(q.OpenMessageDetail(Props(invoice, null)[0], details, context));
			Assert.Equal(3u, details.NumComponents);
			MessageComponent attachment = details[2];
			Assert.Equal("payment-details.vbs", attachment.Name);

			// Each read fills at most 16 units and the loop advances by what was actually used; if
			// SizeUsed counts characters, the 41-character script comes back in reads at offsets
			// 0, 16 and 32.
			MessageComponentData data = new MessageComponentData(16);
			string text = "";
			for (uint offset = 0; offset < attachment.Size; offset += data.SizeUsed)
			{
				Assert.True(q.GetMessageComponent(context, attachment.Path, offset, 16, data));
				text += data.Data;
			}
			Assert.Equal("MsgBox \"Payment details for invoice 2291\"", text);
			data = new MessageComponentData(4000);
			// LOG is a component path of its own, read through the same context, holding the rules
			// that acted on the message.
			Assert.True(q.GetMessageComponent(context, "LOG", 0, 4000, data));
			Assert.Contains("Rule \"Block scripts\"", data.Data);
			q.CloseMessageDetail(context);

			MessageDetails plain = new MessageDetails();
			Assert.True(q.GetMessageDetail(Props(Find(q, Spam, "B5C1D201.0001"), "alice@example.com")[0], plain));
			Assert.StartsWith("Dear customer", plain.Body);
			Assert.False(plain.IsHistory);
			context = new MessageDetailsContext();
			Assert.True(q.OpenMessageDetail(Props(Find(q, Spam, "B5C1D201.0001"), null)[0], plain, context));
			// A message without a log makes the LOG read return false with the reason in ErrorMsg
			// rather than throw.
			Assert.False(q.GetMessageComponent(context, "LOG", 0, 4000, new MessageComponentData(4000)));
			Assert.Contains("No log", q.ErrorMsg);
		}

		[Fact]
		public void FindsBySubjectAndListsClassifications()
		{
			QuarantineManager q = Admin();
			MessageSearchParams search = new MessageSearchParams();
			// The upper-case INVOICE still finds the invoice message, so the subject match ignores
			// case; these times are local, unlike the UTC bounds given to GetFiles.
			search.m_subject = "INVOICE";
			search.StartTime = DateTime.Now.AddDays(-30);
			search.EndTime = DateTime.Now;
			IntPtr more = IntPtr.Zero;
			Message found = Assert.Single(q.FindMessage(search, 10, ref more));
			Assert.Equal("B5C1D208.0001", found.MessageName);
			Assert.Equal(0, more.ToInt32());

			MMClassification[] classifications = q.GetClassifications();
			Assert.Equal(5, classifications.Length);
			Assert.Equal("Suspect attachment", Array.Find(classifications, c => c.ID == found.Classification).Name);
		}

		[Fact]
		public void DeletesToTheRecycleBinRestoresAndDeletesForGood()
		{
			QuarantineManager q = Admin();
			// dmfTrash moves the message to the recycle bin marked delTrash; dmfRestore on the
			// trashed copy's key puts it back in Spam.
			Assert.True(q.DeleteMessage(null, Props(Find(q, Spam, "B5C1D204.0001"), null), DelMessageFlag.dmfTrash, MessageDeletedValue.delConsole));
			Assert.Null(Find(q, Spam, "B5C1D204.0001"));
			Message trashed = Find(q, RecycleBin, "B5C1D204.0001");
			Assert.Equal(MessageDeletedValue.delTrash, trashed.Deleted);

			Assert.True(q.DeleteMessage(null, Props(trashed, null), DelMessageFlag.dmfRestore, MessageDeletedValue.delConsole));
			Assert.NotNull(Find(q, Spam, "B5C1D204.0001"));

			Assert.True(q.EmptyRecycleBin());
			Assert.Empty(List(q, RecycleBin));
			Assert.True(q.DeleteMessage(null, Props(Find(q, Virus, "B5C1D20B.0001"), null), DelMessageFlag.dmfDelete, MessageDeletedValue.delConsole));
			Assert.Null(Find(q, Virus, "B5C1D20B.0001"));
		}

		[Fact]
		public void ActsOnlyOnTheMessageTheWholeKeyNames()
		{
			QuarantineManager q = Admin();
			Message m = Find(q, Virus, "B5C1D20A.0001");
			// Each spoiler changes a single field of an otherwise correct key.
			Action<MessageProps>[] spoilers = { p => p.BlockNumber++, p => p.FolderID = Spam, p => p.TimeLogged = p.TimeLogged.AddSeconds(1),
				p => p.ServerID = 2, p => p.Edition = "X", p => p.Recipient = "mallory@example.com" };
			foreach (Action<MessageProps> spoil in spoilers)
			{
				MessageProps[] wrong = Props(m, null);
				spoil(wrong[0]);
				// Both the detail read and the delete must refuse the altered key with the same
				// reason, and none of the six attempts may touch the real message.
				Assert.False(q.GetMessageDetail(wrong[0], new MessageDetails()));
				Assert.False(q.DeleteMessage(null, wrong, DelMessageFlag.dmfDelete, MessageDeletedValue.delConsole));
				Assert.Contains("no longer in quarantine", q.ErrorMsg);
			}
			Assert.NotNull(Find(q, Virus, "B5C1D20A.0001"));

			// The unaltered key still deletes it, so the refusals above came from the altered
			// fields.
			Assert.True(q.DeleteMessage(null, Props(m, null), DelMessageFlag.dmfDelete, MessageDeletedValue.delConsole));
			Assert.Null(Find(q, Virus, "B5C1D20A.0001"));
		}

		[Fact]
		public void ReleasesToTheOutboxForAllOrOneRecipient()
		{
			QuarantineManager q = Admin();
			Assert.True(q.PassThroughMessage(null, Props(Find(q, Parked, "B5C1D20C.0001"), null), (int)MMReleaseFlags.iqmRelease));
			Assert.Null(Find(q, Parked, "B5C1D20C.0001"));
			// Assert.Single counts every release mail written to the shared outbox so far, so a
			// second releasing test in this class would break it.
			string mail = File.ReadAllText(Assert.Single(Directory.GetFiles(m_am.Outbox, "*release*")));
			Assert.Contains("To: bob@example.com", mail);
			Assert.Contains("Here is the full project archive", mail);

			Message both = Find(q, Spam, "B5C1D203.0001");
			// Release with delete for bob alone takes bob off the message, which stays in Spam for
			// alice, and writes a second release mail.
			Assert.True(q.PassThroughMessage("bob@example.com", Props(both, "bob@example.com"), (int)(MMReleaseFlags.iqmRelease | MMReleaseFlags.iqmDelete)));
			Assert.Equal("alice@example.com", Find(q, Spam, "B5C1D203.0001").Recipient);
			Assert.Equal(2, Directory.GetFiles(m_am.Outbox, "*release*").Length);
		}

		[Fact]
		public void ForwardsACopyToTheRecipients()
		{
			QuarantineManager q = Admin();
			Assert.True(q.ForwardMessage(Props(Find(q, Spam, "B5C1D206.0001"), null), false, "helpdesk@example.com"));
			string mail = File.ReadAllText(Assert.Single(Directory.GetFiles(m_am.Outbox, "*forward*")));
			Assert.Contains("To: helpdesk@example.com", mail);
			Assert.Contains("Subject: FW: Top search ranking guaranteed", mail);
			Assert.NotNull(Find(q, Spam, "B5C1D206.0001"));
		}

		[Fact]
		public void RefusedLoginReturnsFalse()
		{
			Assert.False(new QuarantineManager().Connect(ArrayManagerFixture.Server, m_am.Port, "admin", "ARRAY", "wrong"));
		}

		[Fact]
		public void ServerNotRunningThrowsRPCException()
		{
			// Nothing listens on a fresh free port, so the connect throws RPCException instead of
			// returning false as a refused sign-in does.
			ushort port = (ushort)ArrayManagerFixture.FreePort();
			RPCException ex = Assert.Throws<RPCException>(() => new QuarantineManager().Connect(ArrayManagerFixture.Server, port, "admin", "ARRAY", "admin123"));
			Assert.Equal(1722u, ex.Code);
		}
	}
}
