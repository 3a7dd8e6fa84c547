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
using mivevio.reader.api.App;
using mivevio.reader.api.Data;
using mivevio.reader.api.Model;
using mivevio.reader.pcsc;
using nav.namedpipes.wrapper;
using syrotor.smartcard.api.Smartcard;
using syrotor.smartcard.api.Smartcard.Monitoring;
using Xunit;
using Event = mivevio.reader.api.Model.Event;

namespace Tests
{
    /// <summary>
    /// Reader folders for the PC/SC stand-in, and a small card image: EF_ICC and EF_IC, then under
    /// DF TACHO EF_Application_Identification with its signature and a 600-byte EF.
    /// </summary>
    static class StandIn
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "pcsc-standin-" + Process.GetCurrentProcess().Id);
        public static readonly byte[] Signature = Enumerable.Repeat((byte)0xAB, 128).ToArray();
        public static readonly byte[] LongFile = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();

        static StandIn()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("PCSC_STANDIN_DIR", Folder);
        }

        static byte[] Block(int fid, byte type, byte[] data)
        {
            return new byte[] { (byte)(fid >> 8), (byte)fid, type, (byte)(data.Length >> 8), (byte)data.Length }.Concat(data).ToArray();
        }

        public static byte[] CardImage()
        {
            return Block(0x0002, 0, new byte[25]).Concat(Block(0x0005, 0, new byte[8]))
                .Concat(Block(0x0501, 0, new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 })).Concat(Block(0x0501, 1, Signature))
                .Concat(Block(0x0520, 0, LongFile)).ToArray();
        }

        public static string Reader(string name, bool withCard)
        {
            var dir = Path.Combine(Folder, name);
            Directory.CreateDirectory(dir);
            if (withCard) File.WriteAllBytes(Path.Combine(dir, "card.ddd"), CardImage());
            return dir;
        }

        public static void Wait(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end) Thread.Sleep(100);
            Assert.True(condition());
        }

        public static void UseConfiguration(int port)
        {
            DataManager.Configuration = new Configuration { active = true, fortype = "pcsc", id = "t", maxthreads = 3, connections = new ConnectionConfiguration { tcpsocket = new ConnectionDetailsConfiguration { active = true, iporhostname = "127.0.0.1", port = (uint)port, auth_token = "tok" } } };
            DataManager.ConfigurationBy = "user";
        }
    }

    class Recorder : IHandler
    {
        public readonly List<string> States = new List<string>();
        public void UpdateReaderState(ReaderState readerState) { lock (States) States.Add(readerState.cardstate); }
    }

    public class ReaderServiceTests
    {
        static Process StartReaderService(string dataDir, params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mivevio.reader.pcsc.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args) + " -appdatapath=" + dataDir + Path.DirectorySeparatorChar)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            info.EnvironmentVariables["PCSC_STANDIN_DIR"] = StandIn.Folder;
            return Process.Start(info);
        }

        static string DataDir(string json)
        {
            var dir = Path.Combine(Path.GetTempPath(), "r5-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "config.json"), json);
            return dir;
        }

        [Fact]
        public void CheckConfigPrintsTheWarnings()
        {
            var good = StartReaderService(DataDir("{\"active\":true,\"fortype\":\"pcsc\",\"id\":\"a\",\"connections\":{\"tcpsocket\":{\"active\":true,\"iporhostname\":\"127.0.0.1\",\"port\":15001,\"auth_token\":\"t\"}}}"), "-checkconfig");
            var goodOut = good.StandardOutput.ReadToEnd();
            good.WaitForExit();
            Assert.Equal(0, good.ExitCode);
            Assert.Contains("no configuration errors found.", goodOut);

            // a TCP entry without its port is no connection
            var none = StartReaderService(DataDir("{\"active\":true,\"fortype\":\"pcsc\",\"id\":\"a\",\"connections\":{\"tcpsocket\":{\"active\":true,\"iporhostname\":\"127.0.0.1\",\"auth_token\":\"t\"}}}"), "-checkconfig");
            var noneOut = none.StandardOutput.ReadToEnd();
            none.WaitForExit();
            Assert.Equal(1, none.ExitCode);
            Assert.Contains("[FATAL] no connection option configured!", noneOut);

            var wrong = StartReaderService(DataDir("{\"active\":true,\"fortype\":\"other\",\"id\":\"a\"}"), "-checkconfig");
            Assert.Contains("(wrong type)", wrong.StandardOutput.ReadToEnd());
        }

        class Peer
        {
            readonly NetworkStream _stream;
            Transferdata _frame = new Transferdata();
            readonly Queue<Event> _events = new Queue<Event>();
            public Peer(TcpClient client) { _stream = client.GetStream(); _stream.ReadTimeout = 20000; }

            public void Send(string name, object data)
            {
                var frame = Transferdata.BuildFrame(Encoding.UTF8.GetBytes(JsonHelper.SerializeObjectAsMinJsonString(new Event { @event = name, data = JsonHelper.SerializeObjectAsMinJsonString(data) })));
                _stream.Write(frame, 0, frame.Length);
            }

            public Event Next(string name)
            {
                while (true)
                {
                    while (_events.Count > 0)
                    {
                        var e = _events.Dequeue();
                        if (e.@event == name) return e;
                    }
                    var buffer = new byte[65536];
                    int n = _stream.Read(buffer, 0, buffer.Length);
                    Assert.True(n > 0, "reader service closed the connection");
                    var data = buffer.Take(n).ToArray();
                    while (data.Length > 0 && _frame.AppendData(data))
                    {
                        _events.Enqueue(Encoding.UTF8.GetString(_frame.GetRawData()).DeserializeToClass<Event>());
                        data = _frame.overhang_data;
                        _frame = new Transferdata();
                    }
                }
            }
        }

        [Fact]
        public void LogsInOverTcpAndServesTheCard()
        {
            StandIn.Reader("TcpReader", true);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var service = StartReaderService(DataDir("{\"active\":true,\"fortype\":\"pcsc\",\"id\":\"r1\",\"connections\":{\"tcpsocket\":{\"active\":true,\"iporhostname\":\"127.0.0.1\",\"port\":" + port + ",\"auth_token\":\"secret\"}}}"), "-runasservice", "1");
            try
            {
                var accept = listener.AcceptTcpClientAsync();
                Assert.True(accept.Wait(30000), "no connection from the reader service");
                var peer = new Peer(accept.Result);
                peer.Send("request.login", new LoginRequest());
                var login = peer.Next("login").data.DeserializeToClass<Login>();
                Assert.Equal("r1", login.index);
                Assert.Equal("secret", login.authtoken);

                peer.Send("login.response", new LoginResponse { state = "ready" });
                var state = peer.Next("instance.state").data.DeserializeToClass<InstanceState>();
                Assert.Equal("unknow_state_OnLinePCSCIdle", state.state);
                var reader = state.readers.Values.Single(r => r.name == "TcpReader");
                Assert.Equal("cardidle", reader.cardstate);

                peer.Send("ping.reader", null);
                peer.Next("pong.reader");

                peer.Send("smartcardcommand", new SmartCardCommand { usereader = reader.index, type = "GetATR", reference = "atr" });
                Assert.Equal(reader.atr, peer.Next("smartcardcommand").data.DeserializeToClass<SmartCardCommand>().response);
            }
            finally
            {
                service.StandardInput.WriteLine("exit");
                if (!service.WaitForExit(10000)) service.Kill();
                listener.Stop();
            }
        }

        [Fact]
        public void GetFileAndGetSignedFileReadTheCard()
        {
            StandIn.Reader("FileReader", true);
            var recorder = new Recorder();
            var info = new ScReaderInfo("i-FileReader", "i", new PelnoNex.Service.InterCom.ExtReaderList { name = "FileReader" }, recorder);
            info.UpdateState(new StatusChangeEventArgs("FileReader", SCRState.Unknown, SCRState.Present, new byte[] { 0x3B }));
            Assert.Equal("cardidle", info.readerState.cardstate);

            var select = info.PerformCardCommand(new SmartCardCommand { type = "APDU", request = new byte[] { 0x00, 0xA4, 0x04, 0x0C, 0x06, 0xFF, 0x54, 0x41, 0x43, 0x48, 0x4F } });
            Assert.Equal(0x90, select.SW1);

            var signed = info.PerformCardCommand(new SmartCardCommand { type = "getsignedfile", request = new byte[] { 0x05, 0x01 }, extra_request_data = new byte[] { 0, 128 } });
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, signed.response);
            Assert.Equal(StandIn.Signature, signed.response_signature);

            // more than one READ BINARY block
            var file = info.PerformCardCommand(new SmartCardCommand { type = "getfile", request = new byte[] { 0x05, 0x20 } });
            Assert.Equal(StandIn.LongFile, file.response);
            Assert.Equal(0x90, file.SW1);

            var missing = info.PerformCardCommand(new SmartCardCommand { type = "getfile", request = new byte[] { 0x05, 0x99 } });
            Assert.Null(missing.response);
            Assert.Equal(0x6A, missing.SW1);
        }

        [Fact]
        public void MonitorsSeeACardComeAndGo()
        {
            StandIn.UseConfiguration(1);
            var dir = StandIn.Reader("MonitorReader", false);
            var manager = new pcscManager("m") { Host = new SyrotorServiceCore() };
            manager.Start();
            try
            {
                Func<string> cardstate = () => manager.InstanceState.readers.Values.Where(r => r.name == "MonitorReader").Select(r => r.cardstate).FirstOrDefault();
                StandIn.Wait(() => cardstate() == "nocard");
                Thread.Sleep(1000);
                File.WriteAllBytes(Path.Combine(dir, "card.ddd"), StandIn.CardImage());
                StandIn.Wait(() => cardstate() == "cardidle");
                Assert.NotNull(manager.InstanceState.readers.Values.First(r => r.name == "MonitorReader").atr);
                File.Delete(Path.Combine(dir, "card.ddd"));
                StandIn.Wait(() => cardstate() == "nocard");
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void NamedPipeClientExchangesFrames()
        {
            StandIn.UseConfiguration(1);
            var received = new List<byte>();
            NamedPipeConnection<byte[], byte[]> peer = null;
            NamedPipeServer<byte[]> Serve()
            {
                var pipe = new NamedPipeServer<byte[]>("NorvezoTCReaders", null);
                pipe.ClientConnected += c => peer = c;
                pipe.ClientMessage += (c, m) => { lock (received) received.AddRange(m); };
                pipe.Start();
                return pipe;
            }
            var server = Serve();
            var client = new mivevio.reader.pcsc.Connections.MivevioLocalClient { Host = new SyrotorServiceCore(), NamedPipe = true };
            try
            {
                client.Start("local");
                StandIn.Wait(() => peer != null);
                var request = Transferdata.BuildFrame(Encoding.UTF8.GetBytes(JsonHelper.SerializeObjectAsMinJsonString(new Event { @event = "request.login", data = "{}" })));
                peer.PushMessage(request);
                var frame = new Transferdata();
                StandIn.Wait(() => { lock (received) return new Transferdata().AppendData(received.ToArray()); });
                lock (received) frame.AppendData(received.ToArray());
                var login = Encoding.UTF8.GetString(frame.GetRawData()).DeserializeToClass<Event>();
                Assert.Equal("login", login.@event);
                Assert.Null(login.data.DeserializeToClass<Login>().authtoken);
                // a frame cut off when the pipe drops is not continued by the next connection's bytes
                peer.PushMessage(request.Take(4).ToArray());
                Thread.Sleep(500);
                server.Stop();
                peer = null;
                lock (received) received.Clear();
                server = Serve();
                StandIn.Wait(() => peer != null, 20);
                peer.PushMessage(request);
                StandIn.Wait(() => { lock (received) return new Transferdata().AppendData(received.ToArray()); });
            }
            finally
            {
                client.Stop();
                server.Stop();
            }
        }
    }
}
