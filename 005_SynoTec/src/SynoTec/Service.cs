using System;
using System.Text;

namespace SynoTec
{
    /// <summary>
    /// The notifier's single link to the service: requests go out on the client pipe, and the
    /// service's pushes arrive on this user's server pipe.
    /// </summary>
    public class Service
    {
        private static Service instance = null;

        protected Pipe mPipe = new Pipe();

        private Service()
        {
        }

        public static Service Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Service();
                }
                return instance;
            }
        }

        /// <summary>
        /// Sends the command and returns the service's reply, or null when the pipe fails.
        /// </summary>
        public string SendCommand(Command cmd)
        {
            StringBuilder buffer = new StringBuilder();
            int size = cmd.getCommandBuffer(ref buffer);
            string message = buffer.ToString();
            long length = 0;
            string reply = "";
            if (message.Length == 0 || !mPipe.write(size, ref message) || !mPipe.readFromClientNew(ref length, ref reply))
            {
                return null;
            }
            return reply;
        }

        /// <summary>
        /// Waits for the service to push a command, "&lt;code&gt;;Name,value;Name,value;", and
        /// returns it with its arguments; null when nothing is read or the code names no command.
        /// </summary>
        public Command GetNotificationCommand()
        {
            long length = 0;
            string message = "";
            if (!mPipe.waitForConnection() || !mPipe.readFromServer(ref length, ref message) || !message.Contains(";"))
            {
                return null;
            }

            Command command;
            switch (Convert.ToInt32(mPipe.before(message, ";")))
            {
                case (int)ValtedorReadCommand.NOTIFIER_SHOW_NOTIFICATION_CMD:
                    command = new ShowNotificationCommand();
                    break;
                case (int)ValtedorReadCommand.NOTIFIER_ENABLE_CMD:
                    command = new EnableNotifierCommand();
                    break;
                default:
                    return null;
            }

            foreach (string argument in mPipe.after(message, ";").Split(';'))
            {
                if (argument.Contains(","))
                {
                    command.setArgument(mPipe.before(argument, ","), mPipe.after(argument, ","));
                }
            }
            return command;
        }
    }
}
