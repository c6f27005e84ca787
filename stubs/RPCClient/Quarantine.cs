// Stand-in for the product's native RPC client library: the quarantine calls of the quarantine
// manager (folders, day folders, message lists and searches, message details and components,
// classifications, delete / restore, release, forward, the quarantine site's registration), the native
// records they hand back, and the quarantine part of the Array Manager stand-in's state.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace LantaLia.RPCClient
{
	public partial interface IArraySession
	{
		/// <summary>Every folder (or only those published to the quarantine site), with the account's rights.</summary>
		List<Folder> GetFolders(bool publishedOnly);
		/// <summary>The days of the last `days` days that have messages in the folder, oldest first.</summary>
		List<DayCount> GetFolderDays(int folderId, int days);
		/// <summary>One page of a folder's messages logged from start to end (time_t), newest first;
		/// blockNumber 0 starts at the newest, otherwise the page goes on from that key. One extra message
		/// (the oldest, or the newest when going forwards) is sent when there are more.</summary>
		MessagePage GetFiles(int folderId, long start, long end, int pageSize, long blockNumber, bool forwards);
		/// <summary>The folder's messages to one recipient, newest first.</summary>
		List<QuarantinedMessage> GetMailsInFolder(int folderId, string user, int max);
		/// <summary>The message that the whole key names, quarantined or in the history.</summary>
		MessageDetail GetMessageDetail(MessageRef key);
		/// <summary>Up to count bytes from offset of a component ("LOG" is the message's log).</summary>
		byte[] GetComponentData(string messageName, string path, uint offset, uint count);
		/// <summary>A safe HTML rendering of text (MailDataType: 0 text, 1 HTML, 2 RTF).</summary>
		string MakeSafeHTML(int type, string source);
		/// <summary>Paged like GetFiles.</summary>
		MessagePage FindMessages(MessageFilter filter, int pageSize);
		List<Classification> GetClassifications();
		/// <summary>flag: DelMessageFlag (0 delete, 1 to the recycle bin, 2 restore); deletedValue:
		/// MessageDeletedValue kept with a deleted message.</summary>
		void DeleteMessages(string deletedBy, List<MessageRef> messages, int flag, int deletedValue);
		/// <summary>flags: ProccessMessageFlags bits.</summary>
		void PassThroughMessages(string releasedBy, List<MessageRef> messages, int flags);
		void ForwardMessages(List<MessageRef> messages, bool deleteAfter, string recipients);
		void EmptyRecycleBin();
		void RegisterSSM(string url);
	}

	public partial class ArrayState
	{
		[XmlArray("Folders"), XmlArrayItem("Folder")] public List<Folder> Folders = new List<Folder>();
		[XmlArray("Messages"), XmlArrayItem("Message")] public List<QuarantinedMessage> Messages = new List<QuarantinedMessage>();
		[XmlArray("Classifications"), XmlArrayItem("Classification")] public List<Classification> Classifications = new List<Classification>();
		/// <summary>The quarantine site's URL, as registered by RegisterSSM; new-password mails link to it.</summary>
		[XmlElement] public string SiteURL;
		/// <summary>When the data file was loaded: messages are logged DaysAgo days before it.</summary>
		[XmlIgnore] public readonly DateTime Loaded = DateTime.Now;
	}

	/// <summary>A quarantine folder.</summary>
	[Serializable]
	public class Folder
	{
		[XmlAttribute] public int Id;
		/// <summary>1 (the root) for a top-level folder.</summary>
		[XmlAttribute] public int ParentId = 1;
		[XmlAttribute] public string Name = "";
		/// <summary>MMConsoleFolderType: 1 standard, 2 parking, 3 recycle bin, 4 container.</summary>
		[XmlAttribute] public int Type = 1;
		[XmlAttribute] public int Retention;
		[XmlAttribute] public int Icon;
		[XmlAttribute] public bool Deleted;
		[XmlAttribute] public bool ReadOnly;
		[XmlAttribute] public bool PassThrough;
		/// <summary>Shown to end users on the quarantine site.</summary>
		[XmlAttribute] public bool Published;
		[XmlIgnore] public string Path;
		/// <summary>FolderRights of the connected account.</summary>
		[XmlIgnore] public int Rights;
		[XmlIgnore] public int NumFiles;

		public Folder Copy()
		{
			return (Folder)MemberwiseClone();
		}
	}

	/// <summary>A quarantined message, or (History set) one that only the mail history still knows.</summary>
	[Serializable]
	public class QuarantinedMessage
	{
		[XmlAttribute] public string Name = "";
		[XmlAttribute] public string Edition = "";
		[XmlAttribute] public long BlockNumber;
		[XmlAttribute] public int ServerId = 1;
		[XmlAttribute] public int FolderId;
		[XmlAttribute] public string Sender = "";
		/// <summary>Recipients separated by ';'.</summary>
		[XmlAttribute] public string Recipients = "";
		[XmlAttribute] public string Subject = "";
		[XmlAttribute] public string Description = "";
		[XmlAttribute] public int Classification;
		/// <summary>ActionType.</summary>
		[XmlAttribute] public int ActionType = 1;
		/// <summary>Logged this many days before the file was loaded, at Time (local).</summary>
		[XmlAttribute] public int DaysAgo;
		[XmlAttribute] public string Time = "12:00";
		/// <summary>MessageDeletedValue: 0 in its folder, 2 in the recycle bin.</summary>
		[XmlAttribute] public int Deleted;
		[XmlAttribute] public bool Virus;
		/// <summary>Why the message is no longer in quarantine (delivered, released, deleted, ...).</summary>
		[XmlAttribute] public string History;
		[XmlElement] public string Body = "";
		[XmlElement] public string Log;
		[XmlElement("Attachment")] public List<Attachment> Attachments = new List<Attachment>();
		/// <summary>time_t.</summary>
		[XmlIgnore] public long Logged;
		[XmlIgnore] public int Size;
		[XmlIgnore] public string FolderName = "";
		[XmlIgnore] public string ClassificationName = "";

		public QuarantinedMessage Copy()
		{
			return (QuarantinedMessage)MemberwiseClone();
		}
	}

	[Serializable]
	public class Attachment
	{
		[XmlAttribute] public string Name = "";
		/// <summary>The component type the console shows (TEXT, HTML, PNG, ZIP, ...).</summary>
		[XmlAttribute] public string Type = "";
		[XmlAttribute] public string MimeType = "application/octet-stream";
		[XmlText] public string Content = "";
	}

	[Serializable]
	public class Classification
	{
		[XmlAttribute] public int Id;
		[XmlAttribute] public int Code;
		/// <summary>ActionType.</summary>
		[XmlAttribute] public int Type;
		[XmlAttribute] public string Name = "";
	}

	/// <summary>One day of a folder (time_t bounds, local day).</summary>
	[Serializable]
	public class DayCount
	{
		public long Start, End;
		public int Count;
	}

	[Serializable]
	public class MessagePage
	{
		public List<QuarantinedMessage> Messages = new List<QuarantinedMessage>();
		public bool HasMore;
	}

	/// <summary>A message's details: header, body and component list.</summary>
	[Serializable]
	public class MessageDetail
	{
		public QuarantinedMessage Message;
		public string Path;
		public List<Component> Components = new List<Component>();
	}

	[Serializable]
	public class Component
	{
		public string Name, Path, Type, MimeType;
		public int Size;
	}

	/// <summary>The whole key of one message, as 001 writes it; a Recipient narrows an action to that recipient.</summary>
	[Serializable]
	public class MessageRef
	{
		public string Name, Edition, Recipient;
		public long BlockNumber, TimeLogged;
		public int ServerId, FolderId;
	}

	/// <summary>A message search (from SearchParams); 0 or empty means any.</summary>
	[Serializable]
	public class MessageFilter
	{
		public int FolderId, ActionType, Classification, MinSize, MaxSize;
		public long Start, End, BlockNumber;
		public string MessageName, FromUser, FromDomain, ToUser, ToDomain, Subject;
		public bool ToOrFrom, History, Forwards, BlankSubject;
	}

	/// <summary>One day of a quarantine folder.</summary>
	public struct DayFolderItem
	{
		public long m_startTime, m_endTime;
		public int m_numFiles;
	}

	public unsafe partial struct CQuarantineManager
	{
		public bool GetAllFolders(RuleFolderItem** items, uint* count, ATL.CStringW* err)
		{
			return Folders(false, items, count, err);
		}

		public bool GetPublishedFolders(RuleFolderItem** items, uint* count, ATL.CStringW* err)
		{
			return Folders(true, items, count, err);
		}

		bool Folders(bool published, RuleFolderItem** items, uint* count, ATL.CStringW* err)
		{
			List<Folder> list = null;
			if (!m_binding.Call(err, s => list = s.GetFolders(published)))
				return false;
			RuleFolderItem* p = (RuleFolderItem*)NativeHelpers.Alloc(list.Count * sizeof(RuleFolderItem));
			for (int i = 0; i < list.Count; i++)
			{
				Folder f = list[i];
				p[i].m_folderId = f.Id;
				p[i].m_parentId = f.ParentId;
				p[i].m_numFilesTotal = f.NumFiles;
				p[i].m_type = f.Type;
				p[i].m_retention = f.Retention;
				p[i].m_iIcon = f.Icon;
				p[i].m_name = NativeHelpers.AllocString(f.Name);
				p[i].m_path = NativeHelpers.AllocString(f.Path);
				p[i].m_isDeleted = f.Deleted ? 1 : 0;
				p[i].m_isReadOnly = f.ReadOnly ? 1 : 0;
				p[i].m_PassThrough = f.PassThrough ? 1 : 0;
				p[i].m_rights = f.Rights;
			}
			*items = p;
			*count = (uint)list.Count;
			return true;
		}

		public bool GetFolderDayInfo(int folderId, int days, DayFolderItem** items, uint* count, ATL.CStringW* err)
		{
			List<DayCount> list = null;
			if (!m_binding.Call(err, s => list = s.GetFolderDays(folderId, days)))
				return false;
			DayFolderItem* p = (DayFolderItem*)NativeHelpers.Alloc(list.Count * sizeof(DayFolderItem));
			for (int i = 0; i < list.Count; i++)
			{
				p[i].m_startTime = list[i].Start;
				p[i].m_endTime = list[i].End;
				p[i].m_numFiles = list[i].Count;
			}
			*items = p;
			*count = (uint)list.Count;
			return true;
		}

		/// <summary>authInfo is not checked by the stand-in.</summary>
		public bool GetFiles(int folderId, string authInfo, long start, long end, int pageSize, long blockNumber, int forwards,
			int* hasMore, MessageInfo** items, uint* count, ATL.CStringW* err)
		{
			MessagePage page = null;
			if (!m_binding.Call(err, s => page = s.GetFiles(folderId, start, end, pageSize, blockNumber, forwards != 0)))
				return false;
			*hasMore = page.HasMore ? 1 : 0;
			return Messages(page.Messages, items, count);
		}

		public bool GetMailsInFolder(int folderId, string user, int max, MessageInfo** items, uint* count, ATL.CStringW* err)
		{
			List<QuarantinedMessage> list = null;
			return m_binding.Call(err, s => list = s.GetMailsInFolder(folderId, user, max)) && Messages(list, items, count);
		}

		/// <summary>Fills the details; the context (for the message's components) is the message name.</summary>
		public bool OpenMessageDetail(MessageKeyItem* key, global::MessageDetails* details, int** context, ATL.CStringW* err)
		{
			if (!GetMessageDetail(key, details, err))
				return false;
			*context = (int*)NativeHelpers.AllocString(NativeHelpers.Read(key->m_messageName));
			return true;
		}

		public bool GetMessageDetail(MessageKeyItem* key, global::MessageDetails* details, ATL.CStringW* err)
		{
			MessageRef r = Ref(key);
			MessageDetail d = null;
			if (!m_binding.Call(err, s => d = s.GetMessageDetail(r)))
				return false;
			QuarantinedMessage m = d.Message;
			details->m_from = NativeHelpers.AllocString(m.Sender);
			details->m_recipients = NativeHelpers.AllocString(m.Recipients);
			details->m_subject = NativeHelpers.AllocString(m.Subject);
			details->m_size = (uint)m.Size;
			details->m_date = m.Logged;
			details->m_msgPath = NativeHelpers.AllocString(d.Path);
			details->m_body = NativeHelpers.AllocString(m.Body);
			details->m_whyHistory = NativeHelpers.AllocString(m.History);
			details->m_isHistory = string.IsNullOrEmpty(m.History) ? 0 : 1;
			details->m_hasVirus = m.Virus ? 1 : 0;
			details->m_numComponents = (uint)d.Components.Count;
			details->m_pComponents = (global::MessageComponent*)NativeHelpers.Alloc(d.Components.Count * sizeof(global::MessageComponent));
			for (int i = 0; i < d.Components.Count; i++)
			{
				global::MessageComponent* c = &details->m_pComponents[i];
				c->m_name = NativeHelpers.AllocString(d.Components[i].Name);
				c->m_path = NativeHelpers.AllocString(d.Components[i].Path);
				c->m_type = NativeHelpers.AllocString(d.Components[i].Type);
				c->m_mimeType = NativeHelpers.AllocString(d.Components[i].MimeType);
				c->m_size = (uint)d.Components[i].Size;
				c->topLevel = 1;
			}
			return true;
		}

		/// <summary>Copies up to requested bytes from offset into data; *used is how many.</summary>
		public bool GetMessageComponent(int* context, string path, uint offset, uint requested, byte* data, uint* used, ATL.CStringW* err)
		{
			if (context == null)
			{
				err->SetString("The message is not open.");
				return false;
			}
			string name = NativeHelpers.Read((char*)context);
			byte[] bytes = null;
			if (!m_binding.Call(err, s => bytes = s.GetComponentData(name, path, offset, requested)))
				return false;
			Marshal.Copy(bytes, 0, (IntPtr)data, bytes.Length);
			*used = (uint)bytes.Length;
			return true;
		}

		public void CloseMessageDetail(int* context)
		{
			if (context != null)
				Marshal.FreeHGlobal((IntPtr)context);
		}

		public bool MakeSafeHTML(int type, string source, ATL.CStringW* result, ATL.CStringW* err)
		{
			string html = null;
			if (!m_binding.Call(err, s => html = s.MakeSafeHTML(type, source)))
				return false;
			result->SetString(html);
			return true;
		}

		public bool FindMessage(SearchParams* search, int pageSize, int* hasMore, MessageInfo** items, uint* count, ATL.CStringW* err)
		{
			MessageFilter f = new MessageFilter();
			f.FolderId = search->m_folderId;
			f.ActionType = search->m_actionType;
			f.Classification = search->m_classification;
			f.MinSize = search->m_minSize;
			f.MaxSize = search->m_maxSize;
			f.Start = search->m_startTime;
			f.End = search->m_endTime;
			f.BlockNumber = search->m_blockNumber;
			f.MessageName = NativeHelpers.Read(search->m_messageName);
			f.FromUser = NativeHelpers.Read(search->m_fromUser);
			f.FromDomain = NativeHelpers.Read(search->m_fromDomain);
			f.ToUser = NativeHelpers.Read(search->m_toUser);
			f.ToDomain = NativeHelpers.Read(search->m_toDomain);
			f.Subject = NativeHelpers.Read(search->m_subject);
			f.ToOrFrom = search->m_toOrFrom;
			f.History = search->m_searchHistory;
			f.Forwards = search->m_forwardsOnly;
			f.BlankSubject = search->m_blankSubjectSearch;
			MessagePage page = null;
			if (!m_binding.Call(err, s => page = s.FindMessages(f, pageSize)))
				return false;
			*hasMore = page.HasMore ? 1 : 0;
			return Messages(page.Messages, items, count);
		}

		public bool GetClassifications(ClassificationInfo** items, uint* count, ATL.CStringW* err)
		{
			List<Classification> list = null;
			if (!m_binding.Call(err, s => list = s.GetClassifications()))
				return false;
			ClassificationInfo* p = (ClassificationInfo*)NativeHelpers.Alloc(list.Count * sizeof(ClassificationInfo));
			for (int i = 0; i < list.Count; i++)
			{
				p[i].m_id = list[i].Id;
				p[i].m_code = list[i].Code;
				p[i].m_type = list[i].Type;
				p[i].m_wStrName = NativeHelpers.AllocString(list[i].Name);
			}
			*items = p;
			*count = (uint)list.Count;
			return true;
		}

		public bool DeleteMessage(string deletedBy, bp* keys, int flag, int deletedValue, ATL.CStringW* err)
		{
			List<MessageRef> refs = Refs(keys);
			return m_binding.Call(err, s => s.DeleteMessages(deletedBy, refs, flag, deletedValue));
		}

		public bool PassThroughMessage(string releasedBy, bp* keys, int flags, ATL.CStringW* err)
		{
			List<MessageRef> refs = Refs(keys);
			return m_binding.Call(err, s => s.PassThroughMessages(releasedBy, refs, flags));
		}

		public bool ForwardMessage(bp* keys, int deleteAfter, string recipients, ATL.CStringW* err)
		{
			List<MessageRef> refs = Refs(keys);
			return m_binding.Call(err, s => s.ForwardMessages(refs, deleteAfter != 0, recipients));
		}

		public bool EmptyRecycleBin(ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.EmptyRecycleBin());
		}

		public bool RegisterSSM(string url, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.RegisterSSM(url));
		}

		static MessageRef Ref(MessageKeyItem* k)
		{
			MessageRef r = new MessageRef();
			r.Name = NativeHelpers.Read(k->m_messageName);
			r.Edition = NativeHelpers.Read(k->m_edition);
			r.Recipient = NativeHelpers.Read(k->m_recipient);
			r.BlockNumber = k->m_blockNumber;
			r.TimeLogged = k->m_timeLogged;
			r.ServerId = k->m_serverId;
			r.FolderId = k->m_folderId;
			return r;
		}

		static List<MessageRef> Refs(bp* keys)
		{
			List<MessageRef> refs = new List<MessageRef>();
			MessageKeyItem* k = (MessageKeyItem*)keys->m_p;
			for (int i = 0; i < keys->m_nSize; i++)
				refs.Add(Ref(&k[i]));
			return refs;
		}

		static bool Messages(List<QuarantinedMessage> list, MessageInfo** items, uint* count)
		{
			MessageInfo* p = (MessageInfo*)NativeHelpers.Alloc(list.Count * sizeof(MessageInfo));
			for (int i = 0; i < list.Count; i++)
			{
				QuarantinedMessage q = list[i];
				p[i].m_blockNumber = q.BlockNumber;
				p[i].m_messageName = NativeHelpers.AllocString(q.Name);
				p[i].m_edition = NativeHelpers.AllocString(q.Edition);
				p[i].m_recipient = NativeHelpers.AllocString(q.Recipients);
				p[i].m_sender = NativeHelpers.AllocString(q.Sender);
				p[i].m_subject = NativeHelpers.AllocString(q.Subject);
				p[i].m_description = NativeHelpers.AllocString(q.Description);
				p[i].m_classificationName = NativeHelpers.AllocString(q.ClassificationName);
				p[i].m_messageBody = NativeHelpers.AllocString(q.Body);
				p[i].m_folderName = NativeHelpers.AllocString(q.FolderName);
				p[i].m_size = q.Size;
				p[i].m_timeArrived = p[i].m_timeLogged = q.Logged;
				p[i].m_actionType = q.ActionType;
				p[i].m_classification = q.Classification;
				p[i].m_serverId = q.ServerId;
				p[i].m_folderId = q.FolderId;
				p[i].m_deleted = q.Deleted;
				p[i].m_hasAttachments = q.Attachments.Count > 0 ? 1 : 0;
			}
			*items = p;
			*count = (uint)list.Count;
			return true;
		}
	}
}
