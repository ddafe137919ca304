/*
 * Sends and receives length-framed messages over local named pipes, one byte per character. The
 * constructor opens both streams at once and swallows any failure, leaving a field null. After
 * that, each method that touches the null stream turns the exception into a false return, and
 * close still returns true. readFromServer needs waitForConnection to have succeeded first.
 * readFromClient and readFromClientNew need a connected client stream, which connect or write
 * provides. The readers parse a decimal length and loop in 1024-byte reads until that many payload
 * bytes have arrived, while write sends a four-byte binary length.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.AccessControl;

namespace SynoTec
{
    /// <summary>
    /// Wraps two pipes: a per-user server stream this process listens on, and a client stream to
    /// "talvodor_pipe".
    /// </summary>
    public class Pipe
    {
        /// <summary>
        /// Returns the text after the first occurrence of pos, e.g. after("12\r\nab", "\r\n") gives
        /// "ab"; when pos is absent it returns "", the same as when nothing follows pos.
        /// </summary>
        public string after(string input,string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";
            else return input.Substring(index + pos.Length); 
        }
        /// <summary>
        /// Returns the text before the first occurrence of pos, or "" when pos is absent, so a
        /// missing separator and an empty prefix look alike to callers.
        /// </summary>
        public string before(string input,string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";
            else return input.Substring(0,index);
        }
        protected NamedPipeServerStream pServer = null;
        protected NamedPipeClientStream pClient = null;
        public Pipe()
        {
            try
            {
                string myUsername = WindowsIdentity.GetCurrent().Name;
                string pipeName = myUsername + "_galbera_pipe";
                pServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut);

                // The client stream is only configured here; it connects later, in connect.
                pClient = new NamedPipeClientStream(".", "talvodor_pipe", PipeDirection.InOut, PipeOptions.None);
            }
            catch (Exception)
            {
            }
        }

        public bool waitForConnection()
        {
            try
            {
                // A server stream cannot wait for a new client while one is still attached, so any
                // previous client is dropped first; WaitForConnection then blocks with no timeout.
                if (pServer.IsConnected)
                    pServer.Disconnect();
                pServer.WaitForConnection();
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds to the caller's length and inputBuffer rather than replacing them, so pass 0 and ""
        /// for a fresh message. Example: a first read of "5\r\nhel" gives a declared size of 5 and
        /// a length of 3, and a further read of "lo" brings length to 5 and ends the loop.
        /// </summary>
        public bool readFromServer(ref long length, ref string inputBuffer)
        {
            try
            {
                int bytes;
                byte[] rbuff = new byte[1024];
                int rsize = rbuff.Length;

                string szlen = "";
                bytes = pServer.Read(rbuff, 0, rsize);
                // Each byte becomes the char with the same code, so only single-byte text comes
                // through unchanged; the other readers convert the same way.
                for (int a = 0; a < bytes; a++)
                    szlen += ((char)rbuff[a]).ToString();
                // The decimal length ends at "\r\n"; what follows it in the same read is already
                // part of the message. Non-numeric text throws, and the method returns false.
                long tmplength = (long)Convert.ToDouble(szlen.Contains("\r\n") ? before(szlen, "\r\n") : szlen);
                // This is empty when the first read has no "\r\n"; then the whole read is the size
                // text, and all payload comes from later reads.
                string tmp_inputbuff = after(szlen, "\r\n");
                length += tmp_inputbuff.Length;
                inputBuffer += tmp_inputbuff;
                // A message whose payload fits in the first read skips the loop entirely.
                bool stopRead = length >= tmplength;
                while (!stopRead)
                {
                    tmp_inputbuff = "";
                    bytes = pServer.Read(rbuff, 0, rsize);
                    // No bytes means the other end has closed before the declared size arrived.
                    if (bytes == 0)
                        return false;
                    for (int a = 0; a < bytes; a++)
                        tmp_inputbuff += ((char)rbuff[a]).ToString();
                    length += bytes;
                    inputBuffer += tmp_inputbuff;

                    // Bytes past the declared size in the last read are kept in inputBuffer as
                    // well.
                    if (length >= tmplength)
                    {
                        break;
                    }
                }
                pServer.Flush();
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike readFromServer, inputBuffer is replaced with all payload seen so far rather than
        /// appended to. Example: a first read of "12\r\nabc" sets rsize to 12 and length to 3, so
        /// reading continues until 9 more bytes arrive.
        /// </summary>
        public bool readFromClientNew(ref long length, ref string inputBuffer)
        {
            int rsize = 0;
            List<byte> buff_read = new List<byte>();

            try
            {
                int bytes;
                byte[] rbuff = new byte[1024];
                int rbuffSize = rbuff.Length;

                string tmp_rec = "";
                bytes = pClient.Read(rbuff, 0, rbuffSize);
                for (int a = 0; a < bytes; a++)
                {
                    tmp_rec += ((char)rbuff[a]).ToString();
                    buff_read.Add(rbuff[a]);
                }
                // Removing headerLength + 2 bytes strips the digits and the "\r\n" from the raw
                // byte copy. Without a separator, either this removal or the size parse below
                // throws, and the method returns false.
                int headerLength = before(tmp_rec, "\r\n").Length;
                buff_read.RemoveRange(0, headerLength + 2);
                // Convert.ToInt32 accepts only an integer that fits in int; anything else throws,
                // giving false.
                rsize = Convert.ToInt32(before(tmp_rec, "\r\n"));
                tmp_rec = after(tmp_rec, "\r\n");

                bool stopRead = false;
                if (tmp_rec.Length >= rsize)
                {
                    stopRead = true;
                    inputBuffer = tmp_rec;
                }
                // length counts the payload bytes received so far, discarding the caller's value.
                length = tmp_rec.Length;

                while (!stopRead)
                {
                    bytes = pClient.Read(rbuff, 0, rbuffSize);
                    // No bytes means the other end has closed before the declared size arrived.
                    if (bytes == 0)
                        return false;
                    for (int a = 0; a < bytes; a++)
                    {
                        tmp_rec += ((char)rbuff[a]).ToString();
                        buff_read.Add(rbuff[a]);
                    }
                    length += bytes;
                    inputBuffer = tmp_rec;

                    if (length >= rsize)
                    {
                        break;
                    }
                }
                pClient.Flush();
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Treats the whole first read as the decimal size and takes payload only from later reads,
        /// so the size must arrive in a read of its own. As in readFromServer, length and
        /// inputBuffer are added to.
        /// </summary>
        public bool readFromClient(ref long length, ref string inputBuffer)
        {
            try
            {
                int bytes;
                byte[] rbuff = new byte[1024];
                int rsize = rbuff.Length;

                string szlen = "";
                bytes = pClient.Read(rbuff, 0, rsize);
                for (int a = 0; a < bytes; a++)
                    szlen += ((char)rbuff[a]).ToString();
                long tmplength = (long)Convert.ToDouble(szlen);
                bool stopRead = false;
                string tmp_inputbuff = "";
                while (!stopRead)
                {
                    tmp_inputbuff = "";
                    bytes = pClient.Read(rbuff, 0, rsize);
                    // No bytes means the other end has closed before the declared size arrived.
                    if (bytes == 0)
                        return false;
                    for (int a = 0; a < bytes; a++)
                        tmp_inputbuff += ((char)rbuff[a]).ToString();
                    length += bytes;
                    inputBuffer += tmp_inputbuff;

                    if (length >= tmplength)
                    {
                        break;
                    }
                }
                pClient.Flush();
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool connect()
        {
            try
            {
                // An already connected stream is left as it is, so repeated writes reuse one
                // connection; a new connection waits at most 5000 ms.
                if (!pClient.IsConnected)
                    pClient.Connect(5000);
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool write(int size, ref string buff)
        {
            if (!connect())
            {
                return false;
            }
            
            try
            {
                pClient.ReadMode = PipeTransmissionMode.Byte;
                // Taking every even byte of the little-endian UTF-16 encoding keeps the low byte
                // of each char; for example "hi" becomes the bytes 68 69 hex.
                byte[] buffer = Encoding.Unicode.GetBytes(buff);

                int len = buffer.Length;
                byte[] payload = new byte[len / 2];

                for (int i = 0, j = 0; i < len; i+=2, j++)
                {
                    payload[j] = buffer[i];
                }


                // The prefix is the int's four raw bytes in machine byte order, e.g. 02 00 00 00
                // on little-endian hardware for a two-byte payload, not decimal text.
                byte[] lengthPrefix = BitConverter.GetBytes(payload.Length);

                byte[] newLine = Encoding.ASCII.GetBytes("\r\n");
                // The frame is the four-byte length, then "\r\n", then the payload, sent in a
                // single Write.
                byte[] frame = new byte[lengthPrefix.Length + newLine.Length + payload.Length];
                Buffer.BlockCopy(lengthPrefix, 0, frame, 0, lengthPrefix.Length);
                Buffer.BlockCopy(newLine, 0, frame, lengthPrefix.Length, newLine.Length);
                Buffer.BlockCopy(payload, 0, frame, lengthPrefix.Length + newLine.Length, payload.Length);

                pClient.Write(frame, 0, frame.Length);
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes only the server stream and leaves the client stream open; errors are ignored, so
        /// the result is always true.
        /// </summary>
        public bool close()
        {
            try
            {
                pServer.Close();
            }
            catch (IOException)
            {
            }
            catch (Exception)
            {
            }
            return true;
        }
    }
}
