using System;
using System.Linq;
using System.Threading;
using PelnoNex.Service;
using PelnoNex.Service.InterCom;
using Xunit;

namespace Tests
{
    public class SlipTests
    {
        [Fact]
        public void InterComFrameKeepsItsPayload()
        {
            var payload = new byte[] { 1, 2, 3 };
            var frame = new TransferConainter(InterComCommandCode.JSONContainer, payload).GetBytes();
            Assert.Equal(payload, new TransferConainter(frame).Data);
            int pointer = 0;
            var read = new TransferConainter(frame.Concat(frame).ToArray(), ref pointer);
            Assert.Equal(InterComCommandCode.JSONContainer, read.InterComCommand);
            Assert.Equal(payload, read.Data);
            Assert.Equal(frame.Length, pointer);
        }

        [Fact]
        public void ClientBroadcastCarriesItsMessage()
        {
            var sent = new InterStructcs.ClientChatEvent { State = InterStructcs.ClientChatState.ClientBroadcastMessage, Date = new DateTime(2026, 12, 17, 8, 0, 0), Message = "Hallo" };
            int pointer = 0;
            Assert.Equal("Hallo", new InterStructcs.ClientChatEvent(sent.GetSendData(), ref pointer).Message);
        }

        [Fact]
        public void BinaryReaderListReachesTheReaderListHandler()
        {
            var list = new InterStructcs.ReaderFindereEvent { Code = InterStructcs.ReaderFindereEventCode.FinderCompleted, AvReader = new System.Collections.Generic.List<ExtReaderList> { new ExtReaderList { name = "R1", virtual_index = "v1", Verified = true } } };
            FenveNor.Tacho.Commands.Event received = null;
            var client = new ClientInterpretor();
            client.OnReciveSingelEventDataEvent += (e, connection) => received = e;
            client.processCommand(new TransferConainter(InterComCommandCode.ReaderFindereEvent, list.GetSendData()), "c1");
            Assert.Equal("ReaderFindereEvent", received.@event);
            Assert.Contains("\"R1\"", received.data);
        }

        [Fact]
        public void BackendConnectionGoesThroughTheProxy()
        {
            var proxy = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            proxy.Start();
            Internal.ProxySetter.UseProxy = true;
            Internal.ProxySetter.ProxyUrl = "http://127.0.0.1:" + ((System.Net.IPEndPoint)proxy.LocalEndpoint).Port;
            var systemProxy = System.Net.WebRequest.DefaultWebProxy;
            try
            {
                // the service sets the proxy for web requests too
                Internal.ProxySetter.SetProxy();
                Assert.Equal(new Uri(Internal.ProxySetter.ProxyUrl), System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri("http://backend.invalid/")));
                var client = new Client();
                client.SetBaseAdress("ws://backend.invalid:1/mivevio/");
                client.SetupConnection();
                client.Open();
                var accept = proxy.AcceptTcpClientAsync();
                Assert.True(accept.Wait(10000));
                var request = new System.IO.StreamReader(accept.Result.GetStream()).ReadLine();
                Assert.StartsWith("CONNECT backend.invalid:1", request);
            }
            finally
            {
                Internal.ProxySetter.UseProxy = false;
                System.Net.WebRequest.DefaultWebProxy = systemProxy;
                proxy.Stop();
            }
        }

        [Fact]
        public void FailedSmtpTestIsReportedAsFailed()
        {
            var test = new EmailTest { Host = "127.0.0.1", Port = ServiceProcess.FreePort(), Sender = "a@example.org", Replicants = "b@example.org", User = "u", Pass = "p" };
            bool? overall = null;
            var done = new ManualResetEvent(false);
            test.OnStateChange += (code, result, exit, state, message) => { if (exit) { overall = state; done.Set(); } };
            test.Test("Test", "Test");
            Assert.True(done.WaitOne(20000));
            Assert.False(overall);
        }
    }
}

