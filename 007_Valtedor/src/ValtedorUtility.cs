/*
 * Holds the process-wide client id, key, version, server URL and session token in a single
 * instance, and derives the checksums and MD5 hashes that the request wrappers send.
 */
using System;
using System.Text;

namespace Valtedor
{
    public sealed class ValtedorUtility
    {
        private string clientID, clientKey, clientVersion;
        /// <summary>
        /// Static and shared by all callers; the private constructor sets it to "NOTOKEN" until
        /// setToken replaces it.
        /// </summary>
        private static string token;
        private string serverUrl;
        private static readonly ValtedorUtility instance = new ValtedorUtility();

        private ValtedorUtility()
        {
            token = "NOTOKEN";
        }

        public void setClientKey(string key)
        {
            clientKey = key;
        }

        public void setClientID(string id)
        {
            clientID = id;
        }

        public void setClientVersion(string version)
        {
            clientVersion = version;
        }

        public void setUrl(string url)
        {
            this.serverUrl = url;
        }

        public void setToken(string sToken)
        {
            token = sToken;
        }

        /// <summary>
        /// True once id, key and version are non-null; empty strings pass, and the server URL is
        /// not checked.
        /// </summary>
        public bool allSet()
        {
            if (clientID == null || clientKey == null || clientVersion == null)
            {
                return false;
            }
            return true;
        }

        public string getToken()
        {
            return token;
        }
        public string getUrl()
        {
            return serverUrl;
        }

        public static ValtedorUtility getInstance
        {
            get
            {
                return instance;
            }
        }

        public string getClientID()
        {
            return clientID;
        }

        public string getClientVersion()
        {
            return clientVersion;
        }

        /// <summary>
        /// Data equal to a single space adds nothing: for token "abc" and key "k" the input is
        /// "abck", while data "x" gives "abckx".
        /// </summary>
        public string createCheckSum(string token, string data)
        {
            string checkSumInput;
            if (data.Equals(" "))
                checkSumInput = token + clientKey;
            else
                checkSumInput = token + clientKey + data;
            return doMd5Hash(checkSumInput);
        }

        public string doMd5Hash(string str)
        {
            var message = new UTF8Encoding().GetBytes(str);

            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var hashValue = md5.ComputeHash(message);
            // BitConverter gives uppercase pairs joined by dashes, such as "0A-1B"; removing the
            // dashes and lowercasing yields 32 lowercase hex characters.
            return BitConverter.ToString(hashValue).Replace("-", string.Empty).ToLower();
        }
    }
}
