// Stand-in for the product's native RPC client library: the end-user account calls of the spam
// manager (log in, register, passwords, alternate addresses, safe and blocked senders, delegates, the
// user authentication mode), the native records they hand back, and the end-user part of the Array
// Manager stand-in's state.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LantaLia.RPCClient
{
	public partial interface IArraySession
	{
		/// <summary>Throws when the address is unknown or the password is wrong.</summary>
		void AuthenticateUser(string email, string password);
		/// <summary>Creates the account if new, gives it a new password and mails it to the address.</summary>
		void CreateUserAndEmailPassword(string email);
		void ChangePassword(string user, string oldPassword, string newPassword);
		/// <summary>Throws (0x80072116) when the Windows user name is not mapped to an account.</summary>
		void CheckNTLMUser(string user);
		/// <summary>The user's own address (primary) and its verified alternate addresses.</summary>
		List<EndUserAlias> GetAliases(string user);
		/// <summary>Mails a verification link (verifyUrl?username=..&amp;alias=..&amp;code=..) to the alias.</summary>
		void RequestAliasAssociation(string user, string alias, string verifyUrl);
		void VerifyAliasAssociation(string user, string alias, string code);
		void DeleteAlias(string user, string alias);
		/// <summary>Adds the address to the safe list (safe) or the blocked list.</summary>
		void AddToSenderList(string user, bool safe, string address);
		void DeleteFromSenderList(string user, bool safe, string address);
		List<string> GetSenderList(string user, bool safe);
		void DelegateUser(string user, string delegateUser);
		void DeleteDelegate(string user, string delegateUser);
		List<string> GetDelegates(string user);
		/// <summary>The accounts that have delegated their mail to the user.</summary>
		List<string> GetDelegaters(string user);
		/// <summary>The user authentication mode (SSMAuthMode value) and whether Active Directory is used.</summary>
		UserAuthentication GetAuthenticationMode();
		void SetAuthenticationMode(int mode, bool enableAD);
	}

	public partial class ArrayState
	{
		[XmlArray("EndUsers"), XmlArrayItem("EndUser")] public List<EndUser> EndUsers = new List<EndUser>();
		[XmlElement] public UserAuthentication UserAuthentication = new UserAuthentication();
	}

	/// <summary>An end user of the quarantine site, known by e-mail address (or mapped Windows user).</summary>
	[Serializable]
	public class EndUser
	{
		[XmlAttribute] public string Email = "";
		[XmlAttribute] public string Password = "";
		/// <summary>The Windows user (domain\user) mapped to this account, if any.</summary>
		[XmlAttribute] public string WindowsUser;
		[XmlElement("Alias")] public List<EndUserAlias> Aliases = new List<EndUserAlias>();
		[XmlElement("Safe")] public List<string> SafeList = new List<string>();
		[XmlElement("Blocked")] public List<string> BlockedList = new List<string>();
		/// <summary>Accounts allowed to manage this user's blocked mail.</summary>
		[XmlElement("Delegate")] public List<string> Delegates = new List<string>();
	}

	/// <summary>An alternate address; a Code means its verification is still pending.</summary>
	[Serializable]
	public class EndUserAlias
	{
		[XmlAttribute] public string Address = "";
		[XmlAttribute] public bool Primary;
		[XmlAttribute] public bool FromAD;
		[XmlAttribute] public string Code;
	}

	[Serializable]
	public class UserAuthentication
	{
		/// <summary>SSMAuthMode value.</summary>
		[XmlAttribute] public int Mode;
		[XmlAttribute] public bool EnableAD;
	}

	/// <summary>One address of an end user, as listed.</summary>
	public unsafe struct SpamAliasInfo
	{
		public char* m_alias;
		public int m_fromAD;
		public int m_isPrimary;
	}

	public unsafe partial struct CSpamManager
	{
		public bool AuthenticateUser(string email, string password, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.AuthenticateUser(email, password));
		}

		public bool CreateUserAndEmailPassword(string email, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.CreateUserAndEmailPassword(email));
		}

		public bool ChangePassword(string user, string oldPassword, string newPassword, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.ChangePassword(user, oldPassword, newPassword));
		}

		public bool CheckNTLMUser(string user, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.CheckNTLMUser(user));
		}

		public bool GetAliases(string user, SpamAliasInfo** aliases, uint* count, ATL.CStringW* err)
		{
			List<EndUserAlias> list = null;
			if (!m_binding.Call(err, s => list = s.GetAliases(user)))
				return false;
			SpamAliasInfo* p = (SpamAliasInfo*)NativeHelpers.Alloc(list.Count * sizeof(SpamAliasInfo));
			for (int i = 0; i < list.Count; i++)
			{
				p[i].m_alias = NativeHelpers.AllocString(list[i].Address);
				p[i].m_fromAD = list[i].FromAD ? 1 : 0;
				p[i].m_isPrimary = list[i].Primary ? 1 : 0;
			}
			*aliases = p;
			*count = (uint)list.Count;
			return true;
		}

		public bool RequestAliasAssociation(string user, string alias, string verifyUrl, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.RequestAliasAssociation(user, alias, verifyUrl));
		}

		public bool VerifyAliasAssociation(string user, string alias, string code, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.VerifyAliasAssociation(user, alias, code));
		}

		public bool DeleteAlias(string user, string alias, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.DeleteAlias(user, alias));
		}

		/// <summary>allow: the safe list; otherwise the blocked list.</summary>
		public bool AddAliasToWhitelist(string user, int allow, string address, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.AddToSenderList(user, allow != 0, address));
		}

		public bool DeleteAliasFromWhitelist(string user, string address, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.DeleteFromSenderList(user, true, address));
		}

		public bool DeleteAddressFromBlockedList(string user, string address, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.DeleteFromSenderList(user, false, address));
		}

		public bool GetWhiteList(string user, char*** addresses, uint* count, ATL.CStringW* err)
		{
			List<string> list = null;
			return m_binding.Call(err, s => list = s.GetSenderList(user, true)) && Strings(list, addresses, count);
		}

		public bool GetBlockedList(string user, char*** addresses, uint* count, ATL.CStringW* err)
		{
			List<string> list = null;
			return m_binding.Call(err, s => list = s.GetSenderList(user, false)) && Strings(list, addresses, count);
		}

		public bool DelegateUser(string user, string delegateUser, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.DelegateUser(user, delegateUser));
		}

		public bool DeleteDelegate(string user, string delegateUser, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.DeleteDelegate(user, delegateUser));
		}

		public bool GetDelegates(string user, char*** users, uint* count, ATL.CStringW* err)
		{
			List<string> list = null;
			return m_binding.Call(err, s => list = s.GetDelegates(user)) && Strings(list, users, count);
		}

		public bool GetDelegaters(string user, char*** users, uint* count, ATL.CStringW* err)
		{
			List<string> list = null;
			return m_binding.Call(err, s => list = s.GetDelegaters(user)) && Strings(list, users, count);
		}

		public bool GetAuthenticationMode(int* mode, int* enableAD, ATL.CStringW* err)
		{
			UserAuthentication auth = null;
			if (!m_binding.Call(err, s => auth = s.GetAuthenticationMode()))
				return false;
			*mode = auth.Mode;
			*enableAD = auth.EnableAD ? 1 : 0;
			return true;
		}

		public bool SetAuthenticationMode(int mode, int enableAD, ATL.CStringW* err)
		{
			return m_binding.Call(err, s => s.SetAuthenticationMode(mode, enableAD != 0));
		}

		/// <summary>A native array of native strings.</summary>
		static bool Strings(List<string> list, char*** items, uint* count)
		{
			char** p = (char**)NativeHelpers.Alloc(list.Count * sizeof(char*));
			for (int i = 0; i < list.Count; i++)
				p[i] = NativeHelpers.AllocString(list[i]);
			*items = p;
			*count = (uint)list.Count;
			return true;
		}
	}
}
