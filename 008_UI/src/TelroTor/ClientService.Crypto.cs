using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using TelroTor;

namespace TelroTor
{
	public static class AESCrypto
	{		
	    public static string Encrypt(string text) {
            var data = Encoding.UTF8.GetBytes(text);
            var tr = getAes().CreateEncryptor();
            var encrypted = tr.TransformFinalBlock(data, 0, data.Length);            
            return Convert.ToBase64String(encrypted);
        }

        public static string Decrypt(string encrypted) {
            var encData = Convert.FromBase64String(encrypted);
            var tr = getAes().CreateDecryptor();
            var data = tr.TransformFinalBlock(encData, 0, encData.Length);
            return Encoding.UTF8.GetString(data);
        }

        static Aes getAes() {
            // key/iv
            var key = new byte[16];
            var bytes = Encoding.UTF8.GetBytes("12345678901234567890123456789012");
            Array.Copy(bytes, key, Math.Min(key.Length, bytes.Length));

            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = 128;

            aes.Key = key;            
            aes.IV = key;
            return aes;
        }
	}	
}
