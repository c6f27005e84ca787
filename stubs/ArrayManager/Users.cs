// Stand-in for the product's Array Manager server: the end-user accounts of the quarantine site
// (passwords, alternate addresses, safe and blocked senders, delegates) and the user authentication
// mode. New passwords and alias verification links are "mailed" as files in the outbox folder.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using LantaLia.RPCClient;

namespace ArrayManager
{
	public partial class Session
	{
		static bool SameName(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The account with that e-mail address or mapped Windows user name, or null.</summary>
		EndUser FindEndUser(string user)
		{
			foreach (EndUser u in m_state.EndUsers)
				if (SameName(u.Email, user) || (u.WindowsUser != null && SameName(u.WindowsUser, user)))
					return u;
			return null;
		}

		EndUser GetEndUser(string user)
		{
			EndUser u = FindEndUser(user);
			if (u == null)
				throw new ArgumentException("Unknown user: " + user);
			return u;
		}

		/// <summary>A random string of letters and digits.</summary>
		static string RandomText(int length)
		{
			const string chars = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			byte[] bytes = new byte[length];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(bytes);
			char[] text = new char[length];
			for (int i = 0; i < length; i++)
				text[i] = chars[bytes[i] % chars.Length];
			return new string(text);
		}

		public void AuthenticateUser(string email, string password)
		{
			lock (m_state)
			{
				EndUser u = FindEndUser(email);
				if (u == null)
					throw new UnauthorizedAccessException("User does not exist.");
				if (u.Password != password)
					throw new UnauthorizedAccessException("Incorrect password.");
			}
		}

		public void CreateUserAndEmailPassword(string email)
		{
			lock (m_state)
			{
				EndUser u = FindEndUser(email);
				if (u == null)
				{
					u = new EndUser();
					u.Email = email;
					m_state.EndUsers.Add(u);
				}
				u.Password = RandomText(8);
				WriteOutbox("password", u.Email, "Your spam quarantine password",
					"Your password for the spam quarantine site has been set.\r\n\r\nLogin: " + u.Email + "\r\nPassword: " + u.Password + "\r\n"
					+ (m_state.SiteURL == null ? "" : "\r\nSign in at " + m_state.SiteURL + "\r\n"));
			}
		}

		public void ChangePassword(string user, string oldPassword, string newPassword)
		{
			lock (m_state)
			{
				EndUser u = GetEndUser(user);
				if (u.Password != oldPassword)
					throw new UnauthorizedAccessException("The old password is not correct.");
				u.Password = newPassword;
			}
		}

		public void CheckNTLMUser(string user)
		{
			lock (m_state)
			{
				foreach (EndUser u in m_state.EndUsers)
					if (u.WindowsUser != null && SameName(u.WindowsUser, user))
						return;
				throw new ArgumentException("0x80072116 - The Windows user " + user + " was not found.");
			}
		}

		public List<EndUserAlias> GetAliases(string user)
		{
			lock (m_state)
			{
				EndUser u = GetEndUser(user);
				List<EndUserAlias> list = new List<EndUserAlias>();
				EndUserAlias primary = new EndUserAlias();
				primary.Address = u.Email;
				primary.Primary = true;
				list.Add(primary);
				foreach (EndUserAlias a in u.Aliases)
					if (a.Code == null)
						list.Add(a);
				return list;
			}
		}

		EndUserAlias FindAlias(EndUser u, string alias)
		{
			foreach (EndUserAlias a in u.Aliases)
				if (SameName(a.Address, alias))
					return a;
			return null;
		}

		public void RequestAliasAssociation(string user, string alias, string verifyUrl)
		{
			lock (m_state)
			{
				EndUser u = GetEndUser(user);
				foreach (EndUser other in m_state.EndUsers)
				{
					EndUserAlias taken = FindAlias(other, alias);
					if (SameName(other.Email, alias) || (taken != null && taken.Code == null))
						throw new InvalidOperationException(alias + " is already in use.");
				}
				EndUserAlias a = FindAlias(u, alias);
				if (a == null)
				{
					a = new EndUserAlias();
					a.Address = alias;
					u.Aliases.Add(a);
				}
				a.Code = RandomText(12);
				string link = verifyUrl + "?username=" + Uri.EscapeDataString(u.Email) + "&alias=" + Uri.EscapeDataString(alias)
					+ "&code=" + Uri.EscapeDataString(a.Code);
				WriteOutbox("alias", alias, "Confirm your alternate address",
					u.Email + " asked to add this address as an alternate address.\r\nTo confirm, open:\r\n" + link + "\r\n");
			}
		}

		public void VerifyAliasAssociation(string user, string alias, string code)
		{
			lock (m_state)
			{
				EndUserAlias a = FindAlias(GetEndUser(user), alias);
				if (a == null || a.Code == null || a.Code != code)
					throw new UnauthorizedAccessException("The verification code is not valid.");
				a.Code = null;
			}
		}

		public void DeleteAlias(string user, string alias)
		{
			lock (m_state)
			{
				EndUser u = GetEndUser(user);
				EndUserAlias a = FindAlias(u, alias);
				if (a == null)
					throw new ArgumentException(alias + " is not an alternate address of " + user);
				u.Aliases.Remove(a);
			}
		}

		List<string> SenderList(string user, bool safe)
		{
			EndUser u = GetEndUser(user);
			return safe ? u.SafeList : u.BlockedList;
		}

		static int IndexOfName(List<string> list, string name)
		{
			return list.FindIndex(x => SameName(x, name));
		}

		public void AddToSenderList(string user, bool safe, string address)
		{
			lock (m_state)
			{
				List<string> list = SenderList(user, safe);
				if (IndexOfName(list, address) < 0)
					list.Add(address);
			}
		}

		public void DeleteFromSenderList(string user, bool safe, string address)
		{
			lock (m_state)
			{
				List<string> list = SenderList(user, safe);
				int i = IndexOfName(list, address);
				if (i < 0)
					throw new ArgumentException(address + " is not in the " + (safe ? "safe" : "blocked") + " senders list.");
				list.RemoveAt(i);
			}
		}

		public List<string> GetSenderList(string user, bool safe)
		{
			lock (m_state)
			{
				return new List<string>(SenderList(user, safe));
			}
		}

		public void DelegateUser(string user, string delegateUser)
		{
			lock (m_state)
			{
				EndUser u = GetEndUser(user);
				if (IndexOfName(u.Delegates, delegateUser) < 0)
					u.Delegates.Add(delegateUser);
			}
		}

		public void DeleteDelegate(string user, string delegateUser)
		{
			lock (m_state)
			{
				EndUser u = GetEndUser(user);
				int i = IndexOfName(u.Delegates, delegateUser);
				if (i < 0)
					throw new ArgumentException(delegateUser + " is not a delegate of " + user);
				u.Delegates.RemoveAt(i);
			}
		}

		public List<string> GetDelegates(string user)
		{
			lock (m_state)
			{
				return new List<string>(GetEndUser(user).Delegates);
			}
		}

		public List<string> GetDelegaters(string user)
		{
			lock (m_state)
			{
				List<string> list = new List<string>();
				foreach (EndUser u in m_state.EndUsers)
					if (IndexOfName(u.Delegates, user) >= 0)
						list.Add(u.Email);
				return list;
			}
		}

		public UserAuthentication GetAuthenticationMode()
		{
			lock (m_state)
			{
				return m_state.UserAuthentication;
			}
		}

		public void SetAuthenticationMode(int mode, bool enableAD)
		{
			lock (m_state)
			{
				m_state.UserAuthentication = new UserAuthentication { Mode = mode, EnableAD = enableAD };
			}
		}
	}
}
