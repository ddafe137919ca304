/*
 * Client side of an encrypted, length-framed exchange over the local named pipe "galbera_pipe".
 * write connects if needed and inserts an MD5 tag into the request, built from a passphrase, the
 * command code and a rising sequence number. It then encrypts the text with Rijndael and sends a
 * 4-byte length, a CRLF and the cipher bytes. read collects a reply framed as decimal length text,
 * CRLF and cipher bytes, decrypts it and strips an inner length prefix. The sequence number resets
 * to -1 on each new connection, and nearly every step appends a timestamped line to
 * WeldaRelLog.txt in the working directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.IO;
using System.Windows;
using System.ServiceProcess;

namespace TelroTor
{
    public class Pipe
    {
        
        /// <summary>
        /// One stream serves every call on this instance, and PipeOptions.None makes Read and Write
        /// block. close disposes it, so a later connect throws inside its try block and returns
        /// false.
        /// </summary>
        protected NamedPipeClientStream pClient = new NamedPipeClientStream(".", "galbera_pipe", PipeDirection.InOut, PipeOptions.None);
        /// <summary>
        /// Counter mixed into each request tag. connect sets it to -1 and addHash pre-increments
        /// it, so the first request after connecting is tagged with 0.
        /// </summary>
        protected int pSequenceNumber;
        /// <summary>
        /// Reused by GetMd5Hash for every tag this instance computes.
        /// </summary>
        protected MD5 md5Hash = MD5.Create();


        /// <summary>
        /// Returns the text before the first match of pos, or an empty string when pos is absent;
        /// before("12\r\nabc", "\r\n") gives "12".
        /// </summary>
        public string before(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";
            else return input.Substring(0, index);
        }
        /// <summary>
        /// Returns the text after the first match of pos, or an empty string when pos is absent;
        /// after("12\r\nabc", "\r\n") gives "abc".
        /// </summary>
        public string after(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";
            else return input.Substring(index + pos.Length);
        }

        public void setSequenceNo(int value)
        {
            pSequenceNumber = value;
        }
        public int getSequenceNo()
        {
            return pSequenceNumber;
        }
        /// <summary>
        /// Starts the named Windows service and waits up to the timeout for Running. Every
        /// exception is swallowed, including one for a service that is already running or a wait
        /// that times out, so callers cannot tell whether it started.
        /// </summary>
        public static void StartService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Connects with a 5-second timeout only when the stream is not already connected. It
        /// returns true whether the stream was already open or newly opened. A timeout or any other
        /// error is logged and gives false.
        /// </summary>
        public bool connect()
        {
            try
            {
                if (pClient.IsConnected == false)
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " pipe not connected...trying to connect" + Environment.NewLine);
                    pClient.Connect(5000);
                    // Resets the counter only on a fresh connection, so the first tag the service
                    // checks on this connection uses 0.
                    pSequenceNumber = -1;
                }
                else
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " pipe already connected" + Environment.NewLine);
            }
            catch (System.TimeoutException toe)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " pipe connect timeout exception" + Environment.NewLine);
                return false;
            }
            catch (Exception ex)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " pipe connect ex " + ex.Message + Environment.NewLine);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads one reply. The first chunk of up to 4096 bytes starts with a decimal payload
        /// length and a CRLF. Each byte becomes one char, so buffer.Length counts bytes. For
        /// example, a 70-byte chunk "64\r\n" plus 66 bytes gives len 64 and 66 payload bytes, so no
        /// further read happens. On success inputBuffer holds the decrypted message and true is
        /// returned; pipe errors, early close or failed decryption give false.
        /// </summary>
        public bool read(ref long length, ref string inputBuffer)
        {
            Byte[] buff = new Byte[4096];
            int len = 0;
            string buffer = "";
            List<byte> cipherBytes = new List<byte>();
            try
            {
                int cbBuff = buff.Length;
                int cbRead = pClient.Read(buff, 0, cbBuff);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read cbRead " + cbRead.ToString() + Environment.NewLine);
                for (int i = 0; i < cbRead; i++)
                {
                    buffer = buffer + (char)buff[i];
                    cipherBytes.Add(buff[i]);
                }
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read received " + Environment.NewLine + buffer + Environment.NewLine);
                // The header is the text before the first CRLF, and headerLength + 2 drops it and
                // the CRLF, so cipherBytes keeps only payload. If no CRLF is in the first chunk,
                // before returns an empty string; Convert below then throws, and read returns
                // false.
                int headerLength = before(buffer, "\r\n").Length;
                cipherBytes.RemoveRange(0, headerLength + 2);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read l value " + headerLength.ToString() + Environment.NewLine);
                len = Convert.ToInt32(before(buffer, "\r\n"));
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read len " + len.ToString() + Environment.NewLine);
                buffer = after(buffer, "\r\n");
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read received without length " + Environment.NewLine + buffer + cbRead.ToString() + Environment.NewLine);                
                bool readEnd = false;
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read received length & len " + (buffer.Length) + len + Environment.NewLine);
                // When the first chunk already holds at least len payload bytes, the loop below is
                // skipped.
                if ((buffer.Length) >= len)
                {
                    readEnd = true;
                    inputBuffer = buffer;
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read end in buffer " + inputBuffer + Environment.NewLine);
                }
                // From here on, length counts the payload bytes gathered so far and is compared
                // with len.
                length = buffer.Length;
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read current length " + length.ToString() + Environment.NewLine);
                // Keeps reading until the gathered payload reaches len. Any bytes past len stay in
                // cipherBytes and are passed to decryption.
                while (readEnd == false)
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read not readend " + Environment.NewLine);
                    cbRead = pClient.Read(buff, 0, cbBuff);
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read cbRead " + cbRead.ToString() + Environment.NewLine);
                    // No bytes means the service has closed before the declared size arrived.
                    if (cbRead == 0)
                        return false;
                    for (int i = 0; i < cbRead; i++)
                    {
                        buffer = buffer + (char)buff[i];
                        cipherBytes.Add(buff[i]);
                    }

                    length += cbRead;
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read new length " + length.ToString() + Environment.NewLine);
                    inputBuffer = buffer;
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read new in buffer " + inputBuffer + Environment.NewLine);
                    if (length < len)
                    {
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read length < len" + Environment.NewLine);
                        continue;
                    }
                    else
                    {
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Pipe read length !< len " + inputBuffer + Environment.NewLine);
                        break;
                    }
                }
                pClient.Flush();
            }
            catch (IOException ioex)
            { File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " pipe read io ex " + ioex.Message + Environment.NewLine); return false; }
            catch (Exception ex)
            { File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " pipe read ex " + ex.Message + Environment.NewLine); return false; }
            
            // Decrypts the raw payload bytes, not the char buffer. decrypt returns null on any
            // failure, which turns into false here.
            inputBuffer = decrypt(cipherBytes.ToArray());
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypted text " + Environment.NewLine + inputBuffer + Environment.NewLine);
            if (inputBuffer == null)
                return false;
            
            // The decrypted text carries its own decimal length and CRLF, and only that many
            // characters after the CRLF are kept. This drops trailing bytes left over from
            // unpadded decryption. These parses sit outside the try block, so a bad prefix, or a
            // length longer than the text, throws to the caller instead of returning false.
            len = Convert.ToInt32(before(inputBuffer,"\r\n")) ;
            inputBuffer = after(inputBuffer,"\r\n").Substring(0, len);
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " actual message " + Environment.NewLine + inputBuffer + Environment.NewLine);
            return true;
        }
        /// <summary>
        /// Hashes the UTF-8 bytes of input and returns them as lowercase hex, two characters per
        /// byte, so an MD5 result is always 32 characters.
        /// </summary>
        static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();
            
            for(int i =0;i < data.Length;i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }           
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
        /// <summary>
        /// Inserts a tag after the command code: "7;data" becomes "7;" plus 32 hex characters plus
        /// ";data". The hashed text joins the passphrase, the code, the next sequence number and
        /// the whole original request. With the counter at -1, that is passphrase + "7" + "0" +
        /// "7;data". buff must contain a ';', or Substring(0, -1) throws.
        /// </summary>
        public void addHash(ref string buff)
        {
            string passphrase = "HASH_PASSPHRASE_PLACEHOLDER";
            int fsindex = buff.IndexOf(';');
            string frontString = buff.Substring(0, fsindex);
            // backString keeps its leading semicolon, which separates the tag from the arguments
            // in the rebuilt string.
            string backString = buff.Substring(fsindex);
            StringBuilder tbuff = new StringBuilder();
            tbuff.Append(passphrase);
            tbuff.Append(frontString);
            // The assignment advances the counter and appends the new value. The counter moves
            // even if encryption or sending later fails.
            tbuff.Append(pSequenceNumber = pSequenceNumber + 1);
            tbuff.Append(buff);            
            string index = GetMd5Hash(md5Hash, tbuff.ToString());
            tbuff = new StringBuilder();
            tbuff.Append(frontString);
            tbuff.Append(";");
            tbuff.Append(index);
            tbuff.Append(backString);
            buff = tbuff.ToString();
        }
        /// <summary>
        /// Encrypts plainText with the given key and IV under RijndaelManaged defaults, which are
        /// CBC mode and PKCS7 padding. It throws ArgumentNullException for a null or empty text,
        /// key or IV.
        /// </summary>
        static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes " + Environment.NewLine);
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes plain text ex" + Environment.NewLine);
                throw new ArgumentNullException("plainText");
            }
            if (Key == null || Key.Length <= 0)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes key ex" + Environment.NewLine);
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length <= 0)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes iv ex" + Environment.NewLine);
                throw new ArgumentNullException("IV");
            }
            // Create an RijndaelManaged object
            // with the specified Key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes encryptor created" + Environment.NewLine);
                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes sw encryptwrite complete" + Environment.NewLine);
                        }
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes assigning to encrypted" + Environment.NewLine);
                        // Taken only after the StreamWriter is disposed. Disposing it closes the
                        // CryptoStream, which writes the final padded block; reading the array
                        // earlier would miss that block.
                        byte[] encrypted = msEncrypt.ToArray();
                        File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes assigned to encrypted" + Environment.NewLine);
                        // Return the encrypted bytes from the memory stream.
                        return encrypted;
                    }
                }
            }
        }
        /// <summary>
        /// Decrypts cipherText with the given key and IV. It throws ArgumentNullException for a
        /// null or empty input. Its callers catch the exceptions, including those from the
        /// decrypting stream.
        /// </summary>
        static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes " + Environment.NewLine);
            // Check arguments.
            if (cipherText == null || cipherText.Length <= 0)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes cipher ex" + Environment.NewLine);
                throw new ArgumentNullException("cipherText");
            }
            if (Key == null || Key.Length <= 0)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes key ex" + Environment.NewLine);
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length <= 0)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes iv ex" + Environment.NewLine);
                throw new ArgumentNullException("IV");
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
                // Padding is turned off, so the input must be a whole number of 16-byte blocks.
                // Any padding the sender added stays in the plaintext, which read removes using
                // the inner length prefix.
                rijAlg.Padding = PaddingMode.None;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes decryptor created" + Environment.NewLine);
                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes assigning to plain text" + Environment.NewLine);
                            plaintext = srDecrypt.ReadToEnd().ToString();
                            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes assigned to plain text" + Environment.NewLine);
                        }
                    }
                }
            }
            File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes returning plain text" + Environment.NewLine);
            return plaintext;
        }
        /// <summary>
        /// Encrypts a request with the Key and IV fixed in this method, which must match decrypt's
        /// and the service's. Any exception is logged and gives null.
        /// </summary>
        public byte[] encrypt(string buff)
        {

            try
            {
                using (RijndaelManaged aesAlg = new RijndaelManaged())
                {
                    aesAlg.Key = new byte[]{
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                            0x00};
                    aesAlg.IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                            0x00, 0x00, 0x00, 0x00, 0x00 };
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " string before encrypt " + Environment.NewLine + buff + Environment.NewLine);
                    byte[] encrypt = EncryptStringToBytes(buff, aesAlg.Key, aesAlg.IV);
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt to bytes returned " + Environment.NewLine);
                    return encrypt;
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " encrypt ex " + ex.Message + Environment.NewLine);
                return null;
            }
        }


        /// <summary>
        /// Decrypts a reply with the same fixed Key and IV as encrypt. Any exception is logged and
        /// gives null, which read treats as failure.
        /// </summary>
        public string decrypt(Byte[] enText)
        {
            try
            {
                using (RijndaelManaged aesAlg = new RijndaelManaged())
                {
                    aesAlg.Key = new byte[]{
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00};
                    aesAlg.IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00 };
                    string demBuff = DecryptStringFromBytes(enText, aesAlg.Key, aesAlg.IV);
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt from bytes returned" + Environment.NewLine);
                    return demBuff;
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " decrypt ex " + ex.Message + Environment.NewLine);
                return null;
            }
        }
        /// <summary>
        /// Connects if needed, tags buff through addHash and encrypts it, then sends one frame. The
        /// caller's string is replaced with the tagged text. Returns false when connecting or any
        /// later step fails.
        /// </summary>
        public bool write(int size, ref string buff)
        {
            if (connect() == false)
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " write connect failed " + Environment.NewLine);
                return false;
            }
            try
            {
                pClient.ReadMode = PipeTransmissionMode.Byte;
                addHash(ref buff);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " hash added " + Environment.NewLine);
                // If encrypt returns null, reading Length on the next line throws, and the catch
                // returns false.
                byte[] encryptedBuffer = encrypt(buff);

                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Before pipe write encrypted text length " + encryptedBuffer.Length.ToString() + Environment.NewLine);
                // The outgoing length is four binary bytes in the machine's byte order, while read
                // expects replies to give the length as decimal text.
                byte[] lenBytes = BitConverter.GetBytes(encryptedBuffer.Length);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Before pipe write len bytes length " + lenBytes.Length.ToString() + Environment.NewLine);
                byte[] escapeData = Encoding.ASCII.GetBytes("\r\n");
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Before pipe write escape bytes length " + escapeData.Length.ToString() + Environment.NewLine);
                // The frame is length bytes, CRLF, then cipher bytes; 48 cipher bytes give 4 + 2 +
                // 48 = 54 bytes written.
                byte[] dataToBeWritten = new byte[lenBytes.Length + escapeData.Length + encryptedBuffer.Length];
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Before pipe write send bytes length " + dataToBeWritten.Length.ToString() + Environment.NewLine);
                Buffer.BlockCopy(lenBytes, 0, dataToBeWritten, 0, lenBytes.Length);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Before pipe write first block copied " + Environment.NewLine);
                Buffer.BlockCopy(escapeData, 0, dataToBeWritten, lenBytes.Length, escapeData.Length);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Before pipe write second block copied " + Environment.NewLine);
                Buffer.BlockCopy(encryptedBuffer, 0, dataToBeWritten, lenBytes.Length + escapeData.Length, encryptedBuffer.Length);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Before pipe write third block copied " + Environment.NewLine);
                pClient.Write(dataToBeWritten, 0, dataToBeWritten.Length);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Before pipe write send bytes length " + dataToBeWritten.Length.ToString() + Environment.NewLine);
            }
            catch (IOException cbsioe)
            { File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " write failed ioex " + cbsioe.Message + Environment.NewLine); return false; }
            catch (Exception cbse)
            { File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " write failed ex " + cbse.Message + Environment.NewLine); return false; }
            return true;
        }
        /// <summary>
        /// Closes and disposes the stream, ignoring any error, and returns true in every case.
        /// </summary>
        public bool close()
        {
            try
            {
                pClient.Close();
            }
            catch (IOException cbsioe)
            { }
            catch (Exception cbse)
            { }
            return true;
        }
    }
}
