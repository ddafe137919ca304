/*
 * Lazily created singleton that talks to a local service over named pipes and turns JSON replies
 * into model objects. Outgoing commands go to the "synotec_pipe" pipe, and the code before the
 * first ';' decides in GetResponse whether a reply is read back on the same connection. A separate
 * Pipe, owned by the singleton, waits for the service to connect and push notifications, which
 * GetNotificationCommand deserializes. Every deserialize call shares JsonOptions.
 */
using BelroDor.Json;
using BelroDor.Models;
using Valtedor.Service.Json;
using Valtedor.Utils;

using System;
using System.IO.Pipes;
using System.Security.Principal;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using System.Windows.Forms;
using System.Linq;

namespace SynoTec
{
    public class Service
    {
        #region Members
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first uses of Instance
        /// still get one Service.
        /// </summary>
        private static readonly Lazy<Service> lazyInstance = new Lazy<Service>(() => new Service());
        /// <summary>
        /// Created in the constructor and closed only by the finalizer.
        /// </summary>
        protected readonly Pipe mPipe;

        public static Service Instance => lazyInstance.Value;

        /// <summary>
        /// Snake_case property names plus relaxed escaping; the push-notification converter is
        /// added in the constructor.
        /// </summary>
        public readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            PropertyNamingPolicy = new JsonSnakeCasePropertyNamingPolicy(),
        };
        #endregion

