using System;
using System.Security.Cryptography;
using System.Text;

namespace NativeComm.storage
{
	/// <summary>
	/// A Storage whose stored form is AES encrypted with a key made from the password, a fresh
	/// IV before each stored text, all in base64. Legacy mode takes the key from the password
	/// alone; otherwise the storage name is part of it, so each storage has its own key.
	/// </summary>
	public class EncryptedStorage : Storage
	{
		private readonly byte[] key;

		public EncryptedStorage(string name, string password, bool legacyMode) : base(name)
		{
			key = SHA256.HashData(Encoding.UTF8.GetBytes(legacyMode ? password : name + ":" + password));
		}

		protected override string encode(string json)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV);
				byte[] all = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(all, 0);
				cipher.CopyTo(all, aes.IV.Length);
				return Convert.ToBase64String(all);
			}
		}

		protected override string decode(string stored)
		{
			byte[] all = Convert.FromBase64String(stored);
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				byte[] iv = new byte[16];
				Array.Copy(all, iv, 16);
				return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), iv));
			}
		}
	}
}
