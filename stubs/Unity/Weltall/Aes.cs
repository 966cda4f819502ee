// Stand-in for Weltall's AES helper (Weltall.Aes): real AES-256-CBC from System.Security.Cryptography.
// The key and IV strings are UTF-8 encoded and padded with zeros (or cut) to 32 and 16 bytes.
using System;
using System.Text;

namespace Weltall {
	public static class Aes {
		/// <summary>Encrypts data and returns it as base64.</summary>
		public static string EncryptToString(byte[] data, string key, string iv) {
			using (System.Security.Cryptography.Aes aes = Create(key)) {
				return Convert.ToBase64String(aes.EncryptCbc(data, Fit(iv, 16)));
			}
		}

		/// <summary>Decrypts base64 text made by EncryptToString and returns the UTF-8 text.</summary>
		public static string DecryptToString(string data, string key, string iv) {
			using (System.Security.Cryptography.Aes aes = Create(key)) {
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(data), Fit(iv, 16)));
			}
		}

		private static System.Security.Cryptography.Aes Create(string key) {
			System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
			aes.Key = Fit(key, 32);
			return aes;
		}

		private static byte[] Fit(string text, int length) {
			byte[] bytes = new byte[length];
			byte[] utf8 = Encoding.UTF8.GetBytes(text);
			Array.Copy(utf8, bytes, Math.Min(utf8.Length, length));
			return bytes;
		}
	}
}
