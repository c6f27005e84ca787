/*
 * Generates an RC4 keystream and XORs it over data, so the same call both encrypts and decrypts.
 * init builds the 256-byte state from a key and resets the i and j counters. Every encrypt call
 * then continues the same keystream, so decrypting needs a fresh init with the same key. Strings
 * map one char to one byte in both directions.
 */
namespace MMWebMail
{
	/// <summary>
	/// Summary description for RC4.
	/// </summary>
	public class RC4
	{
		private int i;
		private int j;
		private byte[] sbox;

		public RC4()
		{
			i = j = 0;
		}

		public void swap(ref byte a, ref byte b)
		{
			byte t = a;
			a = b;
			b = t;
		}

		public void init(byte[] key)
		{
			// An empty key makes key[0] throw IndexOutOfRangeException. Calling encrypt before
			// init fails on a null sbox.
			sbox = new byte[256];
			byte[] k = new byte[256];
			int keyLength = key.Length;
			int index = 0;
			for (i = 0; i < 256; i++)
			{
				sbox[i] = (byte)i;
				if (index == keyLength) 
					index = 0;
				k[i] = key[index];
				index++;
			}
			
			j = i = 0;
			for (i = 0; i < 256; i++)
			{
				j = (j + sbox[i] + k[i]) % 256;
				swap(ref sbox[i], ref sbox[j]);
			}
			i = j = 0;
		}

		public void init(string key)
		{
			init(stringToBytes(key));
		}
	
		public byte[] encrypt(byte[] data)
		{
			byte[] result = new byte[data.Length];
			for (int index = 0; index < data.Length; index++)
			{
				result[index] = (byte)(data[index] ^ keystream());
			}
			return result;
		}

		public string encrypt(string data)
		{
			return bytesToString(encrypt(stringToBytes(data)));
		}

		public static byte[] stringToBytes(string s)
		{
			byte[] b = new byte[s.Length];
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				// A char above 0xFF cannot fit in a byte and throws. For example, "A" becomes the
				// single byte 0x41.
				if (c > 0x00ff)
				{
					throw new System.InvalidOperationException("Cannot convert a string with unicode characters");
				}
				b[i] = (byte)c;
			}
			return b;
		}

		public static string bytesToString(byte[] b)
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			for (int index = 0; index < b.Length; index++)
			{
				s.Append((char)b[index]);
			}
			return s.ToString();
		}


		private byte keystream()
		{
			i = (i + 1) % 256;
			j = (j + sbox[i]) % 256;
			swap(ref sbox[i], ref sbox[j]);
			byte t = (byte)((sbox[i] + sbox[j]) % 256);
			return sbox[t];
		}

	}
}
