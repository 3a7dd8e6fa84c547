// Stand-in for the remote backend server the PelnoNex client logs in to (a server this project
// cannot have). It speaks the client's protocol over websockets:
//   /mivevio/        a profile's connection: Basic credentials of the upgrade checked against the
//                    users file, the binary LoginAck frame, JSON events both ways; uploads stored
//                    under the storage folder and acknowledged with a CommandState.
//   /mivevio.check/  the credential test: LoginAck and close with reason "authok", or close with
//                    the reason why not.
// Typed lines send a connected client what the backend sends (see Help).
// Usage: TachoServer.exe PORT USERSFILE STORAGEFOLDER
// The users file is a JSON array of {"user": "name@mandant", "password", "n1", "n2", "email", "mn"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace TachoServer
{
    public class User
    {
        public string user { get; set; }
        public string password { get; set; }
        public string n1 { get; set; }
        public string n2 { get; set; }
        public string email { get; set; }
        public string mn { get; set; }
    }

    public static class Backend
    {
        public static List<User> Users = new List<User>();
        public static string Storage = ".";
        public static bool Acknowledge = true;
        public static readonly List<ClientSession> Sessions = new List<ClientSession>();
        private static readonly object _out = new object();

        public static void Print(string line)
        {
            lock (_out) Console.WriteLine(line);
        }

        /// <summary>
        /// The user of the handshake's Basic credentials, or null.
        /// </summary>
        public static User Authenticate(string authorization)
        {
            if (string.IsNullOrWhiteSpace(authorization) || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())); }
            catch (FormatException) { return null; }
            int colon = pair.IndexOf(':');
            if (colon < 0) return null;
            string name = pair.Substring(0, colon), password = pair.Substring(colon + 1);
            return Users.FirstOrDefault(u => string.Equals(u.user, name, StringComparison.OrdinalIgnoreCase) && u.password == password);
        }

        public static byte[] LoginAckFrame(User user)
        {
            var ack = new LoginAck(new byte[0], ref _noPointer) { Mid = 1, Uid = 1, MN = user.mn ?? "", N1 = user.n1 ?? "", N2 = user.n2 ?? "", Email = user.email ?? "", RefNo = "" };
            return new FenveNor.Tacho.Container.TransferConainter(CommandCode.LoginAck, ack.GetSendData()).GetBytes();
        }
        private static int _noPointer;

        public static string Json(object value) { return JsonConvert.SerializeObject(value, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }); }
    }

    public class ClientSession : WebSocketBehavior
    {
        internal User User;

        protected override void OnOpen()
        {
            User = Backend.Authenticate(Context.Headers["Authorization"]);
            if (User == null)
            {
                Backend.Print("[refused] " + Context.UserEndPoint);
                Sessions.CloseSession(ID, CloseStatusCode.PolicyViolation, "unauthorized");
                return;
            }
            lock (Backend.Sessions) Backend.Sessions.Add(this);
            Backend.Print("[login] " + User.user + " " + Context.UserEndPoint);
            Send(Backend.LoginAckFrame(User));
        }

        protected override void OnClose(CloseEventArgs e)
        {
            lock (Backend.Sessions) Backend.Sessions.Remove(this);
            if (User != null) Backend.Print("[closed] " + User.user + " " + e.Code + " " + e.Reason);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.IsBinary)
            {
                Backend.Print("[binary] " + User.user + " " + (e.RawData.Length > 0 ? ((CommandCode)e.RawData[0]).ToString() : "") + " " + e.RawData.Length + " bytes");
                return;
            }
            if (!e.IsText) return;
            List<Event> events;
            try
            {
                events = e.Data.TrimStart().StartsWith("[") ? JsonConvert.DeserializeObject<List<Event>>(e.Data) : new List<Event> { JsonConvert.DeserializeObject<Event>(e.Data) };
            }
            catch (JsonException ex)
            {
                Backend.Print("[bad json] " + ex.Message);
                return;
            }
            foreach (var ev in events.Where(x => x != null)) Handle(ev);
        }

        private void Handle(Event ev)
        {
            if (ev.@event != "UploadDataEvent")
            {
                Backend.Print("[" + ev.@event + "] " + User.user + " " + ev.data);
                return;
            }
            var upload = JsonConvert.DeserializeObject<FenveNor.Tacho.NCommands.UploadDataEvent>(ev.data ?? "{}");
            var name = upload.datainfo != null && !string.IsNullOrWhiteSpace(upload.datainfo.filename) ? upload.datainfo.filename : upload.reference;
            var folder = Path.Combine(Backend.Storage, User.user);
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, Path.GetFileName(name ?? "upload.bin"));
            File.WriteAllBytes(file, ev.base64data ?? upload.filedata ?? new byte[0]);
            Backend.Print("[UploadDataEvent] " + User.user + " " + upload.reference + " " + upload.uploadtype + " -> " + file + " (" + new FileInfo(file).Length + " bytes)");
            if (!Backend.Acknowledge) return;
            var state = new FenveNor.Tacho.NCommands.CommandState { command = "UploadDataEvent", reference = upload.reference, state = "finish", commandtype = upload.uploadtype == "consumer_import" ? "consumer_import" : null };
            Send(Backend.Json(new Event { @event = "CommandState", time = DateTime.UtcNow, data = Backend.Json(state) }));
        }

        internal void SendEvent(Event ev) { Send(Backend.Json(ev)); }
    }

    public class CheckSession : WebSocketBehavior
    {
        protected override void OnOpen()
        {
            var user = Backend.Authenticate(Context.Headers["Authorization"]);
            if (user == null)
            {
                Backend.Print("[check refused] " + Context.UserEndPoint);
                Sessions.CloseSession(ID, CloseStatusCode.Normal, "wrong user name or password");
                return;
            }
            Backend.Print("[check ok] " + user.user);
            Send(Backend.LoginAckFrame(user));
            Sessions.CloseSession(ID, CloseStatusCode.Normal, "authok");
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: TachoServer.exe PORT USERSFILE STORAGEFOLDER");
                return 2;
            }
            Backend.Users = JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(args[1]));
            Backend.Storage = args[2];
            Directory.CreateDirectory(Backend.Storage);
            var server = new WebSocketServer(System.Net.IPAddress.Loopback, int.Parse(args[0]), false);
            server.AddWebSocketService<ClientSession>("/mivevio");
            server.AddWebSocketService<CheckSession>("/mivevio.check");
            server.Start();
            Backend.Print("listening on 127.0.0.1:" + args[0]);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "exit")
            {
                try { Command(line.Trim()); }
                catch (Exception ex) { Backend.Print("[error] " + ex.Message); }
            }
            server.Stop();
            return 0;
        }

        private static void Help()
        {
            Backend.Print("vehicles FILE | assistants FILE   send the JSON array in FILE as VehicleList / AssistantList");
            Backend.Print("card getatr | card apdu HEX [VEHICLEID] | card authok | card autherror   company-card session");
            Backend.Print("ack on | ack off   acknowledge uploads or not; exit");
        }

        private static void Command(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            Event ev = null;
            switch (words[0])
            {
                case "vehicles":
                case "assistants":
                    ev = new Event { @event = words[0] == "vehicles" ? "VehicleList" : "AssistantList", time = DateTime.UtcNow, data = File.ReadAllText(words[1]) };
                    break;
                case "card":
                    var command = new FenveNor.Tacho.NCommands.SmartCardCommand { reader = "CompanyCardReader" };
                    switch (words[1])
                    {
                        case "getatr": command.type = "GetATR"; break;
                        case "apdu":
                            command.type = "APDU";
                            command.request = FenveNor.DataConverter.StringToByteArrayFastest(words[2].ToUpperInvariant());
                            if (words.Length > 3) command.vehicleid = uint.Parse(words[3]);
                            break;
                        default: command.type = words[1]; break;
                    }
                    ev = new Event { @event = "SmartCardCommand", time = DateTime.UtcNow, data = Backend.Json(command) };
                    break;
                case "ack":
                    Backend.Acknowledge = words.Length > 1 && words[1] == "on";
                    Backend.Print("acknowledge uploads: " + Backend.Acknowledge);
                    return;
                default:
                    Help();
                    return;
            }
            List<ClientSession> sessions;
            lock (Backend.Sessions) sessions = Backend.Sessions.ToList();
            foreach (var s in sessions) s.SendEvent(ev);
            Backend.Print("[sent] " + ev.@event + " to " + sessions.Count + " client(s)");
        }
    }
}
