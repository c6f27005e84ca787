// Stand-in for the product's Array Manager server: the quarantine. Folders (with the connected
// account's folder rights), day folders, paged message lists and searches, message details, components
// and logs, classifications, delete / recycle bin / restore, release and forward. A released or
// forwarded message is "sent" as a file in the outbox folder; a message that leaves the quarantine
// stays in the mail history (History says why).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using LantaLia.RPCClient;

namespace ArrayManager
{
	public partial class Session
	{
		const int RootFolder = 1, RecycleBin = 2;
		// MessageDeletedValue
		const int InFolder = 0, DeletedByConsole = 1, InRecycleBin = 2;
		// DelMessageFlag
		const int DeleteNow = 0, MoveToRecycleBin = 1, Restore = 2;
		// ProccessMessageFlags
		const int DeleteAfter = 1, Output = 8, Continue = 16;
		// MailDataType
		const int HtmlData = 1, RtfData = 2;

		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		static long Timet(DateTime time)
		{
			return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
		}

		static bool SameAddress(string a, string b)
		{
			return string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
		}

		static List<string> RecipientList(QuarantinedMessage m)
		{
			return new List<string>(m.Recipients.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
		}

		static bool Contains(string text, string part)
		{
			return string.IsNullOrEmpty(part) || (text ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>The account's FolderRights on a folder: its own entry, else the entry for folder 0.</summary>
		int FolderRights(int folderId)
		{
			int rights = 0;
			foreach (FolderRight r in m_account.FolderRights)
			{
				if (r.FolderId == folderId)
					return r.Rights;
				if (r.FolderId == 0)
					rights = r.Rights;
			}
			return rights;
		}

		Folder FindFolder(int id)
		{
			return m_state.Folders.Find(f => f.Id == id);
		}

		/// <summary>True when folder id is folderId or lies below it (every folder lies below the root).</summary>
		bool InTree(int id, int folderId)
		{
			for (Folder f = FindFolder(id); f != null; f = FindFolder(f.ParentId))
			{
				if (f.Id == folderId)
					return true;
			}
			return folderId <= RootFolder;
		}

		/// <summary>Listed in the folder: the recycle bin holds what was moved there, the others what is still in them.</summary>
		bool Listed(QuarantinedMessage m, int folderId)
		{
			if (!string.IsNullOrEmpty(m.History))
				return false;
			if (folderId == RecycleBin)
				return m.Deleted == InRecycleBin;
			return m.Deleted == InFolder && InTree(m.FolderId, folderId);
		}

		long Logged(QuarantinedMessage m)
		{
			if (m.Logged == 0)
			{
				DateTime t = m_state.Loaded.Date.AddDays(-m.DaysAgo) + TimeSpan.Parse(m.Time);
				if (t > m_state.Loaded)
					t = m_state.Loaded.AddMinutes(-1);
				m.Logged = Timet(t);
			}
			return m.Logged;
		}

		static int Compare(QuarantinedMessage a, QuarantinedMessage b)
		{
			int c = a.Logged.CompareTo(b.Logged);
			return c != 0 ? c : a.BlockNumber.CompareTo(b.BlockNumber);
		}

		/// <summary>A copy to send, with its body's text, time, size, folder and classification names filled in.</summary>
		QuarantinedMessage Copy(QuarantinedMessage m)
		{
			QuarantinedMessage c = m.Copy();
			c.Body = Text(m);
			c.Logged = Logged(m);
			c.Size = 0;
			foreach (Component part in Components(m))
				c.Size += part.Size;
			Folder f = FindFolder(m.FolderId);
			c.FolderName = f == null ? "" : f.Name;
			Classification k = m_state.Classifications.Find(x => x.Id == m.Classification);
			c.ClassificationName = k == null ? "" : k.Name;
			return c;
		}

		QuarantinedMessage FindMessage(string name)
		{
			QuarantinedMessage m = m_state.Messages.Find(x => x.Name == name);
			if (m == null)
				throw new ArgumentException("No message " + name + " is known.");
			return m;
		}

		/// <summary>The message that the whole key names (its recipient, when given, among the message's);
		/// with quarantined set, only while it is in the quarantine.</summary>
		QuarantinedMessage FindMessage(MessageRef key, bool quarantined)
		{
			QuarantinedMessage m = m_state.Messages.Find(x => x.Name == key.Name && x.Edition == key.Edition
				&& x.BlockNumber == key.BlockNumber && x.ServerId == key.ServerId && x.FolderId == key.FolderId && Logged(x) == key.TimeLogged
				&& (string.IsNullOrEmpty(key.Recipient) || RecipientList(x).Exists(r => SameAddress(r, key.Recipient))));
			if (m == null || (quarantined && !string.IsNullOrEmpty(m.History)))
				throw new InvalidOperationException("The message " + key.Name + " is no longer in quarantine.");
			return m;
		}

		/// <summary>Takes the message out of the quarantine: only the mail history keeps it, with why.</summary>
		static void Leave(QuarantinedMessage m, int deletedValue, string why)
		{
			m.Deleted = deletedValue;
			m.History = why;
		}

		string Who(string by)
		{
			if (!string.IsNullOrEmpty(by))
				return by;
			return m_account.User.Length == 0 ? "the site account" : m_account.Domain + "\\" + m_account.User;
		}

		/// <summary>The recipient a key names when the message has others too; null when the key stands for the whole message.</summary>
		static string OneOf(QuarantinedMessage m, string recipient)
		{
			List<string> all = RecipientList(m);
			if (string.IsNullOrEmpty(recipient) || all.Count < 2)
				return null;
			return all.Exists(r => SameAddress(r, recipient)) ? recipient : null;
		}

		static void RemoveRecipient(QuarantinedMessage m, string recipient)
		{
			List<string> all = RecipientList(m);
			all.RemoveAll(r => SameAddress(r, recipient));
			m.Recipients = string.Join(";", all.ToArray());
		}

		string Header(QuarantinedMessage m)
		{
			return "From: " + m.Sender + "\r\nTo: " + m.Recipients + "\r\nSubject: " + m.Subject
				+ "\r\nDate: " + Epoch.AddSeconds(Logged(m)).ToString("r") + "\r\n";
		}

		byte[] ComponentData(QuarantinedMessage m, string path)
		{
			if (path == "LOG")
			{
				if (string.IsNullOrEmpty(m.Log))
					throw new InvalidOperationException("No log is kept for this message.");
				return Encoding.UTF8.GetBytes(m.Log);
			}
			if (path == "MHDR")
				return Encoding.UTF8.GetBytes(Header(m));
			if (path == "MBODY")
				return Encoding.UTF8.GetBytes(m.Body);
			Attachment a = m.Attachments.Find(x => x.Name == path);
			if (a == null)
				throw new ArgumentException("The message has no component " + path + ".");
			return Encoding.UTF8.GetBytes(a.Content);
		}

		static bool IsHtml(QuarantinedMessage m)
		{
			return m.Body.TrimStart().StartsWith("<");
		}

		/// <summary>The body's text: an HTML body without scripts, styles and markup, a line for each block.</summary>
		static string Text(QuarantinedMessage m)
		{
			if (!IsHtml(m))
				return m.Body;
			RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			string s = Regex.Replace(m.Body, @"<(script|style)\b.*?</\1\s*>", "", o);
			s = Regex.Replace(s, @"<(br|/?(p|div|h\d|li|tr|table))\b[^>]*>", "\n", o);
			s = Regex.Replace(Regex.Replace(s, "<[^>]*>", ""), @"[ \t]*\n\s*", "\n");
			return WebUtility.HtmlDecode(s).Trim();
		}

		/// <summary>Header, body and attachments (a message in the history has none).</summary>
		List<Component> Components(QuarantinedMessage m)
		{
			List<Component> list = new List<Component>();
			if (!string.IsNullOrEmpty(m.History))
				return list;
			list.Add(NewComponent(m, "Message header", "MHDR", "MHDR", "text/plain"));
			list.Add(NewComponent(m, "Message body", "MBODY", "MBODY", IsHtml(m) ? "text/html" : "text/plain"));
			foreach (Attachment a in m.Attachments)
				list.Add(NewComponent(m, a.Name, a.Name, a.Type, a.MimeType));
			return list;
		}

		Component NewComponent(QuarantinedMessage m, string name, string path, string type, string mimeType)
		{
			Component c = new Component();
			c.Name = name;
			c.Path = path;
			c.Type = type;
			c.MimeType = mimeType;
			c.Size = ComponentData(m, path).Length;
			return c;
		}

		/// <summary>The text of a mail the array sends on: the original header, body and attachments.</summary>
		string MailText(QuarantinedMessage m)
		{
			StringBuilder text = new StringBuilder(Header(m)).Append("\r\n").Append(m.Body).Append("\r\n");
			foreach (Attachment a in m.Attachments)
				text.Append("\r\n--- Attachment: ").Append(a.Name).Append(" (").Append(a.MimeType).Append(") ---\r\n").Append(a.Content).Append("\r\n");
			return text.ToString();
		}

		/// <summary>
		/// Newest first. Without a key (blockNumber 0) the page starts at the newest message; otherwise it
		/// goes on from the key (start or end with blockNumber): backwards to older messages, or forwards
		/// to newer ones. One message more than the page is sent when there are more: the oldest, or the
		/// newest when going forwards.
		/// </summary>
		static MessagePage Page(List<QuarantinedMessage> found, int pageSize, long blockNumber, bool forwards, long start, long end)
		{
			found.Sort((a, b) => Compare(b, a));
			if (blockNumber != 0 && forwards)
			{
				found = found.FindAll(m => m.Logged > start || (m.Logged == start && m.BlockNumber > blockNumber));
				found.Reverse();
			}
			else if (blockNumber != 0)
				found = found.FindAll(m => m.Logged < end || (m.Logged == end && m.BlockNumber < blockNumber));
			MessagePage page = new MessagePage();
			page.Messages = found.GetRange(0, Math.Min(found.Count, pageSize + 1));
			page.HasMore = found.Count > pageSize;
			if (blockNumber != 0 && forwards)
				page.Messages.Reverse();
			return page;
		}

		public List<Folder> GetFolders(bool publishedOnly)
		{
			lock (m_state)
			{
				List<Folder> list = new List<Folder>();
				foreach (Folder f in m_state.Folders)
				{
					if (publishedOnly && !f.Published)
						continue;
					Folder c = f.Copy();
					c.Path = f.Name;
					for (Folder p = FindFolder(f.ParentId); p != null; p = FindFolder(p.ParentId))
						c.Path = p.Name + "\\" + c.Path;
					c.Rights = FolderRights(f.Id);
					c.NumFiles = m_state.Messages.FindAll(m => Listed(m, f.Id)).Count;
					list.Add(c);
				}
				return list;
			}
		}

		public List<DayCount> GetFolderDays(int folderId, int days)
		{
			lock (m_state)
			{
				SortedDictionary<DateTime, int> counts = new SortedDictionary<DateTime, int>();
				DateTime first = DateTime.Today.AddDays(1 - days);
				foreach (QuarantinedMessage m in m_state.Messages)
				{
					if (!Listed(m, folderId))
						continue;
					DateTime day = Epoch.AddSeconds(Logged(m)).ToLocalTime().Date;
					if (day < first)
						continue;
					int n;
					counts.TryGetValue(day, out n);
					counts[day] = n + 1;
				}
				List<DayCount> list = new List<DayCount>();
				foreach (KeyValuePair<DateTime, int> day in counts)
				{
					DayCount d = new DayCount();
					d.Start = Timet(day.Key);
					d.End = Timet(day.Key.AddDays(1).AddSeconds(-1));
					d.Count = day.Value;
					list.Add(d);
				}
				return list;
			}
		}

		public MessagePage GetFiles(int folderId, long start, long end, int pageSize, long blockNumber, bool forwards)
		{
			lock (m_state)
			{
				List<QuarantinedMessage> found = new List<QuarantinedMessage>();
				foreach (QuarantinedMessage m in m_state.Messages)
				{
					if (Listed(m, folderId) && Logged(m) >= start && Logged(m) <= end)
						found.Add(Copy(m));
				}
				return Page(found, pageSize, blockNumber, forwards, start, end);
			}
		}

		public List<QuarantinedMessage> GetMailsInFolder(int folderId, string user, int max)
		{
			lock (m_state)
			{
				List<QuarantinedMessage> found = new List<QuarantinedMessage>();
				foreach (QuarantinedMessage m in m_state.Messages)
				{
					if (!Listed(m, folderId) || !RecipientList(m).Exists(r => SameAddress(r, user)))
						continue;
					QuarantinedMessage c = Copy(m);
					c.Recipients = user;
					found.Add(c);
				}
				found.Sort((a, b) => Compare(b, a));
				return found.GetRange(0, Math.Min(found.Count, Math.Max(max, 0)));
			}
		}

		public MessageDetail GetMessageDetail(MessageRef key)
		{
			lock (m_state)
			{
				QuarantinedMessage m = FindMessage(key, false);
				MessageDetail d = new MessageDetail();
				d.Message = Copy(m);
				Folder f = FindFolder(m.FolderId);
				d.Path = "Quarantine\\" + (f == null ? "" : f.Name + "\\") + m.Name + ".eml";
				d.Components = Components(m);
				return d;
			}
		}

		public byte[] GetComponentData(string messageName, string path, uint offset, uint count)
		{
			lock (m_state)
			{
				byte[] data = ComponentData(FindMessage(messageName), path);
				int from = (int)Math.Min(offset, (uint)data.Length);
				byte[] part = new byte[Math.Min(count, (uint)(data.Length - from))];
				Array.Copy(data, from, part, 0, part.Length);
				return part;
			}
		}

		/// <summary>Plain text and RTF are HTML-encoded with their line breaks kept; HTML loses scripts,
		/// embedded objects, event handlers and script links.</summary>
		public string MakeSafeHTML(int type, string source)
		{
			string s = source ?? "";
			if (type == HtmlData)
			{
				RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
				s = Regex.Replace(s, @"<(script|style|iframe|object|embed|applet)\b.*?</\1\s*>", "", o);
				s = Regex.Replace(s, @"</?(script|style|iframe|object|embed|applet|meta|link|base|frame|frameset)\b[^>]*>", "", o);
				s = Regex.Replace(s, @"\son\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]*)", "", o);
				return Regex.Replace(s, @"(javascript|vbscript)\s*:", "", o);
			}
			if (type == RtfData)
			{
				s = Regex.Replace(s, @"\{\\(\*|fonttbl|colortbl|stylesheet|info)([^{}]|\{[^{}]*\})*\}", "");
				s = Regex.Replace(s, @"\\(par|line)\b ?", "\n");
				s = Regex.Replace(s, @"\\'([0-9a-fA-F]{2})", x => ((char)Convert.ToInt32(x.Groups[1].Value, 16)).ToString());
				s = Regex.Replace(s, @"\\[a-zA-Z]+-?\d* ?", "");
				s = Regex.Replace(Regex.Replace(s, @"(?<!\\)[{}]", ""), @"\\([{}\\])", "$1").Trim();
			}
			return WebUtility.HtmlEncode(s).Replace("\r\n", "\n").Replace("\n", "<br>");
		}

		public MessagePage FindMessages(MessageFilter f, int pageSize)
		{
			lock (m_state)
			{
				List<QuarantinedMessage> found = new List<QuarantinedMessage>();
				foreach (QuarantinedMessage m in m_state.Messages)
				{
					if (f.History ? !InTree(m.FolderId, f.FolderId) : !Listed(m, f.FolderId))
						continue;
					QuarantinedMessage c = Copy(m);
					if (!Contains(c.Name, f.MessageName)
						|| (f.ActionType != 0 && c.ActionType != f.ActionType)
						|| (f.Classification != 0 && c.Classification != f.Classification)
						|| (f.Start != 0 && c.Logged < f.Start) || (f.End != 0 && c.Logged > f.End)
						|| (f.MinSize > 0 && c.Size < f.MinSize) || (f.MaxSize > 0 && c.Size > f.MaxSize)
						|| (f.BlankSubject ? c.Subject.Trim().Length != 0 : !Contains(c.Subject, f.Subject)))
						continue;
					bool from = Matches(c.Sender, f.FromUser, f.FromDomain);
					bool to = RecipientList(c).Exists(r => Matches(r, f.ToUser, f.ToDomain));
					if (f.ToOrFrom ? (from || to) : (from && to))
						found.Add(c);
				}
				return Page(found, pageSize, f.BlockNumber, f.Forwards, f.Start, f.End);
			}
		}

		/// <summary>The address's user part contains user and its domain part contains domain (empty: any).</summary>
		static bool Matches(string address, string user, string domain)
		{
			int at = address.IndexOf('@');
			string u = at < 0 ? address : address.Substring(0, at);
			string d = at < 0 ? "" : address.Substring(at + 1);
			return Contains(u, user) && Contains(d, domain);
		}

		public List<Classification> GetClassifications()
		{
			lock (m_state)
			{
				return new List<Classification>(m_state.Classifications);
			}
		}

		/// <summary>
		/// A key naming one of several recipients takes only that recipient's copy out of the quarantine.
		/// Otherwise the message moves to the recycle bin, is restored from it, or leaves the quarantine.
		/// </summary>
		public void DeleteMessages(string deletedBy, List<MessageRef> messages, int flag, int deletedValue)
		{
			lock (m_state)
			{
				foreach (MessageRef key in messages)
				{
					QuarantinedMessage m = FindMessage(key, true);
					if (flag == Restore)
					{
						if (m.Deleted == InRecycleBin)
							m.Deleted = InFolder;
					}
					else if (OneOf(m, key.Recipient) != null)
						RemoveRecipient(m, key.Recipient);
					else if (flag == MoveToRecycleBin)
						m.Deleted = InRecycleBin;
					else
						Leave(m, deletedValue, "Deleted by " + Who(deletedBy));
				}
			}
		}

		/// <summary>
		/// Output (release) or Continue (pass through the remaining rules, which here quarantine nothing
		/// more) sends the message to its recipients (or the one recipient its key names) through the
		/// outbox and takes it out of the quarantine; DeleteAfter alone only takes it out; neither, nothing.
		/// </summary>
		public void PassThroughMessages(string releasedBy, List<MessageRef> messages, int flags)
		{
			lock (m_state)
			{
				bool send = (flags & (Output | Continue)) != 0;
				foreach (MessageRef key in messages)
				{
					QuarantinedMessage m = FindMessage(key, true);
					if (!send && (flags & DeleteAfter) == 0)
						continue;
					string one = OneOf(m, key.Recipient);
					if (send)
						WriteOutbox((flags & Output) != 0 ? "release" : "passthrough", one ?? m.Recipients, m.Subject, MailText(m));
					if (one != null)
						RemoveRecipient(m, one);
					else
						Leave(m, DeletedByConsole, (send ? "Released by " : "Deleted by ") + Who(releasedBy));
				}
			}
		}

		public void ForwardMessages(List<MessageRef> messages, bool deleteAfter, string recipients)
		{
			lock (m_state)
			{
				if (string.IsNullOrEmpty(recipients) || recipients.Trim().Length == 0)
					throw new ArgumentException("No recipients to forward the message to.");
				foreach (MessageRef key in messages)
				{
					QuarantinedMessage m = FindMessage(key, true);
					WriteOutbox("forward", recipients, "FW: " + m.Subject, MailText(m));
					if (deleteAfter)
						Leave(m, DeletedByConsole, "Forwarded to " + recipients + " and deleted by " + Who(null));
				}
			}
		}

		public void EmptyRecycleBin()
		{
			lock (m_state)
			{
				foreach (QuarantinedMessage m in m_state.Messages)
				{
					if (Listed(m, RecycleBin))
						Leave(m, DeletedByConsole, "Deleted from the recycle bin by " + Who(null));
				}
			}
		}

		public void RegisterSSM(string url)
		{
			lock (m_state)
			{
				m_state.SiteURL = url;
			}
		}
	}
}
