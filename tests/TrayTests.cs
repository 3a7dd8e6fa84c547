using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelnoNex;
using PelnoNex.Service;
using PelnoNex.UI;
using Xunit;

// The tests start services on ports of this machine and share static state: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The tray program's state is static: its tests run one after another, with user settings in
    /// a folder of their own.
    /// </summary>
    [CollectionDefinition("ClientState", DisableParallelization = true)]
    public class ClientStateCollection
    {
        static ClientStateCollection()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "tray-" + Guid.NewGuid().ToString("N")));
        }

        public static void Use() { }
    }

    [Collection("ClientState")]
    public class TrayTests
    {
        public TrayTests() { ClientStateCollection.Use(); }

        internal static T Private<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        [Fact]
        public void TextsAreFormattedOnlyWithArguments()
        {
            T.SetCultureInfo(null);
            Assert.Equal("Zuletzt bearbeitet{set_u}{set_m}", T._("Zuletzt bearbeitet{set_u}{set_m}"));
            Assert.Equal("Profil \"A\" gespeichert", T._("Profil \"{0}\" gespeichert", "A"));
            Assert.Equal("Profile", T._n("Profil", "Profile", 2));
        }

        [Fact]
        public void UserSettingsAreSavedAndLoadedBack()
        {
            ClientInternal.myUserSettings = new UserSettings { set_l = "de-DE" };
            ClientInternal.myUserSettings.ConIndexer["C1"] = "Büro";
            ClientInternal.myUserSettings.ConIndexerHosts["C1"] = "127.0.0.1#15100#1";
            ClientInternal.SaveUserSettings();
            ClientInternal.myUserSettings = null;
            ClientInternal.LoadUserSettings();
            Assert.Equal("de-DE", ClientInternal.myUserSettings.set_l);
            Assert.True(ClientInternal.myUserSettings.set_date > DateTime.Now.AddMinutes(-1));
            Assert.Equal("Büro", ClientInternal.myUserSettings.ConIndexer["c1"]);
            Assert.Equal(0, ClientInternal.myUserSettings.ConIndexerAuth.Count);
        }

        [Fact]
        public void ConnectionAddedInRemConfigReachesTheClient()
        {
            ClientInternal.myUserSettings = new UserSettings();
            ClientInternal.ClientInterpretor = null;
            using (var main = new UIMain(new string[0]))
            using (var config = new RemConfig())
            {
                main.Show();
                var connection = new RemConInfo { UID = "", Name = "Dienst", Desc = "", Host = "127.0.0.1", Port = ServiceProcess.FreePort(), Auth = "key", Active = true, SaveUser = "u", SaveMachine = "m", SaveVersion = "1", SaveDate = DateTime.Now };
                var answer = config.GetType().GetMethod("bif_OnPresaveConfig", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(config, new object[] { connection });
                Assert.Equal("OK", answer);
                var connections = Private<IDictionary>(ClientInternal.ClientInterpretor, "Connections");
                Assert.True(connections.Contains(connection.UID));
                main.Close();
            }
            ClientInternal.ClientInterpretor = null;
        }

        [Fact]
        public void DeletedConnectionLeavesNoAuthKey()
        {
            var settings = ClientInternal.myUserSettings = new UserSettings();
            settings.ConIndexer["c9"] = "Alt";
            settings.ConIndexerDesc["c9"] = "";
            settings.ConIndexerLastSave["c9"] = "u#m#1";
            settings.ConIndexerLastSaveDate["c9"] = "20261214070000";
            settings.ConIndexerHosts["c9"] = "127.0.0.1#15100#1";
            settings.ConIndexerAuth["c9"] = "key";
            using (var config = new RemConfig())
            {
                config.Show();
                Private<DataGridView>(config, "gv_instanzes").Rows[0].Selected = true;
                // The confirmation is a modal message box: answered Yes from within its loop.
                var yes = new Timer { Interval = 200 };
                yes.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) if (f != config) f.DialogResult = DialogResult.Yes; };
                yes.Start();
                config.GetType().GetMethod("b_delcfgprofil_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(config, new object[] { null, EventArgs.Empty });
                yes.Stop();
            }
            ClientInternal.LoadUserSettings();
            Assert.False(ClientInternal.myUserSettings.ConIndexer.ContainsKey("c9"));
            Assert.False(ClientInternal.myUserSettings.ConIndexerAuth.ContainsKey("c9"));
        }

        [Fact]
        public void UploadViewSendsADroppedFileAndShowsItsResult()
        {
            using (var service = new ServiceProcess())
            {
                int port = ServiceProcess.FreePort();
                service.WriteConfig("general.json", new PelnoNex.Service.Config.GeneralConfig { set_date = DateTime.Now });
                service.WriteConfig("profiles.json", new Dictionary<string, PelnoNex.Service.Config.InstanzConfig> { { "p1", new PelnoNex.Service.Config.InstanzConfig { pid = "p1", name = "Profil 1", login_usr = "max", login_pw = "x", login_mno = "1000" } } });
                service.Start("-remoteserverport=" + port, "-disablereaderremoteserver=1", "-clientwebsocket=ws://127.0.0.1:" + ServiceProcess.FreePort() + "/mivevio/");
                Assert.True(ServiceProcess.Listens(port, 30));
                using (var main = ConnectedTray(port))
                {
                    var view = Private<Upload>(main, "UploadView");
                    var drop = new DataObject(DataFormats.FileDrop, new[] { DDDTests.Data("driver_card_g1.ddd") });
                    view.GetType().GetMethod("fastList_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { null, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                    var row = Private<nav.listv.ObjectListView>(view, "fastList").Objects.Cast<UploadHelperItem>().Single();
                    Assert.Equal("DF00001234567801", row.Number);
                    Assert.Equal("Mustermann", row.Surname);
                    view.GetType().GetMethod("bSend_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { null, EventArgs.Empty });
                    StandIn.Wait(() => { Application.DoEvents(); return row.UploadStateAv; }, 20);
                    Assert.True(row.UploadState);
                    Assert.Single(Directory.GetFiles(service.DataDir + "data/Upload/p1"));
                    main.Close();
                }
                ClientInternal.ClientInterpretor = null;
            }
        }

        [Fact]
        public void SourceDataShowsTheCardHolderItsNumberAndAVehiclesVin()
        {
            var file = DDDTests.Data("driver_card_g1.ddd");
            var helper = new DDDFileHelper();
            using (var form = new frm_srcdata("C", helper.TryGetDDDParser(file), helper.TryGetDDDXML(file), false, true))
            {
                var rows = Private<nav.listv.ObjectListView>(form, "fastList").Objects.Cast<frm_srcdata.XiSourceItem>().ToDictionary(r => r.PropertyName, r => r.Value);
                const string id = "cardUnitClass.ef_identification.";
                Assert.Equal("Mustermann", rows[id + "driverCardHolderIdentification.cardHolderName.holderSurname.name"]);
                Assert.Equal("Max", rows[id + "driverCardHolderIdentification.cardHolderName.holderFirstNames.name"]);
                Assert.Equal(new DateTime(1980, 5, 17), rows[id + "driverCardHolderIdentification.cardHolderBirthDate.date"]);
                Assert.Equal("KBA Flensburg", rows[id + "cardIdentification.cardIssuingAuthorityName.name"]);
                Assert.Equal("DF00001234567801", rows[id + "cardIdentification.cardNumber.number"]);
            }
            file = DDDTests.Data("vehicle_unit_g1.ddd");
            using (var form = new frm_srcdata("VU", helper.TryGetDDDParser(file), helper.TryGetDDDXML(file), false, true))
                Assert.Contains(Private<nav.listv.ObjectListView>(form, "fastList").Objects.Cast<frm_srcdata.XiSourceItem>(), r => "WMA06XZZ7NP123456".Equals(r.Value));
        }

        /// <summary>
        /// The tray program with a saved network connection "c1" to the service on the given port,
        /// once it has selected the service's first profile.
        /// </summary>
        internal static UIMain ConnectedTray(int port)
        {
            var settings = ClientInternal.myUserSettings = new UserSettings();
            settings.ConIndexer["c1"] = "Dienst";
            settings.ConIndexerDesc["c1"] = "";
            settings.ConIndexerLastSave["c1"] = "u#m#1";
            settings.ConIndexerLastSaveDate["c1"] = "20261214070000";
            settings.ConIndexerHosts["c1"] = "127.0.0.1#" + port + "#1";
            settings.ConIndexerAuth["c1"] = "managekey";
            ClientInternal.SaveUserSettings();
            ClientInternal.ClientInterpretor = null;
            var main = new UIMain(new string[0]);
            main.Show();
            StandIn.Wait(() => { Application.DoEvents(); return ClientInternal.ClientInterpretor.SelectedConnection == "c1"; }, 30);
            return main;
        }
    }
}
