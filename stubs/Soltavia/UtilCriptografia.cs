// Replacement for the outside library Soltavia.Lib.Util.UtilCriptografia: AES-CBC decryption of
// Base64 text, key derived by PBKDF2.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Soltavia.Lib.Util
{
	public static class UtilCriptografia
	{
		/// <summary>
		/// The key is keySize bits of PBKDF2 over passPhrase and salt with the named hash; the IV is
		/// the first 16 ASCII bytes of initVector. The last flag is taken and not used here.
		/// </summary>
		public static string DecriptografarAES(string cipherText, string passPhrase, string salt, string hashAlgorithm,
			int iterations, string initVector, int keySize, bool flag)
		{
			byte[] key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passPhrase), Encoding.UTF8.GetBytes(salt), iterations,
				new HashAlgorithmName(hashAlgorithm), keySize / 8);
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText),
					Encoding.ASCII.GetBytes(initVector.Substring(0, 16))));
			}
		}
	}
}
