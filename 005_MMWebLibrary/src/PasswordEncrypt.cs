using System;
using System.Security.Cryptography;
using System.Text;

namespace MMWebLibrary
{
	/// <summary>
	/// Encrypts the Array Manager password kept in Web.config: Triple DES with a 16-character key
	/// and an 8-character IV, the cipher text as base64.
	/// </summary>
	public class PasswordEncrypt
	{
		public static string Encrypt(string text, string key, string iv)
		{
			using (TripleDES des = TripleDES.Create())
			using (ICryptoTransform encryptor = des.CreateEncryptor(Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv)))
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		/// <summary>
		/// An empty or missing cipher text (a site not configured yet) gives "".
		/// </summary>
		public static string Decrypt(string text, string key, string iv)
		{
			if (text == null || text.Length == 0)
				return "";
			using (TripleDES des = TripleDES.Create())
			using (ICryptoTransform decryptor = des.CreateDecryptor(Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv)))
			{
				byte[] cipher = Convert.FromBase64String(text);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}
	}
}
