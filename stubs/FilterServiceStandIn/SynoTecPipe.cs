// Stand-in for the filter service (not the real one): `synotec_pipe`, the pipe of the 010 notifier,
// and the pushes to the notifier's own `<user>_pipe`. Request: 4-byte length, "\r\n", the command
// text (which may carry its own "<length>\r\n" in front): 768 init "768;<user>;<reply pipe>;<sid>;",
// 270 update check, 1024 grace request "1024;grace_time,<seconds>;notes,<text>;". Replies and
// pushes: decimal length, "\r\n", snake_case JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace FilterServiceStandIn
{
    public class SynoTecPipe
    {
        readonly ServiceState state;

        public SynoTecPipe(ServiceState state)
        {
            this.state = state;
        }

        public void Serve(Stream pipe)
        {
            byte[] header = PipeServer.ReadExactly(pipe, 6);
            byte[] data = header == null ? null : PipeServer.ReadExactly(pipe, BitConverter.ToInt32(header, 0));
            if (data == null)
                return;
            string command = Encoding.Latin1.GetString(data);
            if (command.Contains("\r\n"))
                command = command.Substring(command.IndexOf("\r\n") + 2);
            string[] fields = command.Split(';');
            string reply;
            lock (state.Gate)
                reply = Answer(int.Parse(fields[0]), fields);
            Write(pipe, reply);
        }

        static void Write(Stream pipe, string text)
        {
            byte[] frame = Encoding.Latin1.GetBytes(text.Length + "\r\n" + text);
            pipe.Write(frame, 0, frame.Length);
            pipe.Flush();
        }

        string Answer(int code, string[] fields)
        {
            switch (code)
            {
                case 768:
                    state.NotifierPipes[UserName(fields[1])] = fields[2];
                    state.NotifierSids[UserName(fields[1])] = fields[3];
                    return new JsonObject { ["settings_notification"] = Settings(fields[3]) }.ToJsonString();
                case 270:
                    return new JsonObject
                    {
                        ["update_info"] = new JsonObject
                        {
                            ["current_version"] = state.UpdateInfo.CurrentVersion,
                            ["latest_version"] = state.UpdateInfo.LatestVersion,
                            ["download_url"] = state.UpdateInfo.DownloadUrl,
                            ["last_checked"] = state.UpdateInfo.LastChecked
                        }
                    }.ToJsonString();
                case 1024:
                    Dictionary<string, string> request = fields.Skip(1).Where(f => f.Contains(','))
                        .ToDictionary(f => f.Substring(0, f.IndexOf(',')), f => f.Substring(f.IndexOf(',') + 1));
                    state.GraceRequests.Add(int.Parse(request["grace_time"]));
                    return "{}";
                default:
                    return "{}";
            }
        }

        static string UserName(string user)
        {
            return user.Contains('\\') ? user.Substring(user.IndexOf('\\') + 1) : user;
        }

        /// <summary>The notifier's settings for a Windows account: the device set up, parent mode, and the child mapped to the account.</summary>
        JsonObject Settings(string sid)
        {
            Child child = null;
            if (sid != null && state.Registered != null && state.UserMap.TryGetValue(sid, out string uuid))
                child = state.Registered.Children.Find(c => c.Uuid == uuid);
            return new JsonObject
            {
                ["authenticated"] = state.Registered != null,
                ["parent_mode_enabled"] = state.ParentModeType != 0,
                ["child_uuid"] = child?.Uuid,
                ["child_name"] = child?.Name
            };
        }

        /// <summary>
        /// Pushes one notification to a user's notifier: "settings", "app_update",
        /// "free_time_limit" (for childUuid) or "clear_free_time_toasts"; any other kind is sent
        /// under its own name.
        /// </summary>
        public void Push(string user, string kind, string childUuid = null)
        {
            JsonObject message;
            lock (state.Gate)
            {
                if (kind == "settings")
                {
                    state.NotifierSids.TryGetValue(user, out string sid);
                    message = new JsonObject { ["settings_notification"] = Settings(sid) };
                }
                else
                {
                    JsonObject body = kind == "free_time_limit" ? new JsonObject { ["child_uuid"] = childUuid } : new JsonObject();
                    message = new JsonObject { ["push_notification"] = new JsonObject { [kind + "_push_notification"] = body } };
                }
            }
            string pipeName = state.NotifierPipes.TryGetValue(user, out string name) ? name : user + "_pipe";
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                client.Connect(5000);
                Write(client, message.ToJsonString());
            }
        }
    }
}
