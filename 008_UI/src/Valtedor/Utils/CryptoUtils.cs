using System;
using System.Text;

namespace Valtedor.Utils
{
    public static class CryptoUtils
    {
        /// <summary>Lowercase hex MD5 of the UTF-8 text, as the service's hashes are written.</summary>
        public static string MD5(string text)
        {
            return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
