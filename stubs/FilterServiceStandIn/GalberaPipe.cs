// Stand-in for the filter service (not the real one): `galbera_pipe`, the pipe of the 002 and 008
// TelroTor clients. Request: 4-byte length, "\r\n", AES ciphertext of "<code>;<md5>;<args>", the MD5
// taken over the hash passphrase, the code, the connection's sequence number and "<code>;<args>".
// Reply: decimal length, "\r\n", ciphertext of "<len>\r\n<message>". Key, IV and passphrase are the
// clients' literals.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FilterServiceStandIn
{
    public class GalberaPipe
    {
        const string Passphrase = "HASH_PASSPHRASE_PLACEHOLDER";
        static readonly byte[] Key = new byte[32];
        static readonly byte[] IV = new byte[16];

        readonly FilterService service;
        readonly ServiceState state;
        readonly Random random = new Random();

        public GalberaPipe(FilterService service)
        {
            this.service = service;
            state = service.State;
        }

        public void Serve(Stream pipe)
        {
            int sequence = 0;
            byte[] header;
            while ((header = PipeServer.ReadExactly(pipe, 6)) != null)
            {
                byte[] cipher = PipeServer.ReadExactly(pipe, BitConverter.ToInt32(header, 0));
                if (cipher == null)
                    return;
                string plain = Decrypt(cipher);
                string code = plain.Substring(0, plain.IndexOf(';'));
                string rest = plain.Substring(code.Length + 1);
                string hash = rest.Substring(0, rest.IndexOf(';'));
                string args = rest.Substring(hash.Length + 1);
                string reply;
                if (Md5(Passphrase + code + sequence + code + ";" + args) != hash)
                    reply = "Hash Verification failed#";
                else
                {
                    sequence++;
                    lock (state.Gate)
                        reply = Answer(int.Parse(code), args, ref sequence);
                }
                if (reply == null)
                    continue;
                byte[] answer = Encrypt(reply.Length + "\r\n" + reply);
                byte[] frame = Encoding.ASCII.GetBytes(answer.Length + "\r\n").Concat(answer).ToArray();
                pipe.Write(frame, 0, frame.Length);
                pipe.Flush();
            }
        }

        static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        static byte[] Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
                return aes.CreateEncryptor(Key, IV).TransformFinalBlock(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text));
        }

        static string Decrypt(byte[] cipher)
        {
            using (Aes aes = Aes.Create())
                return Encoding.UTF8.GetString(aes.CreateDecryptor(Key, IV).TransformFinalBlock(cipher, 0, cipher.Length));
        }

        /// <summary>"Name,value;" pairs of a request.</summary>
        static Dictionary<string, string> Named(string args)
        {
            return args.Split(';', StringSplitOptions.RemoveEmptyEntries).Where(a => a.Contains(','))
                .ToDictionary(a => a.Substring(0, a.IndexOf(',')), a => a.Substring(a.IndexOf(',') + 1));
        }

        Account Owner => state.LoggedIn ?? state.Registered;

        /// <summary>The reply to one command, or null for the codes the clients read no reply for.</summary>
        string Answer(int code, string args, ref int sequence)
        {
            string[] fields = args.Split(';');
            switch (code)
            {
                case 261:
                    // A fresh sequence number: the client hashes its next request with the one after it.
                    int fresh = random.Next(1, 100000);
                    sequence = fresh + 1;
                    return fresh + ";Success#";
                case 256:
                    {
                        Dictionary<string, string> login = Named(args);
                        Account account = state.FindAccount(login["UserName"], login["Password"]);
                        if (account == null)
                            return "Invalid username or password#";
                        state.LoggedIn = account;
                        state.DeviceSerial = login["S2"];
                        if (login["Uninstall"] == "1")
                            state.UninstallAuthorised = true;
                        return "Success#";
                    }
                case 520:
                    return !state.UninstallProtection || state.UninstallAuthorised ? "PASSED" : "FAILED";
                case 264:
                    if (state.LoggedIn == null)
                        return "Please login first#";
                    state.CheckedIn = true;
                    return "Success#";
                case 265:
                    state.LoggedIn = null;
                    state.CheckedIn = state.TokenUpdated = false;
                    return "Success#";
                case 266:
                    if (!state.CheckedIn)
                        return "Device is not checked in#";
                    state.TokenUpdated = true;
                    return "Success#";
                case 267:
                    if (!state.TokenUpdated)
                        return "Device token is not updated#";
                    if (!state.Register(state.LoggedIn))
                        return "Device limit reached. Upgrade your plan to add this device#";
                    return "Success#";
                case 268:
                    return Owner == null ? "#" : state.DashboardUrl + Owner.Uuid + "#";
                case 257:
                    if (Owner == null || Owner.Children.Count == 0)
                        return "EMPTY";
                    return string.Concat(Owner.Children.Select(c => string.Join(service.ChildSeparator, c.Uuid, c.Name, c.Age, c.FilterLevel, c.Thumbnail) + ";"));
                case 258:
                    return string.Concat(state.UserMap.Select(m => m.Key + "," + m.Value + ";"));
                case 259:
                    foreach (string entry in fields.Where(f => f.Contains(',')))
                        state.UserMap[entry.Substring(0, entry.IndexOf(','))] = entry.Substring(entry.IndexOf(',') + 1);
                    return "Success";
                case 260:
                    return string.Concat(state.WindowsUsers.Select(u => u.Name + "," + u.Sid + ";"));
                case 514:
                    if (fields[2] == "Clear")
                        state.BlockedApps.Remove(fields[0]);
                    return "Success";
                case 515:
                    state.BlockedApps[fields[0]] = fields[2];
                    return "Success";
                case 518:
                    return state.BlockedApps.TryGetValue(fields[0], out string blocked) ? blocked : "NIL";
                case 519:
                    return Owner == null ? "" : string.Concat(Owner.Devices.Select(d => d.Uuid + "," + d.Name + "," + d.Type + ";"));
                case 521:
                    return state.Version;
                case 522:
                    return "Success";
                case 523:
                    return state.UpdateInfo.CurrentVersion + "::" + state.UpdateInfo.LatestVersion + "::" + state.UpdateInfo.DownloadUrl + "::";
                case 512:
                case 513:
                    state.AppBlockerEnabled = code == 512;
                    return null;
                default:
                    // 262, 263, 516 and 517 get no reply.
                    return null;
            }
        }
    }
}