namespace Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using Newtonsoft.Json;
    using PelnoNex;
    using PelnoNex.Service.Config;

    [Collection("ClientState")]
    public class SettingsFormTests
    {
        [Fact]
        public void SettingsOfANetworkConnectionLoadAndCanBeSaved()
        {
            ClientInternal.ClientInterpretor = new ClientInterpretor();
            ClientInternal.ClientReaderFinder = new ReaderFinder();
            var config = Internal.CfgMan.GetDefaultGenConfig();
            config.set_date = DateTime.Now;
            config.set_u = "max";
            config.t2wafac = 1;
            ClientInternal.ClientInterpretor.LastConfig["c1"] = new ConfigManagerData { GenCfg = config };
            using (var form = new BasicConfigurationForm("c1"))
            {
                form.Show();
                Assert.Equal(1, TrayTests.Private<ComboBox>(form, "cb_afterfileac").SelectedIndex);
                var lastEdit = TrayTests.Private<Label>(form, "l_lastedit").Text;
                Assert.True(lastEdit.StartsWith("Zuletzt bearbeitet von max am "), lastEdit);
                Assert.DoesNotContain("{", lastEdit);
                var states = TrayTests.Private<Dictionary<Control, bool>>(form, "ControlToState");
                var datadir = TrayTests.Private<TextBox>(form, "t_datadir");
                Assert.False(states.ContainsKey(datadir) && !states[datadir], "the disabled data folder field blocks saving");
                // a port clash marks both port fields; mending one of them clears both
                TrayTests.Private<CheckBox>(form, "cb_remac").Checked = true;
                TrayTests.Private<CheckBox>(form, "cb_remreaders").Checked = true;
                var managePort = TrayTests.Private<TextBox>(form, "t_srvport");
                var readerPort = TrayTests.Private<TextBox>(form, "t_exr_srvport");
                managePort.Text = readerPort.Text = "15000";
                Assert.False(states[managePort]);
                readerPort.Text = "15001";
                Assert.True(states[managePort], "the management port keeps the clash warning");
            }
        }
        [Fact]
        public void ReaderGridBindsTheChosenProfileByItsPid()
        {
            using (var service = new ServiceProcess())
            {
                int port = ServiceProcess.FreePort();
                service.WriteConfig("general.json", new GeneralConfig { set_date = DateTime.Now, readers = new Dictionary<string, ReaderConfig> { { "r1", new ReaderConfig { idx = "r1", name = "Leser r1", instanz = "p1" } } } });
                service.WriteConfig("profiles.json", new Dictionary<string, InstanzConfig> { { "p1", new InstanzConfig { pid = "p1", name = "Profil 1", Inactive = true } }, { "p2", new InstanzConfig { pid = "p2", name = "Profil 2", Inactive = true } } });
                service.Start("-remoteserverport=" + port, "-disablereaderremoteserver=1");
                Assert.True(ServiceProcess.Listens(port, 30));
                using (var main = TrayTests.ConnectedTray(port))
                {
                    foreach (var idx in new[] { "r1", "r2" })
                        ClientInternal.ClientReaderFinder.FireElement("add", new ExtReaderList { name = "Leser " + idx, virtual_index = idx, type = "pcsc", vendor = "", serial = "", ver = "" }, "c1");
                    using (var form = new BasicConfigurationForm("c1"))
                    {
                        form.Show();
                        var grid = TrayTests.Private<DataGridView>(form, "cfg_readers");
                        Assert.Equal("Profil 1", grid.Rows[0].Cells[10].FormattedValue);
                        Assert.Equal("-- Kein Konfigurationsprofil --", grid.Rows[1].Cells[10].FormattedValue);
                        // the second profile is picked for the second reader; the first reader's cell is only looked at
                        grid.CurrentCell = grid.Rows[1].Cells[10];
                        grid.BeginEdit(true);
                        ((ComboBox)grid.EditingControl).SelectedIndex = 2;
                        grid.EndEdit();
                        grid.CurrentCell = grid.Rows[0].Cells[10];
                        grid.BeginEdit(true);
                        grid.EndEdit();
                        form.GetType().GetMethod("b_save_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                    }
                    var saved = JsonConvert.DeserializeObject<GeneralConfig>(File.ReadAllText(service.DataDir + "config/general.json")).readers;
                    Assert.Equal("p1", saved["r1"].instanz);
                    Assert.Equal("p2", saved["r2"].instanz);
                    main.Close();
                }
                ClientInternal.ClientInterpretor = null;
            }
        }
    }

    [Collection("ClientState")]
    public class ProfileFormTests
    {
        [Fact]
        public void ProfileFormShowsDescriptionAndMailSwitch()
        {
            var profile = new InstanzConfig { pid = "p1", name = "Profil 1", desc = "Fuhrpark Nord", SmtpActiv = true, login_usr = "max", login_mno = "1000", login_pw = "x", SmtpRecipients = "" };
            var parent = new BasicInstanzConfiguration.BasicParentInfo { smtp_ac = true, SmtpWarnings = new bool[20], smtp_replicant = "", Readers = new Dictionary<string, PelnoNex.Service.InterCom.InterStructcs.JsonData.ReaderStateEvent>(), alocated_cards = new List<string>() };
            using (var form = new BasicInstanzConfiguration(profile, parent))
            {
                form.Show();
                Assert.Equal("Fuhrpark Nord", TrayTests.Private<TextBox>(form, "t_desc").Text);
                Assert.True(TrayTests.Private<CheckBox>(form, "smtp_ac").Checked);
            }
        }

        [Fact]
        public void PassedCheckOfUnchangedCredentialsDoesNotPassALaterChange()
        {
            var profile = new InstanzConfig { pid = "p1", name = "Profil 1", login_usr = "max", login_mno = "1000", login_pw = "x", SmtpRecipients = "" };
            var parent = new BasicInstanzConfiguration.BasicParentInfo { smtp_ac = true, SmtpWarnings = new bool[20], smtp_replicant = "", Readers = new Dictionary<string, PelnoNex.Service.InterCom.InterStructcs.JsonData.ReaderStateEvent>(), alocated_cards = new List<string>() };
            using (var form = new BasicInstanzConfiguration(profile, parent))
            {
                form.Show();
                var tick = form.GetType().GetMethod("t_chstate_Tick", BindingFlags.Instance | BindingFlags.NonPublic);
                form.GetType().GetMethod("wsClient_OnCloseEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { (ushort)1000, "authok" });
                tick.Invoke(form, new object[] { null, EventArgs.Empty });
                TrayTests.Private<TextBox>(form, "opt_pwd1").Text = TrayTests.Private<TextBox>(form, "opt_pwd2").Text = "neu";
                tick.Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.True(form.NeedNewCheckUserData);
            }
        }
    }
}
