using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using PelnoNex.Service.Config;
using Xunit;
using UploadDataEvent = PelnoNex.Service.InterCom.InterStructcs.JsonData.UploadDataEvent;

namespace Tests
{
    /// <summary>
    /// The service's profiles against the backend stand-in, both started as the README says.
    /// </summary>
    public class BackendTests : IDisposable
    {
        readonly ServiceProcess service = new ServiceProcess();
        readonly int backendPort = ServiceProcess.FreePort();
        readonly string storage = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        readonly StringBuilder backendOutput = new StringBuilder();
        Process backend;

        public BackendTests()
        {
            var users = Path.Combine(Path.GetTempPath(), "users-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(users, "[{\"user\":\"max@1000\",\"password\":\"secret\",\"n1\":\"Max\",\"n2\":\"Muster\",\"email\":\"max@example.org\"}]");
            backend = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TachoServer.exe") + "\" " + backendPort + " " + users + " " + storage)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            backend.OutputDataReceived += (s, e) => { lock (backendOutput) backendOutput.AppendLine(e.Data); };
            backend.BeginOutputReadLine();
            Assert.True(ServiceProcess.Listens(backendPort, 20));
            service.WriteConfig("general.json", new GeneralConfig { set_date = DateTime.Now, readers = new Dictionary<string, ReaderConfig>() });
            service.WriteConfig("profiles.json", new Dictionary<string, InstanzConfig>
            {
                { "p1", new InstanzConfig { pid = "p1", name = "Profil 1", login_usr = "max", login_pw = "secret", login_mno = "1000" } },
                { "p2", new InstanzConfig { pid = "p2", name = "Falsch", login_usr = "max", login_pw = "wrong", login_mno = "1000" } }
            });
        }

        public void Dispose()
        {
            service.Dispose();
            try { backend.StandardInput.WriteLine("exit"); if (!backend.WaitForExit(5000)) backend.Kill(); } catch (InvalidOperationException) { }
        }

        string BackendSaid { get { lock (backendOutput) return backendOutput.ToString(); } }

        void StartService()
        {
            service.Start("-clientwebsocket=ws://127.0.0.1:" + backendPort + "/mivevio/", "-disableremoteserver=1", "-disablereaderremoteserver=1");
        }

        [Fact]
        public void ProfilesLogInWithTheirCredentials()
        {
            StartService();
            StandIn.Wait(() => BackendSaid.Contains("[ClientReport] max@1000"), 30);
            Assert.Contains("[login] max@1000", BackendSaid);
            Assert.Contains("[refused]", BackendSaid);
            Assert.Equal(1, BackendSaid.Split('\n').Count(l => l.StartsWith("[login]")));
        }

        [Fact]
        public void CredentialsChangedWhileConnectedAreUsed()
        {
            var client = new PelnoNex.Service.Client();
            client.SetBaseAdress("ws://127.0.0.1:" + backendPort + "/mivevio/");
            client.SetCredentials("max@1000", "secret");
            client.SetupConnection();
            client.Open();
            StandIn.Wait(() => BackendSaid.Contains("[login] max@1000"), 20);
            client.SetCredentials("max@1000", "wrong");
            StandIn.Wait(() => BackendSaid.Contains("[refused]"), 20);
            client.Close();
        }

        [Fact]
        public void QueuedUploadIsStoredAcknowledgedAndRemoved()
        {
            var card = File.ReadAllBytes(DDDTests.Data("driver_card_g1.ddd"));
            Directory.CreateDirectory(service.DataDir + "data/Upload/p1");
            var queued = service.DataDir + "data/Upload/p1/comp_1_C_test.DDD.json";
            Assert.True(new UploadDataEvent
            {
                uploadtype = "CARDREADER",
                filedata = card,
                datainfo = new FenveNor.Tacho.NCommands.DownloadDataFileInfo { filename = "C_test.DDD", filetype = "DriverCard", ident = "DF00001234567801", src = "DirectRead", createt = DateTime.UtcNow }
            }.SerializeFile(queued));
            StartService();
            StandIn.Wait(() => !File.Exists(queued), 40);
            Assert.Equal(card, File.ReadAllBytes(Path.Combine(storage, "max@1000", "C_test.DDD")));
        }

        [Fact]
        public void ConsumerImportIsSentAndMovedToFinish()
        {
            var import = service.DataDir + "data/Import/1000/";
            Directory.CreateDirectory(import);
            File.Copy(DDDTests.Data("driver_card_g1.ddd"), import + "import.ddd");
            // the importer takes files that have rested for 20 seconds
            File.SetLastWriteTime(import + "import.ddd", DateTime.Now.AddMinutes(-5));
            // an archive that is no zip file goes to the error folder
            File.WriteAllText(import + "broken.zip", "no archive");
            File.SetLastWriteTime(import + "broken.zip", DateTime.Now.AddMinutes(-5));
            StartService();
            StandIn.Wait(() => File.Exists(import + "finish/import.ddd"), 60);
            Assert.Contains("consumer_import", BackendSaid);
            StandIn.Wait(() => File.Exists(import + "error/broken.zip"), 30);
            Assert.False(File.Exists(import + "finish/broken.zip"));
        }
    }
}
