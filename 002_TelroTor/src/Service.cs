/*
 * Single shared channel between the UI and the background service over a Pipe. SendCommand asks a
 * command for its text and writes it. It then takes the numeric code before the first ';' and
 * hands it to GetResponse. GetResponse reads one reply and turns it into a CommandResponse whose
 * parsing depends on that code. Each reply that is read is read on the same pipe right after its
 * request, and most outcomes and payloads are appended to WeldaRelLog.txt.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace TelroTor
{
    public class Service
    {
        /// <summary>
        /// Created on first access to Instance and kept afterwards, so every command shares one
        /// pipe and its sequence number.
        /// </summary>
        private static Service instance = null;
        
         /// <summary>
         /// Text before the first pos, or empty when pos is missing; before("12;Success", ";")
         /// gives "12".
         /// </summary>
         public string before(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";
            return input.Substring(0, index);
        }

        /// <summary>
        /// Text after the first pos, or empty when pos is missing; unlike the page helper it
        /// accepts a match at position 0, so after(";x", ";") gives "x".
        /// </summary>
        public string after(string input, string pos)
        {
            int index = input.IndexOf(pos);
            if (index == -1) return "";
            return input.Substring(index + pos.Length);
        }

        /// <summary>
        /// Created with the Service and closed by its finalizer; every read and write goes through
        /// it.
        /// </summary>
        protected Pipe mPipe = new Pipe();

        /// <summary>
        /// Private, so Instance is the only way to obtain a Service.
        /// </summary>
        private Service()
        {
        }

        public static Service Instance
        {
            get
            {
                // The first call creates the instance; later calls return the same one.
                if (instance == null)
                {
                    instance = new Service();
                    return instance;
                }

                return instance;
            }
        }

        /// <summary>
        /// Reads the service's reply for the command whose numeric code is cmd and maps it into a
        /// CommandResponse. It returns null when the pipe read fails. It returns a response with
        /// nothing set here when the reply has size 0, or when the code needs no reply or is not
        /// listed.
        /// </summary>
        public CommandResponse GetResponse(string cmd)
        {      
            CommandResponse response = new CommandResponse();                   
 
            long size = 0;            

            // cmd must be a number in text form; anything else makes Convert.ToInt32 throw
            // FormatException.
            int cmdContext = Convert.ToInt32(cmd);            

            string buffer = "";

	    // Only the initialize reply carries a sequence number.
	    int passedseqNo = 0;
	    

            switch (cmdContext)
            {
		            // Payload-only cases like this one store the raw reply under a named argument
		            // and always report success once a non-empty reply is read.
		            case (int)ValtedorReadCommand.UI_READ_GET_CHILD_LIST_CMD:

                // Every replying case repeats this pattern: false from read returns null, size 0
                // breaks out, and anything else goes on to parsing.
                if (mPipe.read(ref size, ref buffer))
                {
                    // A size of 0 leaves the response with no cmd argument and no status set by
                    // this method.
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    // This case logs a failed read before returning null; some cases below return
                    // null without a log entry.
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                // Each parsed response carries its code back as the cmd argument.
                response.setArgument("cmd", cmdContext.ToString());
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response childlist cmd " + cmdContext.ToString() + Environment.NewLine);
                // The child list is stored raw under ChildList and also written to the log in
                // full.
                response.setArgument("ChildList", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " child list " + buffer.ToString() + Environment.NewLine);

                response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        
                break;

            // Users list reply; a failed read here returns null without logging.
            case (int)ValtedorReadCommand.UI_READ_GET_WINDOWS_USERS_CMD:

                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("UsersList", buffer);
                response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        
                break;

            // User map reply, stored raw under UserMap.
            case (int)ValtedorReadCommand.UI_READ_GET_SYS_ELRANEX_USER_MAP_CMD:

                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response usermap pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response usermap cmd " + cmdContext.ToString() + Environment.NewLine);
                response.setArgument("UserMap", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " UserMap " + buffer.ToString() + Environment.NewLine);
                response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        
                break;

            // The initialize reply has the form number;text#rest, so 12;Success#x gives sequence
            // 12 and status Success.
            case (int)ValtedorReadCommand.UI_INITIALIZE_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response initialize pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response initialize cmd " + cmdContext.ToString() + Environment.NewLine);

		// The reply must start with a number and ';'; without ';' before returns empty, and
		// Convert.ToInt32 throws FormatException.
		passedseqNo = Convert.ToInt32(before(buffer, ";"));
		// A sequence number of 0 leaves the pipe's current one unchanged.
		if (passedseqNo != 0)
		{
		     mPipe.setSequenceNo(passedseqNo);
		}
		buffer = after(buffer, ";");
	   
                // Everything from the first '#' onward is dropped before the status is judged.
                if (buffer.Contains("#"))
		    buffer = before(buffer, "#");

  // Hash or decryption failures are replaced by the same connection error text that SendCommand
  // uses; it lacks Success, so the result is COMMAND_FAILED.
  if (buffer.Contains("Hash Verification failed") || buffer.Contains("Decryption failed"))
		    buffer = "Connection Error.! Try Again.!";

                // Status holds the trimmed or replaced text, and the status code below is derived
                // from it.
                response.setArgument("Status", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " message " + buffer.ToString() + Environment.NewLine);

                        // Success is found by substring search, so any status text that contains
                        // Success counts.
                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;
	    // Dashboard URL reply: the text before '#' becomes URL, and Status is set to Success
	    // unconditionally, so a non-empty read always ends as COMMAND_SUCCESS.
	    case (int)ValtedorReadCommand.UI_READ_GET_DASHBOARD_URL_CMD:

                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response dashboard url pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response dashbaord url cmd " + cmdContext.ToString() + Environment.NewLine);
   
		// Example: a reply u#x gives URL u.
		if (buffer.Contains("#"))
		    buffer = before(buffer, "#");
               
                response.setArgument("Status", "Success");
                response.setArgument("URL", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " message " + buffer.ToString() + Environment.NewLine);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;
	

	    // The check-in, check-out, token update, register device and authentication replies below
	    // share one shape: the status is the text before '#', and success means it contains
	    // Success.
	    case (int)ValtedorReadCommand.UI_READ_CHECKIN_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response checkin response pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());

                // Example: Success#abc gives Status Success and COMMAND_SUCCESS, while Error#abc
                // gives COMMAND_FAILED.
                if (buffer.Contains("#"))
		    buffer = before(buffer, "#");
		response.setArgument("Status", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkin response " + buffer.ToString() + Environment.NewLine);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;

            case (int)ValtedorReadCommand.UI_READ_CHECKOUT_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response checkout response pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());

                if (buffer.Contains("#"))
		    buffer = before(buffer, "#");
		response.setArgument("Status", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " checkout response " + buffer.ToString() + Environment.NewLine);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;

            case (int)ValtedorReadCommand.UI_READ_TOKEN_UPDATE_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response token update response pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());

                if (buffer.Contains("#"))
		    buffer = before(buffer, "#");
		response.setArgument("Status", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " token update response " + buffer.ToString() + Environment.NewLine);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;

            case (int)ValtedorReadCommand.UI_READ_REGISTER_DEVICE_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response register device response pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                if (buffer.Contains("#"))
		    buffer = before(buffer, "#");

		response.setArgument("Status", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " register device response " + buffer.ToString() + Environment.NewLine);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;
	   
           // This is the reply read after AuthenticationCommand, whose text starts with this code.
           case (int)ValtedorReadCommand.UI_READ_AUTHENTICATION_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response auth response pipe read failed " + Environment.NewLine);
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());

                if (buffer.Contains("#"))
		    buffer = before(buffer, "#");
		response.setArgument("Status", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " auth response " + buffer.ToString() + Environment.NewLine);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;

            // Set user map reply: the whole reply is the status, with no '#' trimming.
            case (int)ValtedorReadCommand.UI_READ_SET_SYS_ELRANEX_USER_MAP_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("Status", buffer);
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " set sys response " + buffer.ToString() + Environment.NewLine);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;

            // Block and allow replies are judged the same way, without logging.
            case (int)ValtedorReadCommand.UI_BLOCK_EXE_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("Status", buffer);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;
            case (int)ValtedorReadCommand.UI_ALLOW_EXE_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("Status", buffer);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;

            // Blocked list, device list, version and update info replies are stored raw and always
            // reported as success.
            case (int)ValtedorReadCommand.UI_GET_BLOCKED_EXELIST_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("BlockedExeList", buffer);
                response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                
                break;
            // DeviceList holds the raw reply to the device list request.
            case (int)ValtedorReadCommand.UI_GET_DEVICE_LIST_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("DeviceList", buffer);

                response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                break;

            // The uninstall auth status is stored as Status but not judged: the response is
            // COMMAND_SUCCESS whatever the text says.
            case (int)ValtedorReadCommand.UI_GET_UNINSTALL_AUTH_STATUS_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("Status", buffer);

                response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                break;

            case (int)ValtedorReadCommand.UI_GET_VERSION_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("VersionInfo", buffer);

                response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                break;

            case (int)ValtedorReadCommand.UI_GET_UPDATE_INFO_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("UpdateInfo", buffer);

                response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                break;

            // The set version reply is judged on the untrimmed text.
            case (int)ValtedorReadCommand.UI_SET_VERSION_CMD:
                if (mPipe.read(ref size, ref buffer))
                {
                    if (size == 0)
                    {
                        break;
                    }
                }
                else
                {
                    return null; //return NULL if we dont have valid read
                }
                response.setArgument("cmd", cmdContext.ToString());
                response.setArgument("Status", buffer);

                        if (response.getArgumentForIndex("Status").Contains("Success")) //SUCCESS
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_SUCCESS);
                        }
                        else
                        {
                            response.setStatus((int)ResponseStatus.COMMAND_FAILED);
                        }
                        
                break;

            // These codes get no reply, so the pipe is not read and the empty response is
            // returned.
            case (int)ValtedorReadCommand.UI_READ_SET_CHILD_LIST_CMD:
                //No Reply from GUI
                break;
            case (int)ValtedorReadCommand.UI_READ_DEFAULT_CMD:
                //No Reply from GUI
                break;
            case (int)ValtedorReadCommand.UI_ALLOW_INSTALL_CMD:
                //No Reply from GUI
                break;
            case (int)ValtedorReadCommand.UI_BLOCK_INSTALL_CMD:
                //No Reply from GUI
                break;
            }
            // Codes not listed in the switch also arrive here with the empty response.
            return response;
        }


        /// <summary>
        /// Closes the shared pipe when the singleton is finalized.
        /// </summary>
        ~Service()
        {
            mPipe.close();
        }

        /// <summary>
        /// Turns a command into text, writes it and returns the parsed reply. An empty command text
        /// or a failed write gives COMMAND_FAILED with the connection error Status. A null from
        /// GetResponse is passed back unchanged.
        /// </summary>
        public CommandResponse SendCommand(Command cmd)
        {
            StringBuilder buffer = new StringBuilder();
            CommandResponse response = new CommandResponse();
            // The return value is the size passed to the write; the shown commands return 0.
            int size = cmd.getCommandBuffer(ref buffer);
            string message = buffer.ToString();
            // An empty buffer skips the write and takes the failure path.
            if ((buffer.Length != 0) && (mPipe.write(size, ref message)))
            {
                // Every shown command writes its code followed by ';'; text without ';' would make
                // Substring throw ArgumentOutOfRangeException.
                int idx = message.IndexOf(';');
                string cmdContext = message.Substring(0, idx);
                // The command's first field decides which case of GetResponse parses the reply.
                response = GetResponse(cmdContext);

                // Logged after every successful write, including when GetResponse returned null.
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " get response returned " + Environment.NewLine);

            }
            else
            {
                File.AppendAllText("WeldaRelLog.txt", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") +" service pipe write failed"+ Environment.NewLine);
                response.responseStatus = ResponseStatus.COMMAND_FAILED;

                // This is the same text the initialize case uses for hash and decryption failures,
                // so pages can show either the same way.
                response.setArgument("Status", "Connection Error.! Try Again.!");
            }

            return response;
        }
    }
}
