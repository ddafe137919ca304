/*
 * Sends commands to a local named-pipe server and returns its replies, one blocking round trip per
 * call through a single shared instance. ExecuteCommandAsync turns a numeric code and a dictionary
 * into "code;json" text and runs ExecuteCommand on a worker thread. It then throws ApiException on
 * an empty reply or a nonzero status, and otherwise deserializes the reply into the caller's type.
 * ExecuteCommand opens a new connection and sends through SendData, which inserts an MD5 hash
 * after the code, encrypts with Rijndael and prefixes a binary length plus CRLF. ReadData reads
 * the reply, which carries a decimal length and CRLF before its ciphertext; after decryption
 * without padding removal, a second decimal length prefix cuts the payload out.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using Valtedor.Utils;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Valtedor.Service.JsonModels;
using System.Runtime.CompilerServices;
using Valtedor.Service.Json;
using System.Text.Encodings.Web;
using System.Security.Cryptography;
using System.IO;

namespace Valtedor.Service
{
    class IPCService
    {
        /// <summary>
        /// Lazy creates the one instance on first access to Instance, so every caller shares it and
        /// shares the lock taken by the synchronized ExecuteCommand.
        /// </summary>
        private static readonly Lazy<IPCService> lazy = new Lazy<IPCService>(() => new IPCService());

        /// <summary>
        /// instance of IPCService to be used by other classes
        /// </summary>
        public static IPCService Instance { get => lazy.Value; }

        /// <summary>
        /// Sends a command over the named pipe and returns the response
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string ExecuteCommand(string command)
        {
            // The Synchronized attribute locks on this instance, and there is only one instance,
            // so only one command is in flight across all threads at a time.
            Logger.LogInfo("Command:" + command, nameof(ExecuteCommand));
            // "." names the local machine. A fresh stream is never connected yet, so the Connect
            // branch below always runs.
            NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", "valtedor_pipe");
            if (!pipeClient.IsConnected)
            {
                // Connect throws TimeoutException if no server accepts within 10000 ms.
                pipeClient.Connect(10000);
                pipeClient.ReadMode = PipeTransmissionMode.Byte;
            }
            // The request is written in full before the reply is read; the server is expected to
            // answer on the same connection.
            SendData(pipeClient, command);
            pipeClient.Flush();
            var responseData = ReadData(pipeClient);
            // Each command gets its own connection, which is closed here after the single reply.
            pipeClient.Close();
            pipeClient.Dispose();
            return responseData;
        }

        /// <summary>
        /// The blocking pipe work runs on a thread-pool thread so the awaiting caller is not
        /// blocked. Status checking and deserialization happen after the await, back on the
        /// caller's context.
        /// </summary>
        public async Task<T> ExecuteCommandAsync<T>(int commandCode, Dictionary<string, object> data)
        {
            var response = await Task.Run(() =>
            {
                // Command text is the decimal code, a semicolon, then the JSON body, e.g.
                // 11;{"id":"179"}. PropertyNamingPolicy does not rename dictionary keys, so the
                // keys go out exactly as given.
                var commandData = Convert.ToString(commandCode) + ";" + JsonSerializer.Serialize(data, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, PropertyNamingPolicy = new JsonSnakeCasePropertyNamingPolicy() });
                var responseText = ExecuteCommand(commandData);
                return responseText;
            });
            Logger.LogInfo("response:" + response, nameof(ExecuteCommandAsync));
            // An empty string comes from ReadData when the first read returns 0 bytes.
            if (response.Length == 0)
            {
                throw new ApiException(-1, "Something went wrong. Try Again.", response);
            }
            // Every reply is first read as BaseResponse to check its status. The same text is then
            // deserialized a second time into T.
            var baseResponse = JsonSerializer.Deserialize<BaseResponse>(response, JsonOptions);
            if (baseResponse.Status.Code != 0)
            {
                throw new ApiException(baseResponse.Status.Code, baseResponse.Status.Message, response);
            }
            return JsonSerializer.Deserialize<T>(response, JsonOptions);
        }

        public readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, PropertyNamingPolicy = new JsonSnakeCasePropertyNamingPolicy() };

        private void SendData(NamedPipeClientStream pipeClient, string commandData)
        {
            // AddHash must run before encryption because the hash is part of the encrypted
            // plaintext.
            AddHash(ref commandData);
            var encryptedText = encrypt(commandData);
            Logger.LogInfo("encryptedText:" + Convert.ToString(encryptedText.Length), nameof(SendData));
            // BitConverter yields 4 bytes in the machine's byte order, so the request header is
            // binary. The reply header parsed in ReadData is decimal text instead.
            var lengthInBytes = BitConverter.GetBytes(encryptedText.Length);
            byte[] newLine = Encoding.ASCII.GetBytes("\r\n");
            // Frame layout is length, CRLF, ciphertext; e.g. 48 bytes of ciphertext give 4 + 2 +
            // 48 = 54 bytes.
            var sendBytes = new byte[lengthInBytes.Length + newLine.Length + encryptedText.Length];
            Buffer.BlockCopy(lengthInBytes, 0, sendBytes, 0, lengthInBytes.Length);
            Buffer.BlockCopy(newLine, 0, sendBytes, lengthInBytes.Length, newLine.Length);
            Buffer.BlockCopy(encryptedText, 0, sendBytes, lengthInBytes.Length + newLine.Length, encryptedText.Length);
            Logger.LogInfo("sendBytes:" + Convert.ToString(sendBytes.Length), nameof(SendData));
            pipeClient.Write(sendBytes, 0, sendBytes.Length);
        }

        private string ReadData(NamedPipeClientStream pipeClient)
        {
            byte[] messageBytes = new byte[4096];
            List<byte> buffer = new List<byte>();

            int readBytes = 0;
            int receivedCount = 0;
            // The first chunk must contain the whole decimal length header and its CRLF. If CRLF
            // is missing, IndexOf returns -1 and Substring throws.
            readBytes = pipeClient.Read(messageBytes, 0, messageBytes.Length);
            if (readBytes == 0)
            {
                Logger.LogError("Read exited with 0 bytes", nameof(ReadData));
                return string.Empty;
            }
            var filteredText = Encoding.UTF8.GetString(messageBytes, 0, readBytes);
            filteredText = filteredText.Substring(0, filteredText.IndexOf("\r\n", StringComparison.Ordinal));
            int dataLength = Convert.ToInt32(filteredText);
            // The subtraction treats the header's character count as its byte count, which holds
            // for ASCII digits. With 4096 bytes read and header "8000", 4096 - 4 - 2 = 4090
            // ciphertext bytes are already in hand.
            receivedCount = (readBytes - filteredText.Length - 2);
            Logger.LogInfo("datalength:" + Convert.ToString(dataLength), nameof(ReadData));

            // The ciphertext starts right after the header and its two CRLF bytes.
            for (int i = filteredText.Length + 2; i < readBytes; i++)
            {
                buffer.Add(messageBytes[i]);
            }
            // Keeps reading until the declared ciphertext length arrives or the server closes the
            // pipe. With 4090 of 8000 bytes in hand, one more full read brings the count to 8186
            // and ends the loop.
            while (receivedCount < dataLength)
            {
                Console.WriteLine("Data not fully received");
                readBytes = pipeClient.Read(messageBytes, 0, messageBytes.Length);
                if (readBytes == 0)
                {
                    break;
                }
                for (int i = 0; i < readBytes; i++)
                {
                    buffer.Add(messageBytes[i]);
                }

                receivedCount += readBytes;
            }
            var originalValue = decrypt(buffer.ToArray());
            Logger.LogInfo("Received:" + originalValue, nameof(ReadData));

            // The decrypted text carries its own decimal length and CRLF. Because decryption keeps
            // trailing block bytes, only that many characters are returned; e.g. "5\r\nhello" plus
            // filler gives count 1 and Substring(3, 5) = "hello".
            var count = originalValue.IndexOf("\r\n");
            return originalValue.Substring(count + 2, Convert.ToInt32(originalValue.Substring(0, count)));
        }

        private void AddHash(ref string buff)
        {
            //e.g. 11;{"id":"179","type":"study_only","time":2,"time_fixed":true,"block_mode":true}
            string salt = "IPC_HASH_SALT_PLACEHOLDER";
            string trans = buff;
            // The text before the first semicolon is the command code. actualString keeps the
            // semicolon, e.g. ";{...}".
            var semiColIndex = trans.IndexOf(';');
            var transCodeString = trans.Substring(0, semiColIndex);
            var actualString = trans.Substring(semiColIndex);
            StringBuilder toBeHashed = new StringBuilder();
            toBeHashed.Append(salt);
            toBeHashed.Append(transCodeString);
            // The hash input is salt + code + the whole original text. That is why the code
            // appears twice, e.g. salt + "11" + "11;{...}".
            toBeHashed.Append(trans);
            string hash = CryptoUtils.MD5(toBeHashed.ToString());
            toBeHashed = new StringBuilder();
            toBeHashed.Append(transCodeString);
            toBeHashed.Append(";");
            toBeHashed.Append(hash);
            // The result is code;hash;json. A command without a semicolon makes IndexOf return -1,
            // and the first Substring throws.
            toBeHashed.Append(actualString);
            buff = toBeHashed.ToString();
            //e.g. 11;123213123;{"id":"179","type":"study_only","time":2,"time_fixed":true,"block_mode":true}
        }

        private static byte[] encrypt(string buff)
        {
            try
            {
                using (RijndaelManaged myRijndael = new RijndaelManaged())
                {

                    myRijndael.Key = Encoding.ASCII.GetBytes("PLACEHOLDER_KEY_32_BYTES_LONG___");
                    myRijndael.IV = Encoding.ASCII.GetBytes("PLACEHOLDER_IV16");
                    // Rijndael defaults apply here: 128-bit blocks, CBC mode and PKCS7 padding.
                    // The same fixed key and IV are used on every call, and decrypt uses them too.
                    var encrypted = EncryptStringToBytes(buff, myRijndael.Key, myRijndael.IV);
                    return encrypted;
                }
            }
            catch (Exception)
            {
            }

            // Any exception during encryption is swallowed and the method yields null instead.
            return null;
        }

        #region Encryption
        static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            // An empty command is rejected, so the ciphertext always has at least one padded
            // block.
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException(nameof(plainText));
            }
            if (Key == null || Key.Length == 0)
            {
                throw new ArgumentNullException(nameof(Key));

            }
            if (IV == null || IV.Length == 0)
            {
                throw new ArgumentNullException(nameof(IV));
            }
            // Create an Rijndael object
            // with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // StreamWriter writes UTF-8 without a byte-order mark by default.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }

                        // ToArray runs after the writer is disposed. Disposing it flushes the
                        // CryptoStream's final padded block; e.g. 20 plaintext bytes become 32
                        // ciphertext bytes.
                        return msEncrypt.ToArray();
                    }
                }
            }
        }
        #endregion

        #region Decryption
        private static string decrypt(byte[] enText)
        {
            try
            {
                using (RijndaelManaged myRijndael = new RijndaelManaged())
                {
                    myRijndael.Key = Encoding.ASCII.GetBytes("PLACEHOLDER_KEY_32_BYTES_LONG___");
                    myRijndael.IV = Encoding.ASCII.GetBytes("PLACEHOLDER_IV16");
                    // Any exception, such as a ciphertext length that is not a multiple of 16
                    // bytes, is swallowed and yields null.
                    string decrypted = DecryptStringFromBytes(enText, myRijndael.Key, myRijndael.IV);
                    return decrypted;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Decrypt the given string.  Assumes the string was encrypted using 
        /// EncryptStringToBytes(), using an identical key and IV.
        /// </summary>
        /// <param name="cipherText">The text to be decrypted.</param>
        static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {

            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new ArgumentNullException(nameof(cipherText));
            }
            if (Key == null || Key.Length == 0)
            {
                throw new ArgumentNullException(nameof(Key));

            }
            if (IV == null || IV.Length == 0)
            {
                throw new ArgumentNullException(nameof(IV));
            }

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an RijndaelManaged object
            // with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;
                // With no padding removal, the plaintext keeps every byte of the last block.
                // ReadData relies on the inner length prefix to drop the extra bytes.
                rijAlg.Padding = PaddingMode.None;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // StreamReader decodes as UTF-8 unless it detects a byte-order mark.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd().ToString();
                        }
                    }
                }
            }

            return plaintext;
        }

        #endregion

    }
}
