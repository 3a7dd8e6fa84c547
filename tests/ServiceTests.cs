using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using mivevio.reader.api;
using mivevio.reader.api.Data;
using mivevio.reader.api.Model;
using Newtonsoft.Json;
using PelnoNex;
using PelnoNex.Service;
using PelnoNex.Service.Config;
using PelnoNex.Service.InterCom;
using Xunit;
using Event = mivevio.reader.api.Model.Event;
using MivevioConfig = PelnoNex.Service.InterCom.InterStructcs.JsonData.MivevioConfig;

namespace Tests
{
    /// <summary>
    /// PelnoNex as a service in a console, as the README starts it, with its data folder.
    /// </summary>
    class ServiceProcess : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "svc-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        public readonly StringBuilder Output = new StringBuilder();
        private Process _process;

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public ServiceProcess()
        {
            Directory.CreateDirectory(DataDir + "config");
            File.WriteAllText(DataDir + "config/tokens.json", "{\"remreadersauth\":\"readertoken\",\"remmanageauth\":\"managekey\"}");
        }

        public void WriteConfig(string name, object value) { File.WriteAllText(DataDir + "config/" + name, JsonConvert.SerializeObject(value)); }

        public void Start(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PelnoNex.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" -runasservice=1 -consolelog=1 -appdatapath=" + DataDir + " " + string.Join(" ", args))
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            _process = Process.Start(info);
            _process.OutputDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public static bool Listens(int port, int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            do
            {
                try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return true; } }
                catch (SocketException) { Thread.Sleep(200); }
            } while (DateTime.Now < end);
            return false;
        }

        public void Dispose()
        {
            if (_process == null) return;
            try
            {
                _process.StandardInput.WriteLine("exit");
                if (!_process.WaitForExit(15000)) _process.Kill();
            }
            catch (InvalidOperationException) { }
        }
    }

    [Collection("ClientState")]
    public class ServiceTests : IDisposable
    {
        readonly ServiceProcess service = new ServiceProcess();
        readonly int remotePort = ServiceProcess.FreePort();
        readonly int readerPort = ServiceProcess.FreePort();

        public ServiceTests()
        {
            service.WriteConfig("general.json", new GeneralConfig { rem_listen_auth = true, set_date = DateTime.Now, readers = new Dictionary<string, ReaderConfig>() });
            service.WriteConfig("profiles.json", new Dictionary<string, InstanzConfig> { { "p1", new InstanzConfig { pid = "p1", name = "Profil 1", Inactive = true } } });
        }

        public void Dispose() { service.Dispose(); }

        [Fact]
        public void RemoteServerLoginNeedsTheAuthKey()
        {
            service.Start("-remoteserverport=" + remotePort, "-disablereaderremoteserver=1");
            Assert.True(ServiceProcess.Listens(remotePort, 30), service.Output.ToString());

            var configs = new Dictionary<string, string>();
            var client = new ClientInterpretor();
            ClientInternal.ClientInterpretor = client;
            client.OnReciveEventDataEvent += (events, connection) =>
            {
                foreach (var e in events.Where(e => e.@event == "ntcconfig")) lock (configs) configs[connection] = e.data;
            };
            client.InitConnection(new RemConInfo { UID = "wrong", Host = "127.0.0.1", Port = remotePort, Auth = "nokey", Active = true });
            client.InitConnection(new RemConInfo { UID = "right", Host = "127.0.0.1", Port = remotePort, Auth = "managekey", Active = true });
            StandIn.Wait(() => { lock (configs) return configs.ContainsKey("right"); }, 20);
            Thread.Sleep(1000);
            lock (configs) Assert.False(configs.ContainsKey("wrong"));
            var received = Internal.CfgMan.InterComDataToConfig(JsonConvert.DeserializeObject<List<MivevioConfig>>(configs["right"]));
            Assert.Equal("Profil 1", received.Instanzes["p1"].name);
            // the tokens go to a local tray program only
            Assert.False(received.LocalData.ContainsKey("remmanageauth"));
        }

        static Event Read(NetworkStream stream, ref Transferdata frame)
        {
            var buffer = new byte[65536];
            while (true)
            {
                if (frame.overhang_data != null && frame.overhang_data.Length > 0) { var rest = frame.overhang_data; frame = new Transferdata(); if (frame.AppendData(rest)) break; }
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n <= 0) return null;
                if (frame.AppendData(buffer.Take(n).ToArray())) break;
            }
            var ev = Encoding.UTF8.GetString(frame.GetRawData()).DeserializeToClass<Event>();
            var next = new Transferdata { overhang_data = frame.overhang_data };
            frame = next;
            return ev;
        }

        static string LoginAs(int port, string token)
        {
            using (var tcp = new TcpClient())
            {
                tcp.Connect(IPAddress.Loopback, port);
                var stream = tcp.GetStream();
                stream.ReadTimeout = 15000;
                var frame = new Transferdata();
                Assert.Equal("request.login", Read(stream, ref frame).@event);
                var login = Transferdata.BuildFrame(Encoding.UTF8.GetBytes(JsonHelper.SerializeObjectAsMinJsonString(new Event { @event = "login", data = JsonHelper.SerializeObjectAsMinJsonString(new Login { index = "r1", type = "pcsc", authtoken = token }) })));
                stream.Write(login, 0, login.Length);
                var response = Read(stream, ref frame);
                Assert.Equal("login.response", response.@event);
                return response.data.DeserializeToClass<LoginResponse>().state;
            }
        }

        [Fact]
        public void ReaderServerLoginNeedsTheReaderToken()
        {
            service.Start("-remotereaderserverport=" + readerPort, "-disableremoteserver=1");
            Assert.True(ServiceProcess.Listens(readerPort, 30), service.Output.ToString());
            Assert.Equal("unauth", LoginAs(readerPort, "wrongtoken"));
            Assert.Equal("ready", LoginAs(readerPort, "readertoken"));
        }

        [Fact]
        public void CommandLineWinsOverTheIniFile()
        {
            int iniReaderPort = ServiceProcess.FreePort();
            var ini = service.DataDir + "service.ini";
            File.WriteAllText(ini, "[SERVICE]\nREMOTESERVERPORT=" + remotePort + "\nREMOTEREADERSERVERPORT=" + iniReaderPort + "\n");
            service.Start("-inifile=" + ini, "-remotereaderserverport=" + readerPort);
            Assert.True(ServiceProcess.Listens(readerPort, 30), service.Output.ToString());
            Assert.True(ServiceProcess.Listens(remotePort, 5), "the ini's remote port applies where the command line leaves it unset");
            Assert.False(ServiceProcess.Listens(iniReaderPort, 1));
        }
    }

    public class ConfigTests
    {
        [Fact]
        public void ProfileSavedThroughInterComItemsIsReloaded()
        {
            Program.DirectorySeparatorChar = Path.DirectorySeparatorChar.ToString();
            Program.APPDATAPATH = Path.Combine(Path.GetTempPath(), "cfg-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            var manager = new ConfigManager();
            manager.InitConfig();
            var result = new ComparisonResult();
            var item = manager.ToInterComDataItem(new InstanzConfig { pid = "p7", name = "Neu", login_usr = "max", login_mno = "1000" });
            Assert.True(manager.WriteInterComDataConfig(item, ref result));
            Assert.Contains(result.Differences, d => d.PropertyName == "name");
            Assert.False(manager.WriteInterComDataConfig(new MivevioConfig { type = "profile", index = "other", sdata = item.sdata }, ref result));

            var reloaded = new ConfigManager();
            reloaded.InitConfig();
            Assert.Equal(manager.ExtReaderAuthToken, reloaded.ExtReaderAuthToken);
            var data = reloaded.InterComDataToConfig(reloaded.ToInterComData(true));
            Assert.Equal("Neu", data.Instanzes["p7"].name);
            Assert.Equal(manager.RemAuthToken, data.LocalData["remmanageauth"]);

            Assert.True(reloaded.WriteInterComDataConfig(new MivevioConfig { type = "removeprofile", index = "p7" }, ref result));
            Assert.Empty(reloaded.Instanzes);
        }
    }
}