        #region Constructor / Destructor
        private Service()
        {
            this.mPipe = new Pipe();
            Logger.LogInfo("service ctor", MethodBase.GetCurrentMethod().Name);
            // The converter must be added before any serializer call, because options become
            // read-only after first use. The converter is given this same options object.
            this.JsonOptions.Converters.Add(new PushNotificationJsonConverter(JsonOptions));
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the instance; the static Lazy keeps it
        /// alive, so in practice this happens at process exit.
        /// </summary>
        ~Service()
        {
            this.mPipe.close();
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Text before the first pos, or "" when pos is absent.
        /// </summary>
        public string before(string input, string pos)
        {
            int characterPos = input.IndexOf(pos);
            if (characterPos == -1)
            {
                return "";
            }
            return input.Substring(0, characterPos);

        }

        /// <summary>
        /// Text after the first pos, or "" when pos is absent; SendCommand uses it to strip the
        /// length header.
        /// </summary>
        public string after(string input, string pos)
        {
            int characterPos = input.IndexOf(pos);
            if (characterPos == -1)
            {
                return "";
            }
            return input.Substring(characterPos + pos.Length);

        }

        /// <summary>
        /// cmd must be integer text, or Convert.ToInt32 throws. Codes 270, 769, 1024 and the
        /// notifier-enable code read one reply. Any other code returns null without reading. A
        /// failed read and a successful empty reply both return null, so callers cannot tell them
        /// apart.
        /// </summary>
        public static string GetResponse(NamedPipeClientStream pClient, string cmd)
        {
            long size = 0;
            int cmddata = Convert.ToInt32(cmd);
            Logger.LogInfo("Cmd:" + cmddata, MethodBase.GetCurrentMethod().Name);
            string message = "";

            switch (cmddata)
            {
                case 270:
                case (int)ValtedorReadCommand.NOTIFIER_ENABLE_CMD:
                case 769:
                case 1024:
                    if (!Pipe.ReadFromClient(pClient, ref size, ref message))
                    {
                        return null;
                    }
                    else
                    {
                        if (size == 0)
                        { //The response doesn't contain any data but it is still successful.
                            return null;
                        }
                        return message;
                    }
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// The return value of getCommandBuffer is ignored; an empty buffer makes the string
        /// overload return null.
        /// </summary>
        public string SendCommand(Command cmd) //This method doesn't need status variable for now.
        {
            StringBuilder sb = new StringBuilder();
            cmd.getCommandBuffer(ref sb);
            return SendCommand(sb.ToString());
        }

        /// <summary>
        /// A new client connection is opened for each command and disposed once the reply has been
        /// read.
        /// </summary>
        public string SendCommand(string cmd)
        {
            Logger.LogInfo("Sending command:" + cmd, MethodBase.GetCurrentMethod().Name);
            using (var client = new NamedPipeClientStream(".", "synotec_pipe"))
            {
                                
                if(cmd.Length == 0 || !Pipe.write(client, ref cmd))
                { 
                    
                    return null;
                }
                else
                {
                    // "21\r\n1;a;b;" becomes "1;a;b;", while "270;{}" has no header and stays as
                    // it is. Text with no ';' makes Substring throw, and nothing here catches it.
                    if (cmd.Contains("\r\n"))
                    {
                        cmd = after(cmd, "\r\n");
                    }
                    int i = cmd.IndexOf(';');
                    String cmdType = cmd.Substring(0, i);
                    return GetResponse(client, cmdType);
                }
                  
            }
        }

        public Notification SendInitCommand()
        {
            
            string user = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            // The reply pipe name is the account name without its domain followed by "_pipe",
            // the name Pipe listens on.
            string pipeName = (user.Contains("\\") ? after(user, "\\") : user) + "_pipe";
            
            var idata = new StringBuilder();
            idata.Append((int)ValtedorReadCommand.NOTIFIER_ENABLE_CMD);
            idata.Append(";");
            idata.Append(user);
            idata.Append(";");
            idata.Append(pipeName);
            idata.Append(";");
            // Adds the user's SID as a fourth field, one more than EnableNotifierCommand sends.
            idata.Append(System.Security.Principal.WindowsIdentity.GetCurrent().User.ToString());
            idata.Append(";");

            var sb = new StringBuilder();
            // Same framing as EnableNotifierCommand: the character count of idata, a CRLF, then
            // the fields.
            sb.Append(idata.Length.ToString());
            sb.Append("\r\n");
            
            sb.Append(idata);

            Logger.LogInfo("Sending Init Command", MethodBase.GetCurrentMethod().Name);
            string responseData = this.SendCommand(sb.ToString());
            Logger.LogInfo("InitResponse:" + responseData, MethodBase.GetCurrentMethod().Name);
            if (string.IsNullOrEmpty(responseData))
            {
                
                return null;
            }
            // Malformed JSON throws from Deserialize here, unlike in GetNotificationCommand, which
            // catches it.
            return JsonSerializer.Deserialize<Notification>(responseData, this.JsonOptions);
        }

        public CheckForUpdatesResponse CheckForUpdates()
        {
            // Sent without a length header; code 270 makes GetResponse read the reply.
            string responseData = SendCommand("270;{}");
            Logger.LogInfo("CheckForUpdatesResponse:" + responseData, MethodBase.GetCurrentMethod().Name);
            if (string.IsNullOrEmpty(responseData))
            {
                return null;
            }
            return JsonSerializer.Deserialize<CheckForUpdatesResponse>(responseData, this.JsonOptions);
        }

        

        /// <summary>
        /// Blocks until the service connects to mPipe, then reads one message; a failed connection
        /// or read returns null.
        /// </summary>
        public Notification GetNotificationCommand()
        {
            if (!this.mPipe.waitForConnection())
            {
                return null;
            }

            long size = 0;
            string message = "";
            if (this.mPipe.readFromServer(ref size, ref message))
            {
                // A whitespace-only message counts as no notification.
                if (string.IsNullOrWhiteSpace(message))
                {
                    return null;
                }
                Logger.LogInfo("Pipe read data:" + message, MethodBase.GetCurrentMethod().Name);
                // Any deserialization error becomes null, so a bad push message never throws to
                // the caller.
                try
                {
                    return JsonSerializer.Deserialize<Notification>(message, this.JsonOptions);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }
        #endregion
    }
}
