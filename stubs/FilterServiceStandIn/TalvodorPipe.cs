// Stand-in for the filter service (not the real one): `talvodor_pipe`, the pipe of the 005
// notifier, and the pushes to its own `<user>_galbera_pipe`. Request: 4-byte length, "\r\n",
// "768;<user>;<reply pipe>;". Reply: decimal length, "\r\n", the filter state: "FilterDisabled"
// before the device is set up, the name of the child the user's account is mapped to, or
// "ChildProfileNotExist". Pushes: decimal length, "\r\n", "<code>;Name,value;...".
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace FilterServiceStandIn
{
    public class TalvodorPipe
    {
        readonly ServiceState state;

        public TalvodorPipe(ServiceState state)
        {
            this.state = state;
        }

        public void Serve(Stream pipe)
        {
            byte[] header;
            while ((header = PipeServer.ReadExactly(pipe, 6)) != null)
            {
                byte[] data = PipeServer.ReadExactly(pipe, BitConverter.ToInt32(header, 0));
                if (data == null)
                    return;
                string[] fields = Encoding.Latin1.GetString(data).Split(';');
                string reply;
                lock (state.Gate)
                    reply = fields[0] == "768" ? Enable(fields[1], fields[2]) : "Unknown command";
                Write(pipe, reply);
            }
        }

        static void Write(Stream pipe, string text)
        {
            byte[] frame = Encoding.Latin1.GetBytes(text.Length + "\r\n" + text);
            pipe.Write(frame, 0, frame.Length);
            pipe.Flush();
        }

        string Enable(string user, string pipeName)
        {
            state.NotifierPipes[user] = pipeName;
            if (state.Registered == null)
                return "FilterDisabled";
            // The account is the Windows user of that name; its SID names the mapped child.
            string name = user.Contains('\\') ? user.Substring(user.IndexOf('\\') + 1) : user;
            WindowsUser account = state.WindowsUsers.Find(u => u.Name == name);
            Child child = null;
            if (account != null && state.UserMap.TryGetValue(account.Sid, out string uuid))
                child = state.Registered.Children.Find(c => c.Uuid == uuid);
            return child?.Name ?? "ChildProfileNotExist";
        }

        /// <summary>Pushes a command, "&lt;code&gt;;Name,value;...", to the notifier of that user.</summary>
        public void Push(string user, string command)
        {
            string pipeName;
            lock (state.Gate)
                pipeName = state.NotifierPipes.TryGetValue(user, out string name) ? name : user + "_galbera_pipe";
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                client.Connect(5000);
                Write(client, command);
            }
        }
    }
}
