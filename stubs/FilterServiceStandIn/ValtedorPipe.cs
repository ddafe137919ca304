// Stand-in for the filter service (not the real one): `valtedor_pipe`, the pipe of the newer UI.
// One command a connection. Request: 4-byte length, "\r\n", AES ciphertext of
// "<code>;<md5>;<json>", the MD5 taken over the salt, the code and "<code>;<json>". Reply: decimal
// length, "\r\n", ciphertext of "<len>\r\n<json>", the JSON carrying status{code,message} beside
// its data. Key, IV and salt are the client's literals.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace FilterServiceStandIn
{
    public class ValtedorPipe
    {
        const string Salt = "IPC_HASH_SALT_PLACEHOLDER";
        static readonly byte[] Key = Encoding.ASCII.GetBytes("PLACEHOLDER_KEY_32_BYTES_LONG___");
        static readonly byte[] IV = Encoding.ASCII.GetBytes("PLACEHOLDER_IV16");

        readonly ServiceState state;

        public ValtedorPipe(ServiceState state)
        {
            this.state = state;
        }

        public void Serve(Stream pipe)
        {
            byte[] header = PipeServer.ReadExactly(pipe, 6);
            byte[] cipher = header == null ? null : PipeServer.ReadExactly(pipe, BitConverter.ToInt32(header, 0));
            if (cipher == null)
                return;
            string plain;
            using (Aes aes = Aes.Create())
                plain = Encoding.UTF8.GetString(aes.CreateDecryptor(Key, IV).TransformFinalBlock(cipher, 0, cipher.Length));
            string code = plain.Substring(0, plain.IndexOf(';'));
            string rest = plain.Substring(code.Length + 1);
            string hash = rest.Substring(0, rest.IndexOf(';'));
            string json = rest.Substring(hash.Length + 1);
            JsonObject reply;
            if (Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Salt + code + code + ";" + json))).ToLowerInvariant() != hash)
                reply = Status(401, "Hash Verification failed");
            else
                lock (state.Gate)
                    reply = Answer(int.Parse(code), JsonNode.Parse(json).AsObject());
            string text = reply.ToJsonString();
            string inner = text.Length + "\r\n" + text;
            byte[] answer;
            using (Aes aes = Aes.Create())
                answer = aes.CreateEncryptor(Key, IV).TransformFinalBlock(Encoding.UTF8.GetBytes(inner), 0, Encoding.UTF8.GetByteCount(inner));
            byte[] frame = Encoding.ASCII.GetBytes(answer.Length + "\r\n").Concat(answer).ToArray();
            pipe.Write(frame, 0, frame.Length);
            pipe.Flush();
        }

        static JsonObject Status(int code, string message)
        {
            return new JsonObject { ["status"] = new JsonObject { ["code"] = code, ["message"] = message } };
        }

        static JsonObject Ok()
        {
            return Status(0, "Success");
        }

        JsonObject UpdateInfo(long lastChecked)
        {
            return new JsonObject
            {
                ["current_version"] = state.UpdateInfo.CurrentVersion,
                ["latest_version"] = state.UpdateInfo.LatestVersion,
                ["download_url"] = state.UpdateInfo.DownloadUrl,
                ["last_checked"] = lastChecked
            };
        }

        static JsonObject ManagedUser(Child child)
        {
            return new JsonObject { ["uuid"] = child.Uuid, ["name"] = child.Name, ["thumbnail"] = child.Thumbnail };
        }

        JsonObject Answer(int code, JsonObject request)
        {
            Account account = state.LoggedIn;
            switch (code)
            {
                case 256:
                    {
                        Account found = state.Accounts.Find(a => string.Equals(a.Email, (string)request["email"], StringComparison.OrdinalIgnoreCase)
                            && Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(a.Password))).ToLowerInvariant() == (string)request["password"]);
                        if (found == null)
                            return Status(101, "Invalid email or password");
                        if (found.Product == "falcon")
                            return Status(108, "This account belongs to the Falcon app");
                        state.LoggedIn = found;
                        state.DeviceSerial ??= Environment.MachineName;
                        JsonObject reply = Ok();
                        reply["user"] = new JsonObject { ["uuid"] = found.Uuid, ["name"] = found.Name };
                        reply["managed_users"] = new JsonArray(found.Children.Select(c => (JsonNode)ManagedUser(c)).ToArray());
                        reply["device_registered"] = state.Registered == found;
                        reply["user_map"] = JsonSerializer.SerializeToNode(state.UserMap);
                        reply["update_info"] = UpdateInfo(state.UpdateInfo.LastChecked);
                        reply["parent_mode"] = new JsonObject { ["parent_mode_type"] = state.ParentModeType, ["end_time"] = state.ParentModeEndTime };
                        return reply;
                    }
                case 269:
                    if (!state.Accounts.Exists(a => string.Equals(a.Email, (string)request["email"], StringComparison.OrdinalIgnoreCase)))
                        return Status(104, "No account with this email");
                    return Ok();
                case 520:
                    {
                        JsonObject reply = Ok();
                        reply["authentication"] = state.UninstallProtection;
                        return reply;
                    }
                case 270:
                    {
                        state.UpdateInfo.LastChecked = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        JsonObject reply = Ok();
                        reply["update_info"] = UpdateInfo(state.UpdateInfo.LastChecked);
                        return reply;
                    }
            }
            if (account == null)
                return Status(102, "Please login first");
            switch (code)
            {
                case 259:
                    state.UserMap = request.ToDictionary(entry => entry.Key, entry => (string)entry.Value);
                    return Ok();
                case 267:
                    if (!state.Register(account))
                        return Status(613, "Device limit reached for this subscription");
                    return Ok();
                case 272:
                    state.Registered = account;
                    return Ok();
                case 268:
                    {
                        JsonNode added = request["managed_user"];
                        Child child = new Child { Uuid = Guid.NewGuid().ToString(), Name = (string)added["name"], FilterLevel = added["filter_level"].ToString(), Thumbnail = "" };
                        account.Children.Add(child);
                        JsonObject reply = Ok();
                        reply["managed_user"] = ManagedUser(child);
                        return reply;
                    }
                case 273:
                    state.LaunchedUrls.Add((string)request["url"]);
                    return Ok();
                case 1040:
                    state.ParentModeType = (int)request["parent_mode"]["parent_mode_type"];
                    state.ParentModeEndTime = (long)request["parent_mode"]["end_time"];
                    return Ok();
                case 1041:
                    state.ParentModeType = 0;
                    state.ParentModeEndTime = 0;
                    return Ok();
                default:
                    return Status(400, "Unknown command " + code);
            }
        }
    }
}
