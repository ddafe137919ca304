/*
 * Encrypts and decrypts strings with AES-128 in CBC mode and PKCS7 padding, using a key fixed in
 * the code. Encrypt returns Base64 of the 16-byte IV followed by the ciphertext. Decrypt splits
 * that same layout, so it can read only text produced this way with the same key.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TelroTor;

namespace TelroTor
{
	public static class AESCrypto
	{		
	    /// <summary>
	    /// Each text gets a random IV, sent before the ciphertext, so equal texts encrypt
	    /// differently.
	    /// </summary>
	    public static string Encrypt(string text) {
            var data = Encoding.UTF8.GetBytes(text);
            var aes = getAes();
            var tr = aes.CreateEncryptor();
            var encrypted = tr.TransformFinalBlock(data, 0, data.Length);            
            return Convert.ToBase64String(aes.IV.Concat(encrypted).ToArray());
        }

        public static string Decrypt(string encrypted) {
            var encData = Convert.FromBase64String(encrypted);
            var aes = getAes();
            // Bytes 0 to 15 are the IV written by Encrypt, and the ciphertext starts at offset 16;
            // input shorter than 16 bytes gives a negative count and the transform throws.
            aes.IV = encData.Take(16).ToArray();
            var tr = aes.CreateDecryptor();
            var data = tr.TransformFinalBlock(encData, 16, encData.Length - 16);
            return Encoding.UTF8.GetString(data);
        }

        static Aes getAes() {
            // key/iv
            var key = new byte[16];
            var bytes = Encoding.UTF8.GetBytes("12345678901234567890123456789012");
            // The key is the first 16 UTF-8 bytes of the fixed string, and the remaining bytes are
            // dropped.
            Array.Copy(bytes, key, Math.Min(key.Length, bytes.Length));

            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = 128;

            aes.Key = key;            
            aes.GenerateIV();
            return aes;
        }
	}	
}
