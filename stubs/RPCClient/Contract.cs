// Stand-in for the product's native RPC client library: the managed contract between the stand-in
// client bindings and the Array Manager stand-in (stubs/ArrayManager), and the records of the
// array's state that cross it. The same records are the Array Manager stand-in's data file.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LantaLia.RPCClient
{
	public static class ArrayManagerNames
	{
		public const string ObjectUri = "ArrayManager";
		public const ushort DefaultPort = 19001;
	}

	/// <summary>The Array Manager's well-known object.</summary>
	public interface IArrayManager
	{
		/// <summary>A session for the account, or null when the credentials are refused.</summary>
		IArraySession Login(string user, string domain, string password);
	}

	/// <summary>One logged-on account's calls; each area adds its own in a file of its own.</summary>
	public partial interface IArraySession
	{
		/// <summary>The connected account's security rights (MMSecurityRights bits).</summary>
		int GetRights();
	}

	/// <summary>An account that may connect; the empty user, domain and password is the sites' own.</summary>
	[Serializable]
	public class Account
	{
		[XmlAttribute] public string User = "";
		[XmlAttribute] public string Domain = "";
		[XmlAttribute] public string Password = "";
		/// <summary>MMSecurityRights bits.</summary>
		[XmlAttribute] public int Rights;
		/// <summary>Rights on folders (FolderRights bits), by folder id.</summary>
		[XmlElement("FolderRight")] public List<FolderRight> FolderRights = new List<FolderRight>();
	}

	[Serializable]
	public class FolderRight
	{
		[XmlAttribute] public int FolderId;
		[XmlAttribute] public int Rights;
	}

	/// <summary>The whole array's state, as kept by the Array Manager stand-in.</summary>
	[Serializable]
	[XmlRoot("ArrayManager")]
	public partial class ArrayState
	{
		[XmlArray("Accounts"), XmlArrayItem("Account")] public List<Account> Accounts = new List<Account>();
		/// <summary>Folder where mail the array would send (released, forwarded, notices) is written.</summary>
		[XmlElement] public string Outbox = "outbox";
	}
}
