using System;
using System.IO.Pipes;    //for working with named pipes
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Principal;
using System.Security;
using System.Security.AccessControl;
using Valtedor.Utils;
using SynoTec;

namespace SynoTec
{
    /// <summary>
    /// Wraps a per-user named pipe server plus static helpers for client streams using a
    /// "&lt;length&gt;\r\n&lt;payload&gt;" framing.
    /// </summary>
    public class Pipe
    {
        protected readonly NamedPipeServerStream pServer;

        /// <summary>
        /// Text after the first match of pos; returns "" when pos is absent, which callers cannot
        /// tell apart from an empty tail.
        /// </summary>
        public static string after(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
            {
                return "";
            }
            return input.Substring(index + pos.Length);
        }

        /// <summary>
        /// Text before the first match of pos, or "" when pos is absent.
        /// </summary>
        public static string before(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1)
            {
                return "";
            }
            return input.Substring(0, index);
        }

        public Pipe()
        {
            try
            {
                string name = WindowsIdentity.GetCurrent().Name;
                if (name.Contains("\\"))
                {
                    // Drops the domain or machine part, so "HOST\\alice" becomes pipe
                    // "alice_pipe".
                    name = after(name, "\\");
                }

                string pipeName = name + "_pipe";

                // Set semantics of the pipe, for example, duplex
                pServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut);
            }
            catch (Exception ex)
            {
                // On failure pServer stays null and every later server call throws or is caught.
                Logger.LogError("Create pipe error", ex);
            }
        }

        /// <summary>
        /// Waits for a client to connect to the opened pipe (server method)
        /// </summary>
        /// <returns>
        /// True if the connection was initialized successfully, False otherwise.
        /// </returns>
        public bool waitForConnection()
        {
            try
            {
                // A server stream must be disconnected before it can accept another client.
                if (pServer.IsConnected)
                {
                    pServer.Disconnect();
                }
                pServer.WaitForConnection();//the server application is going to pause until a client attaches to it
              
            }catch(TimeoutException ex)
            {
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads if there is anything to read from the pipe.!
        /// </summary>
        /// <returns>
        /// True if the read was succesful,i.e if there is something to be read. False otherwise.
        /// </returns>
        public bool readFromServer(ref long length, ref string inputBuffer)
        {
            try
            {
                int nRead = 0;
                byte[] buffer = new byte[1024] ;
                int bufferSize = buffer.Length;
                string strdata = "";

                nRead = pServer.Read(buffer, 0, bufferSize);
                for (int i = 0; i < nRead; ++i)
                {
                    // Each byte becomes one char, so only single-byte (ASCII) payloads decode
                    // correctly.
                    strdata += ((char)buffer[i]).ToString();
                }

                // The decimal length ends at "\r\n"; what follows it in the same read is already
                // part of the JSON.
                var len = Convert.ToInt32(strdata.Contains("\r\n") ? before(strdata, "\r\n") : strdata);
                strdata = after(strdata, "\r\n");
                length += strdata.Length;
                inputBuffer += strdata;
                bool eof = length >= len;
                while (!eof)
                {
                    strdata = "";
                    nRead = pServer.Read(buffer, 0, bufferSize);
                    // No bytes means the other end has closed before the declared size arrived.
                    if (nRead == 0)
                        return false;
                    for (int i = 0; i < nRead; ++i)
                    {
                        strdata += ((char)buffer[i]).ToString();
                    }

                    // length is ref and added to, so callers must pass 0 in; inputBuffer likewise
                    // keeps what it held.
                    length += nRead;
                    inputBuffer += strdata;
                    if (length >= len)
                    {
                        break;
                    }
                }

                pServer.Flush();
            }
            catch (Exception ex)
            {
                Logger.LogError("read from server pipe failed", ex);
                return false;
            }
            return true;
        }

        public static bool ReadFromClient(NamedPipeClientStream pClient, ref long length, ref string inputBuffer)
        {
            byte[] buffer = new byte[1024];
            int len = 0;
            string strdata = "";
            List<byte> lByte = new List<byte>();

            try
            {
                if (!connect(pClient))
                {
                    return false;
                }

                int nRead;
                int bufferSize = buffer.Length;
                nRead = pClient.Read(buffer, 0, bufferSize);
                for (int i = 0; i < nRead; ++i)
                {
                    strdata += ((char)buffer[i]).ToString();

                    lByte.Add(buffer[i]);
                }

                // The header is the text before the first "\r\n"; "27\r\n..." gives index 2, and 4
                // bytes are dropped.
                int index = before(strdata,"\r\n").Length;

                lByte.RemoveRange(0, index + 2);
                len = Convert.ToInt32(before(strdata,"\r\n"));
                strdata = after(strdata,"\r\n");

                bool eof = false;
                // If the first chunk already holds the whole payload, no further read happens.
                if(strdata.Length >= len)
                {
                    eof = true;
                    inputBuffer = strdata;
                }
                // length counts the payload bytes received so far.
                length = strdata.Length;
                while (!eof)
                {
                    nRead = pClient.Read(buffer, 0, bufferSize);
                    // No bytes means the other end has closed before the declared size arrived.
                    if (nRead == 0)
                        return false;
                    for (int i = 0; i < nRead; ++i)
                    {
                        strdata += ((char)buffer[i]).ToString();
                        lByte.Add(buffer[i]);
                    }

                    length += nRead;
                    inputBuffer = strdata;
                    if (length >= len)
                    {
                        break;
                    }
                }

                pClient.Flush();
            }
            catch (Exception ex)
            {
                Logger.LogError("read failed", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Connects the client to the pipe if it is not connected yet.
        /// </summary>
        /// <returns>
        /// True if the connection was successful, False otherwise.
        /// </returns>
        public static bool connect(NamedPipeClientStream pClient)
        {
            try
            {
                if (!pClient.IsConnected)
                {
                    pClient.Connect();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("connect failed", ex);
                return false;
            }
            return true;
        }

        public static bool write(NamedPipeClientStream pClient, ref string buff)
        {
            if(!connect(pClient))
            {
                return false;
            }

            try
            {
                // Byte mode keeps the framing a plain stream rather than separate messages.
                pClient.ReadMode = PipeTransmissionMode.Byte;

                byte[] buffer = Encoding.Unicode.GetBytes(buff);
                int bufferSize = buffer.Length;
                // Keeps the low byte of each UTF-16 unit: "abc" becomes 3 bytes; non-Latin-1
                // characters are lost.
                byte[] payload = new byte[bufferSize / 2];

                int j = 0, i = 0;
                while (j < bufferSize)
                {
                    payload[i] = buffer[j];
                    j = j + 2;
                    i++;
                }

                // The length prefix is 4 raw little-endian bytes here, not decimal text as the
                // read side parses.
                byte[] size = BitConverter.GetBytes(payload.Length);
               
                byte[] delimiter = Encoding.ASCII.GetBytes("\r\n");

                // Frame layout: 4-byte length, "\r\n", then payload, e.g. 3 + 6 = 9 bytes for
                // "abc".
                var frame = new byte[size.Length + delimiter.Length + payload.Length];
                Buffer.BlockCopy(size, 0, frame, 0, size.Length);
                Buffer.BlockCopy(delimiter, 0, frame, size.Length, delimiter.Length);
                Buffer.BlockCopy(payload, 0, frame, size.Length + delimiter.Length, payload.Length);

                pClient.Write(frame, 0, frame.Length);
            }
            catch (Exception ex)
            {
                Logger.LogError("write failed", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes the server to close the named pipe if it's open
        /// </summary>
        /// <returns>
        /// True if the named pipe handle is successfully closed, False otherwise.
        /// </returns>
        public bool close()
        {
            try
            {
                pServer.Close();
            }
            catch (IOException ex) { }
            catch (Exception ex) { }
            // Always reports true; close errors are ignored.
            return true;
        }
    }
}
