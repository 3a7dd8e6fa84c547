/*
 * Main client window. It builds its menus from the saved connection settings, starts the shared
 * ClientInterpretor and ReaderFinder held on ClientInternal, and turns incoming events into view
 * updates, notifications and menu changes. OnReciveEventDataEvent picks a handler by event name
 * and deserializes the payload, which may come as a single object or as an array. Most handlers
 * return early once the form is disposing, disposed or exiting, and then move themselves onto the
 * UI thread with Invoke. Per-connection caches on ClientInterpretor are filled for every
 * connection, but each side view shows only the connection stored in its ConIndex, and vehicle and
 * assistant data are taken only for SelectedConnection. A background thread calls TimedCall until
 * FormClosing sets mAppExit, saves the layout and tears the connections down.
 */
using PelnoNex.Service;
using PelnoNex.Service.Config;
using PelnoNex.Service.InterCom;
using static PelnoNex.Service.InterCom.InterStructcs;
using static PelnoNex.Service.InterCom.InterStructcs.JsonData;
using PelnoNex.Service.WebSockets;
using PelnoNex.Toast;
using PelnoNex.UI;
using PelnoNex.UI.ProzessIndi;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.NCommands;
using Newtonsoft.Json;
using nav.DDD.Security;
using mivevio.reader.api.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Assistant = FenveNor.Tacho.NCommands.Assistant;
using CommandAcknowledgment = FenveNor.Tacho.Commands.CommandAcknowledgment;
using CommandRefAcknowledgment = FenveNor.Tacho.Commands.CommandRefAcknowledgment;
using Event = FenveNor.Tacho.Commands.Event;
using SmartCardCommand = FenveNor.Tacho.NCommands.SmartCardCommand;
using Vehicle = FenveNor.Tacho.NCommands.Vehicle;
using ReaderStateEvent = PelnoNex.Service.InterCom.InterStructcs.JsonData.ReaderStateEvent;

namespace PelnoNex {

    /// <summary>
    /// The lifetime runs in this order: the constructor loads settings and builds static menus,
    /// Load shows the waiting view and calls StartLocalClient, and each OnConfigRecive fills the
    /// profile entries of one connection. A profile click then selects the connection whose vehicle
    /// and assistant events are accepted.
    /// </summary>
    public class UIMain : Form
    {
        /// <summary>
        /// Highlight colour for the selected menu entries and for the progress circle.
        /// MarkToolStrip and MarkProfileToolStrip reset the previous entry to black, so black is
        /// taken as the normal text colour.
        /// </summary>
        Color mark_color = Color.FromArgb(238, 113, 0);

        /// <summary>
        /// Created when the field is initialised, unlike the other views, which InitUIControlls
        /// creates. The constructor needs all of them before PerformSet runs.
        /// </summary>
        UI.Log LogView = new UI.Log();

        UI.Cars CarsView;
        UI.Ass AssView;
        UI.Upload UploadView;
        UI.Info InfoView;
        UI.FirstWait FirstWait;
        UI.CardReaders CardReadersView;
        PelnoNex.UI.CardReaderConnections CardReaderConnectionsView;
        PelnoNex.UI.ProfileOverview ProfileOverviewView;
        /// <summary>
        /// Built in the constructor and placed in the status strip through progressIndicator2Host.
        /// StartProgress and StopProgress drive it.
        /// </summary>
        ProgressIndicator progressIndicator2;

        private ToolStripControlHost progressIndicator2Host;

        /// <summary>
        /// Connection settings keyed by the ConIndexer keys of the user settings.
        /// OnClientConfigUpdateEvent compares this map with fresh settings to decide which menus
        /// and connections to rebuild.
        /// </summary>
        Dictionary<string, RemConInfo> mRemConfig;

        /// <summary>
        /// Layout string taken from the designer state before any saved settings are applied.
        /// ResetUIToDefault replays it.
        /// </summary>
        string _initUi_Main = "";

        /// <summary>
        /// Vehicles and assistants of the selected connection, keyed by Id. A full list replaces
        /// the dictionary, while OnReciveItemListChangeEvent merges single items into it.
        /// </summary>
        Dictionary<UInt32, Vehicle> _Vehicles = new Dictionary<UInt32, Vehicle>();
        Dictionary<UInt32, Assistant> _Assistants = new Dictionary<UInt32, Assistant>();

        /// <summary>
        /// Per-connection submenu entries keyed by connection index. GenerateSettingRem stores them
        /// so OnConfigRecive can enable them once that connection's configuration has arrived.
        /// </summary>
        Dictionary<string, ToolStripMenuItem> rem_cons_opts = new Dictionary<string, ToolStripMenuItem>();
        Dictionary<string, ToolStripMenuItem> rem_cons_readers = new Dictionary<string, ToolStripMenuItem>();
        Dictionary<string, ToolStripMenuItem> rem_cons_readerscon = new Dictionary<string, ToolStripMenuItem>();
        Dictionary<string, ToolStripMenuItem> rem_cons_profilesov = new Dictionary<string, ToolStripMenuItem>();
        Dictionary<string, ToolStripSeparator> rem_cons_optspacer = new Dictionary<string, ToolStripSeparator>();

        /// <summary>
        /// The top menu entry for each active remote connection under the network menu, keyed by
        /// connection index. Every lookup by index in the rem_cons_* maps expects this entry to
        /// exist.
        /// </summary>
        Dictionary<string, ToolStripMenuItem> rem_cons = new Dictionary<string, ToolStripMenuItem>();

        /// <summary>
        /// Key of the first profile that was selected automatically. While it is empty, the next
        /// configuration to arrive auto-selects its first profile, so this happens once across all
        /// connections.
        /// </summary>
        string FirstSel = "";

        /// <summary>
        /// Set first in FormClosing. The handlers and the CoreTimer loop read it to stop work
        /// during shutdown.
        /// </summary>
        bool mAppExit = false;

        /// <summary>
        /// Local counterparts of the rem_cons_* entries, all tagged "LOCAL". They are created in
        /// GenerateSettingLocal and enabled when the local configuration arrives.
        /// </summary>
        ToolStripMenuItem local_conopts;
        ToolStripMenuItem local_readers;
        ToolStripMenuItem local_readerscon;
        ToolStripMenuItem local_profiles;

        /// <summary>
        /// Null until the first OnConfigRecive creates it. t_statechecker_Tick checks for null for
        /// that reason, while the service click handlers do not.
        /// </summary>
        PelnoNex.Service.NServiceController NService;

        /// <summary>
        /// The profile entry and the main menu entry that are highlighted now, kept so the next
        /// selection can restore their colours.
        /// </summary>
        ToolStripMenuItem m_LastProfileMark;
        /// <summary>
        /// The CoreTimer thread. StartLocalClient starts it only once, and FormClosing joins or
        /// aborts it.
        /// </summary>
        Thread _th;
        ToolStripMenuItem m_LastMark;

        /// <summary>
        /// The profile menu items inserted for each connection, including "LOCAL". OnConfigRecive
        /// and OnClientConfigUpdateEvent use this list to remove exactly those items before
        /// rebuilding.
        /// </summary>
        Dictionary<string, List<System.Windows.Forms.ToolStripItem>> rem_dropdown_items = new Dictionary<string, List<System.Windows.Forms.ToolStripItem>>();

        /// <summary>
        /// t_statechecker_Tick compares these texts with service_startstop.Text and assigns a text
        /// only when it differs.
        /// </summary>
        string LNG_SERVICE_START = T._("Dienst starten");

        string LNG_SERVICE_STOP = T._("Dienst beenden");


        /// <summary>
        /// Updated only by the Running and Stopped cases in t_statechecker_Tick.
        /// service_startstop_Click uses it to choose between stopping and starting.
        /// </summary>
        bool LocalServiceRunning = false;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Can be raised from ClientInterpretor events on another thread, so it re-enters itself
        /// through Invoke. The UI thread then starts the indicator.
        /// </summary>
        public void StartProgress()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EmptyDelegate(this.StartProgress));
                return;
            }

            this.progressIndicator2.Start();
        }
        /// <summary>
        /// The mirror of StartProgress, with the same marshalling onto the UI thread.
        /// </summary>
        public void StopProgress()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EmptyDelegate(this.StopProgress));
                return;
            }

            this.progressIndicator2.Stop();
        }

        /// <summary>
        /// Must run before PerformSet and the Dock settings in the constructor, because both touch
        /// every view created here.
        /// </summary>
        private void InitUIControlls()
        {
            CarsView = new UI.Cars();
            AssView = new UI.Ass();
            UploadView = new UI.Upload();
            InfoView = new UI.Info();
            FirstWait = new UI.FirstWait();
            CardReadersView = new UI.CardReaders();
            CardReaderConnectionsView = new UI.CardReaderConnections();
            ProfileOverviewView = new UI.ProfileOverview();
        }

        /// <summary>
        /// Applies the layout string captured at construction, which only restores the taskbar and
        /// minimised state, and then resets four of the views.
        /// </summary>
        private void ResetUIToDefault()
        {
            PerformSet_LoadForm(_initUi_Main);

            CarsView.ResetUIToDefault();
            AssView.ResetUIToDefault();
            LogView.ResetUIToDefault();
            UploadView.ResetUIToDefault();
        }

        /// <summary>
        /// Stores the form layout as "taskbar;X;Y;W;H" under a key built from the total screen
        /// area. For example, a window shown in the taskbar at (10,20) and sized 800x600 on screens
        /// totalling 3840x1040 is stored as StyleWidth["LoadForm3840x1040"] = "1;10;20;800;600". A
        /// window hidden from the taskbar starts with an empty field.
        /// </summary>
        private void PerformLastStylesMySelf()
        {
            long[] size = CountAllScreensSize();
            string v = (this.ShowInTaskbar ? "1" : "") + ";" + this.Location.X.ToString() + ";" + this.Location.Y.ToString() + ";" + this.Size.Width.ToString() + ";" + this.Size.Height.ToString();
            ClientInternal.myUserSettings.StyleWidth["LoadForm" + size[0].ToString() + "x" + size[1].ToString()] = v;
        }


        /// <summary>
        /// Adds up the working-area width and height of every screen, so each monitor arrangement
        /// gets its own layout key. Two side-by-side 1920x1040 working areas give {3840, 2080},
        /// even though they are not stacked.
        /// </summary>
        private long[] CountAllScreensSize()
        {
            long[] size = new long[2];// result
            foreach (Screen s in Screen.AllScreens)
            {
                size[0] += s.WorkingArea.Width;
                size[1] += s.WorkingArea.Height;
            }
            return size;
        }
        /// <summary>
        /// Clamps odd values before building the default layout string. For example, X -8, Y 20 and
        /// size 8x600 give ";0;20;100;600" when the form is not in the taskbar, because a negative
        /// position becomes "0", a width of 10 or less becomes "100" and a height of 5 or less
        /// becomes "40".
        /// </summary>
        private void SaveInitUIStr()
        {
            _initUi_Main = (this.ShowInTaskbar ? "1" : "") + ";" +
                (this.Location.X > -1 ? this.Location.X.ToString() : "0") + ";" +
                (this.Location.Y > -1 ? this.Location.Y.ToString() : "0") + ";" +
                (this.Size.Width > 10 ? this.Size.Width.ToString() : "100") + ";" +
                (this.Size.Height > 5 ? this.Size.Height.ToString() : "40");
        }
        /// <summary>
        /// Only the first field is read. "1" shows the form in the taskbar, and any other value
        /// hides it and minimises the window. An empty string changes nothing.
        /// </summary>
        private void PerformSet_LoadForm(string p)
        {
            if (p != "")
            {
                string[] vv = p.Split(';');
                ShowInTaskbar = vv[0] == "1" ? true : false;
                if (!ShowInTaskbar)
                    this.WindowState = FormWindowState.Minimized;
            }
        }
        /// <summary>
        /// Called on closing. It gathers the layout of the form and of every view into the user
        /// settings first and then writes them once with SaveUserSettings.
        /// </summary>
        private void SetPerformSet()
        {
            PerformLastStylesMySelf();
            CarsView.SetPerformSet();
            AssView.SetPerformSet();
            LogView.SetPerformSet();
            UploadView.SetPerformSet();
            CardReadersView.SetPerformSet();
            CardReaderConnectionsView.SetPerformSet();
            ProfileOverviewView.SetPerformSet();
            ClientInternal.SaveUserSettings();
        }
        /// <summary>
        /// Applies the saved form layout only if one exists for the current total screen size, and
        /// then lets each view restore its own layout.
        /// </summary>
        private void PerformSet()
        {
            long[] size = CountAllScreensSize();
            if (ClientInternal.myUserSettings.StyleWidth.ContainsKey("LoadForm" + size[0].ToString() + "x" + size[1].ToString()))
                PerformSet_LoadForm(ClientInternal.myUserSettings.StyleWidth["LoadForm" + size[0].ToString() + "x" + size[1].ToString()]);

            CardReadersView.PerformSet();
            CardReaderConnectionsView.PerformSet();
            ProfileOverviewView.PerformSet();
            CarsView.PerformSet();
            AssView.PerformSet();
            LogView.PerformSet();
            UploadView.PerformSet();

        }

        /// <summary>
        /// The order matters here. The list helper and the views must exist before
        /// InitializeComponent and PerformSet, and the user settings are loaded before PerformSet
        /// and before mRemConfig is built from ConIndexer.
        /// </summary>
        public UIMain(string[] args)
        {
            PelnoNex.UI.ListHelper.Init();
            InitUIControlls();
            this.InitializeComponent();
            // This entry stays hidden. Its click handler only shows the waiting view.
            toolStripMenuItem2.Visible = false;


            manage.Text = T._("Verwaltung");
            manage_local.Text = T._("Lokale Instanz (Dieser PC)");
            imNetzwerkToolStripMenuItem.Text = T._("Instanz im Netzwerk");
            manage_con.Text = T._("Verbindungen verwalten");

            cars.Text = T._("Fahrzeuge");
            driver.Text = T._("Fahrer");
            upload.Text = T._("Hochladen (Import)");
            fstags.Text = T._("Führerscheine");
            download.Text = T._("Herunterladen (Export)");
            settings.Text = T._("Einstellungen");


            servicecontrol.Text = T._("Dienst");
            service_startstop.Text = T._("StartStop");
            service_restart.Text = T._("Dienst neu starten");

            info.Text = T._("Info");
            layoutZurücksetzenToolStripMenuItem1.Text = T._("Layout zurücksetzen");
            einstellungenToolStripMenuItem.Text = T._("Einstellungen");

            activityToolStripMenuItem.Text = T._("Aktivitäten");
            homeToolStripMenuItem.Text = T._("Home");

            // The vehicle and driver entries start hidden. OnReciveVehicleListEvent and
            // OnReciveAssistantListEvent later enable them but never make them visible.
            cars.Visible = false;
            driver.Visible = false;

            // The language submenu is built only when at least one culture is known. Otherwise no
            // language choice appears.
            if (THelper.Cultures != null && THelper.Cultures.Count > 0)
            {
                ToolStripMenuItem myLanguageRootOption = new ToolStripMenuItem();


                myLanguageRootOption.Text = "&" + T._("Sprachauswahl");

                foreach (KeyValuePair<string, System.Globalization.CultureInfo> cul in THelper.Cultures)
                {


                    // Each entry is stored in Program.language_ui_ext under its culture key, and
                    // the key is also put in Tag so ActionChangeLngClick can read it. The entry
                    // for Program._currentlng is checked.
                    Program.language_ui_ext[cul.Key] = new ToolStripMenuItem();
                    Program.language_ui_ext[cul.Key].Tag = cul.Key;
                    if (cul.Key == Program._currentlng)
                        Program.language_ui_ext[cul.Key].Checked = true;
                    Program.language_ui_ext[cul.Key].Text = cul.Value.NativeName;
                    Program.language_ui_ext[cul.Key].Click += new EventHandler(ActionChangeLngClick);
                    myLanguageRootOption.DropDownItems.Add(Program.language_ui_ext[cul.Key]);
                }

                toolStripDropDownButton1.DropDownItems.Add(myLanguageRootOption);
            }

            this.Text = Program.APPNAME;
            this.Icon = Program.DefaultAppIcon;

            // Created in code rather than in the designer and wrapped in a ToolStripControlHost,
            // because a status strip can only hold ToolStripItems.
            this.progressIndicator2 = new UI.ProzessIndi.ProgressIndicator();

            this.progressIndicator2.Anchor = ((System.Windows.Forms.AnchorStyles.Right));
            this.progressIndicator2.CircleColor = mark_color;
            this.progressIndicator2.Name = "progressIndicator";
            this.progressIndicator2.Percentage = 0F;
            this.progressIndicator2.Size = new System.Drawing.Size(25, 25);
            this.progressIndicator2.TabIndex = 35;
            this.progressIndicator2.Text = "progressIndicator2";


            progressIndicator2Host = new ToolStripControlHost(this.progressIndicator2);

            statusStrip1.Items.Add(progressIndicator2Host);


            // Load starts the client after the window handle exists. FormClosing saves state and
            // stops the client.
            this.Load += new EventHandler(this.UIMain_Load);
            this.FormClosing += new FormClosingEventHandler(this.UIMain_FormClosing);

            ClientInternal.LoadUserSettings();
            // save init UI style
            SaveInitUIStr();
            // SaveInitUIStr runs just before this call, so the reset default holds the designer
            // layout and not the restored one.
            PerformSet();
            cars.DisplayStyle = ToolStripItemDisplayStyle.Image;
            cars.Image = PelnoNex.UI.ListHelper.glob_imglist_small.Images[14];
            driver.DisplayStyle = ToolStripItemDisplayStyle.Image;
            driver.Image = PelnoNex.UI.ListHelper.glob_imglist_small.Images[16];
            settings.DisplayStyle = ToolStripItemDisplayStyle.Image;
            settings.Image = PelnoNex.UI.ListHelper.glob_imglist_small.Images[19];

            // The lists are disabled until their data arrives for the selected connection. Upload
            // is enabled by a profile click.
            cars.Enabled = false;
            driver.Enabled = false;
            upload.Enabled = false;

            // Shown by OnConfigRecive only when the service exists and the user is an
            // administrator.
            servicecontrol.Visible = false;
            settings.Visible = false;

            LogView.Dock = DockStyle.Fill;
            CarsView.Dock = DockStyle.Fill;
            CardReadersView.Dock = DockStyle.Fill;
            CardReaderConnectionsView.Dock = DockStyle.Fill;
            ProfileOverviewView.Dock = DockStyle.Fill;

            AssView.Dock = DockStyle.Fill;
            UploadView.Dock = DockStyle.Fill;
            InfoView.Dock = DockStyle.Fill;
            FirstWait.Dock = DockStyle.Fill;
            FirstWait.Size = new Size(84, 135);


            // Builds one RemConInfo for each saved connection key by calling PhaseByUID. The same
            // step is repeated in OnClientConfigUpdateEvent to find changes.
            mRemConfig = new Dictionary<string, RemConInfo>();
            if (ClientInternal.myUserSettings.ConIndexer.Count > 0)
            {
                foreach (string ci in ClientInternal.myUserSettings.ConIndexer.Keys)
                {
                    RemConInfo rt = new RemConInfo();
                    rt.PhaseByUID(ci);
                    mRemConfig[ci] = rt;
                }
            }

            // Loads the public keys for signature checks from the program folder and logs, for
            // each generation, whether its checks will run or be skipped.
            ECPublicKeyHelper.InitECPublicKey(Program.PATHTOEXE, true);
            if(ECPublicKeyHelper.ECPublicKeyAvailable)
                Internal.LogInfoMessage("EC public key found. Generation 1 signatures will be checked.", true);
            else
                Internal.LogInfoMessage("EC public key not found. Will skip generation 1 signatures checks.", true);

            if (ECPublicKeyHelper.ECG2PublicKeyAvailable)
                Internal.LogInfoMessage("ECC for generation 2 found. Generation 2 signatures will be checked.", true);
            else
                Internal.LogInfoMessage("ECC for generation 2 not found. Will skip generation 2 signature checks.", true);
        }
        /// <summary>
        /// The Tag was set to the culture key when the language menu was built.
        /// </summary>
        internal void ActionChangeLngClick(object sender, EventArgs e)
        {
            Program.UpdateLanguageTo((sender as ToolStripMenuItem).Tag  as string);
        }

        /// <summary>
        /// Runs when the client settings change. It finds the connections that were added, changed
        /// or removed and rebuilds only their menus and connections.
        /// </summary>
        private void OnClientConfigUpdateEvent()
        {
            // Together these three checks return whenever the form is disposing, is disposed or is
            // shutting down, so Invoke is never called on a disposed form, where it would throw.
            // The same guard is used in the other handlers.
            if (this.IsDisposed && !mAppExit)
                return;
            if (this.Disposing || this.IsDisposed)
                return;
            if (mAppExit)
                return;
            // Settings updates may come from another thread. The menus can only be changed on the
            // UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new ClientInternal.ClientConfigUpdateDelegate(this.OnClientConfigUpdateEvent));
                return;
            }

            // nremc holds the fresh settings, nremcu the keys that are new or changed, and nremcr
            // the keys that no longer exist.
            Dictionary<string, RemConInfo> nremc = new Dictionary<string, RemConInfo>();
            List<string> nremcu = new List<string>();
            List<string> nremcr = new List<string>();

            if (ClientInternal.myUserSettings.ConIndexer.Count > 0)
            {
                foreach (string ci in ClientInternal.myUserSettings.ConIndexer.Keys)
                {
                    RemConInfo rt = new RemConInfo();
                    rt.PhaseByUID(ci);
                    // A key is counted as updated when mRemConfig lacks it or when CompareItem
                    // returns false for the old and the new entry.
                    if (!mRemConfig.ContainsKey(ci) || !mRemConfig[ci].CompareItem(rt))
                        if (!nremcu.Contains(ci))
                            nremcu.Add(ci);
                    nremc[ci] = rt;
                }
            }

            // Any key still in mRemConfig that is missing from the fresh settings is scheduled for
            // removal. For example, if mRemConfig holds A and C and the settings now hold a
            // changed A and a new B, then nremcu is [A, B] and nremcr is [C].
            foreach (string lci in mRemConfig.Keys)
            {
                if (!nremc.ContainsKey(lci))
                    if (!nremcr.Contains(lci))
                        nremcr.Add(lci);
            }


            if (nremcr.Count > 0 || nremcu.Count > 0)
            {
                if (nremcr.Count > 0)
                {
                    // For each removed connection, its profile items and its top menu entry are
                    // removed, its tracking entries are dropped and its connection is destroyed.
                    foreach (string lci in nremcr)
                    {
                        if (rem_dropdown_items.ContainsKey(lci) && rem_cons.ContainsKey(lci))
                            foreach (System.Windows.Forms.ToolStripItem xr in rem_dropdown_items[lci])
                            {
                                if (rem_cons[lci].DropDownItems.Contains(xr))
                                    rem_cons[lci].DropDownItems.Remove(xr);
                            }
                        if (rem_cons.ContainsKey(lci))
                            imNetzwerkToolStripMenuItem.DropDownItems.Remove(rem_cons[lci]);

                        if (rem_dropdown_items.ContainsKey(lci))
                            rem_dropdown_items.Remove(lci);

                        if (rem_cons.ContainsKey(lci))
                            rem_cons.Remove(lci);

                        // The settings entry is dropped before DestroyConnection runs, so later
                        // lookups in mRemConfig no longer see this connection.
                        if (mRemConfig.ContainsKey(lci))
                            mRemConfig.Remove(lci);

                        // close connection!!!
                        ClientInternal.ClientInterpretor.DestroyConnection(lci);
                    }
                }

                if (nremcu.Count > 0)
                {
                    foreach (string lci in nremcu)
                    {
                        // A new key is always stored, but menus and a connection are created only
                        // when it is Active. An inactive new entry stays in mRemConfig without any
                        // menu.
                        if (!mRemConfig.ContainsKey(lci))
                        {
                            mRemConfig[lci] = nremc[lci];
                            if (mRemConfig[lci].Active)
                            {
                                // generate Menu
                                ToolStripMenuItem tmp = new ToolStripMenuItem();
                                tmp.Text = mRemConfig[lci].Name;
                                tmp.Tag = lci;
                                tmp.Enabled = mRemConfig[lci].Active;
                                rem_cons[lci] = tmp;

                                imNetzwerkToolStripMenuItem.DropDownItems.Add(rem_cons[lci]);

                                GenerateSettingRem(lci);
                                ClientInternal.ClientInterpretor.InitConnection(mRemConfig[lci]);
                            }
                        }
                        else
                        {
                            // A changed connection is fully torn down first: its profile items,
                            // its menu entry and its tracking lists are removed.
                            if (rem_dropdown_items.ContainsKey(lci) && rem_cons.ContainsKey(lci))
                                foreach (System.Windows.Forms.ToolStripItem xr in rem_dropdown_items[lci])
                                {
                                    if (rem_cons[lci].DropDownItems.Contains(xr))
                                        rem_cons[lci].DropDownItems.Remove(xr);
                                }
                            if (rem_cons.ContainsKey(lci))
                                imNetzwerkToolStripMenuItem.DropDownItems.Remove(rem_cons[lci]);

                            if (rem_dropdown_items.ContainsKey(lci))
                                rem_dropdown_items.Remove(lci);

                            if (rem_cons.ContainsKey(lci))
                                rem_cons.Remove(lci);

                            // The new settings are stored before the old connection is destroyed.
                            // If the connection is still active, it is rebuilt with the same steps
                            // as a new one.
                            mRemConfig[lci] = nremc[lci];
                            // close connection
                            ClientInternal.ClientInterpretor.DestroyConnection(lci);

                            if (mRemConfig[lci].Active)
                            {
                                // generate Menu
                                ToolStripMenuItem tmp = new ToolStripMenuItem();
                                tmp.Text = mRemConfig[lci].Name;
                                tmp.Tag = lci;
                                tmp.Enabled = mRemConfig[lci].Active;
                                rem_cons[lci] = tmp;
                                imNetzwerkToolStripMenuItem.DropDownItems.Add(rem_cons[lci]);


                                GenerateSettingRem(lci);
                                ClientInternal.ClientInterpretor.InitConnection(mRemConfig[lci]);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// mAppExit is set first so that the running handlers and the CoreTimer loop stop before
        /// anything is torn down.
        /// </summary>
        private void UIMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            mAppExit = true;
            if (_th != null)
            {
                try
                {
                    // Waits up to 3000 ms for the loop to end, which normally takes under one 700
                    // ms sleep. After that the thread is aborted, and any exception from the join
                    // or the abort is ignored.
                    if (!_th.Join(3000))
                        _th.Abort();
                }
                catch
                {
                    // ignored
                }
                _th = null;
            }
            // The layout is saved before the connections are destroyed.
            SetPerformSet();
            // Runs after the timer thread is gone, because CoreTimer calls TimedCall on the
            // ClientInterpretor that this call sets to null.
            StopLocalClient();
        }

        /// <summary>
        /// The ReaderFinder and the ClientInterpretor are created and subscribed only when they are
        /// still null on ClientInternal, so handlers are not added twice. The menus are then built
        /// and the connections opened from mRemConfig.
        /// </summary>
        private void StartLocalClient()
        {
            if (ClientInternal.ClientReaderFinder == null)
            {
                ClientInternal.ClientReaderFinder = new Service.ReaderFinder();
                ClientInternal.ClientReaderFinder.OnAddReader += ClientReaderFinderOnAddReader;
                ClientInternal.ClientReaderFinder.OnFinderCompleted += ClientReaderFinderOnFinderCompleted;
                ClientInternal.ClientReaderFinder.OnRemoveReader += ClientReaderFinderOnRemoveReader;

            }

            if (ClientInternal.ClientInterpretor == null)
            {
                ClientInternal.ClientInterpretor = new Service.InterCom.ClientInterpretor();
                // Inter
                ClientInternal.ClientInterpretor.OnConfigRecive += OnConfigRecive;
                ClientInternal.ClientInterpretor.OnDisconnected += OnDisconnected;

                ClientInternal.ClientInterpretor.OnReciveEventDataEvent += OnReciveEventDataEvent;

                ClientInternal.ClientInterpretor.OnReciveSingelEventDataEvent += OnReciveSingelEventDataEvent;
                ClientInternal.ClientInterpretor.OnUnhandledInterComCommand += OnUnhandledInterComCommand;

                ClientInternal.ClientInterpretor.OnRemClientRelatetEvent += OnRemClientRelatetEvent;

                ClientInternal.ClientInterpretor.OnRequestRestartService += OnRequestRestartService;
                ClientInternal.ClientInterpretor.OnReciveCommandAcknowledgmentEvent += OnReciveCommandAcknowledgmentEvent;
                ClientInternal.ClientInterpretor.OnReciveCommandIdAcknowledgmentEvent += OnReciveCommandIdAcknowledgmentEvent;
                ClientInternal.ClientInterpretor.OnReciveCommandRefAcknowledgmentEvent += OnReciveCommandRefAcknowledgmentEvent;
                ClientInternal.ClientInterpretor.OnUnlookUIEvent += OnUnlookUIEvent;
                ClientInternal.ClientInterpretor.OnLookUIEvent += OnLookUIEvent;

                ClientInternal.ClientInterpretor.OnIntercomLogMessageEvent += OnIntercomLogMessageEvent;
                ClientInternal.ClientInterpretor.OnIntercomWLogMessageEvent += OnIntercomWLogMessageEvent;
                ClientInternal.ClientInterpretor.OnIntercomOtherUploadStateEvent += OnIntercomOtherUploadStateEvent;

                // Progress is started and stopped directly by the interpretor through these
                // events. Both methods marshal onto the UI thread themselves.
                ClientInternal.ClientInterpretor.StartProgressEvent += this.StartProgress;
                ClientInternal.ClientInterpretor.StopProgressEvent += this.StopProgress;
            }

            // The local menu and the remote menus must exist before InitConnections runs, because
            // OnConfigRecive expects their entries once a configuration arrives.
            GenerateSettingLocal();
            InitMenueEntrys();
            if (ClientInternal.ClientInterpretor != null)
                ClientInternal.ClientInterpretor.InitConnections(mRemConfig);

            // The CoreTimer loop is started once and lives until the form closes.
            if (_th == null)
            {
                _th = new Thread(CoreTimer);
                _th.Start();
            }
        }

        private void ClientInterpretor_OnIntercomLogMessageEvent(Service.InterCom.InterStructcs.LogMessage Data, string ConnectionIndex)
        {
        }

        /// <summary>
        /// Subscribed in StartLocalClient with an empty body, so a restart request is received and
        /// ignored.
        /// </summary>
        private void OnRequestRestartService(string ConnectionIndex)
        {
        }

        /// <summary>
        /// This handler and the two ReaderFinder handlers below are subscribed with empty bodies,
        /// so those finder events have no effect on this form.
        /// </summary>
        private void ClientReaderFinderOnRemoveReader(ExtReaderList Entry, string ConnectionIndex)
        {
        }

        private void ClientReaderFinderOnFinderCompleted(int NewReaders, int RemoveReaders, int ReadersCount,
            string ConnectionIndex)
        {
        }

        private void ClientReaderFinderOnAddReader(ExtReaderList Entry, string ConnectionIndex)
        {
        }

        /// <summary>
        /// Re-enables the status strip, the panel and the menu and stops the progress indicator. It
        /// is the counterpart of OnLookUIEvent.
        /// </summary>
        private void OnUnlookUIEvent()
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                Invoke(new ClientInterpretor.OnUnlookUIDelegate(this.OnUnlookUIEvent));
                return;
            }
            statusStrip1.Enabled = true;
            panel1.Enabled = true;
            menuStrip1.Enabled = true;
            StopProgress();
        }

        /// <summary>
        /// Disables the status strip, the panel and the menu and starts the progress indicator, so
        /// the user cannot act while the interpretor is busy.
        /// </summary>
        private void OnLookUIEvent()
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                Invoke(new ClientInterpretor.OnLookUIDelegate(this.OnLookUIEvent));
                return;
            }
            statusStrip1.Enabled = false;
            panel1.Enabled = false;
            menuStrip1.Enabled = false;
            StartProgress();
        }

        /// <summary>
        /// Reached from OnReciveEventDataEvent for "SWarnings" events and passes the warnings to
        /// the waiting view.
        /// </summary>
        private void OnServiceWarningsEvent(SWarnings Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnServiceWarningsEventDelegate(this.OnServiceWarningsEvent), new object[] { Data, ConnectionIndex });
                return;
            }
            FirstWait.SetServiceWarnings(Data.Warnings);
        }

        /// <summary>
        /// Marshals onto the UI thread. On the UI thread the call then returns without further
        /// work. The two acknowledgment handlers that follow behave the same way.
        /// </summary>
        private void OnReciveCommandRefAcknowledgmentEvent(CommandRefAcknowledgment Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveCommandRefAcknowledgmentDelegate(this.OnReciveCommandRefAcknowledgmentEvent), new object[] { Data, ConnectionIndex });

            }
        }

        private void OnReciveCommandIdAcknowledgmentEvent(CommandIdAcknowledgment Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveCommandIdAcknowledgmentDelegate(this.OnReciveCommandIdAcknowledgmentEvent), new object[] { Data, ConnectionIndex });

            }
        }

        /// <summary>
        /// Used both for upload state events from the interpretor and for the UploadDataEvent
        /// events that OnReciveEventDataEvent converts.
        /// </summary>
        private void OnIntercomOtherUploadStateEvent(OtherUploadStateEvent Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnIntercomOtherUploadStateEventDelegate(this.OnIntercomOtherUploadStateEvent), new object[] { Data, ConnectionIndex });
                return;
            }
            UploadView.OnIntercomOtherUploadStateEvent(Data);
        }

        /// <summary>
        /// Subscribed with an empty body, so these log messages are received and ignored.
        /// </summary>
        private void OnIntercomWLogMessageEvent(WLogMessage Data, string ConnectionIndex)
        {

        }

        /// <summary>
        /// Adds a received log message to the activity view.
        /// </summary>
        private void OnIntercomLogMessageEvent(Service.InterCom.InterStructcs.JsonData.LogMessage Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                // An exception from Invoke is swallowed, so a log message that arrives while the
                // form is going away is dropped and does not crash the sender.
                try
                {
                    this.Invoke(new ClientInterpretor.OnIntercomLogMessageEventDelegate(this.OnIntercomLogMessageEvent), new object[] { Data, ConnectionIndex });
                }
                catch { }
                return;
            }
            // The identifier is built before AddItem, so the log view receives the message with it
            // already set.
            Data.iUniqueMessageIdentify = Data.BuildiUniqueMessageIdentify();
            LogView.AddItem(Data);
        }

        /// <summary>
        /// "EditConfigItem" states go to the interpretor's UpdateCpmmandState on the calling
        /// thread, before the dispose guard and without touching the UI. All other states are shown
        /// in the vehicle and upload views.
        /// </summary>
        private void OnIntercomCommandAcknowledgmentEvent(CommandState Data, string ConnectionIndex)
        {
            if (Data.command == "EditConfigItem")
            {

                ClientInternal.ClientInterpretor.UpdateCpmmandState(Data);
                return;
            }
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveCommandStateDelegate(this.OnIntercomCommandAcknowledgmentEvent), new object[] { Data, ConnectionIndex });
                return;
            }
            CarsView.OnIntercomCommandAcknowledgmentEvent(Data);
            UploadView.OnIntercomCommandAcknowledgmentEvent(Data);
        }

        private void OnReciveCommandAcknowledgmentEvent(CommandAcknowledgment Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveCommandAcknowledgmentDelegate(this.OnReciveCommandAcknowledgmentEvent), new object[] { Data, ConnectionIndex });

            }
        }

        /// <summary>
        /// Shows the state of a remote connection in the status bar.
        /// </summary>
        private void OnRemClientRelatetEvent(RemClientRelatetEvent Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnRemClientRelatetEventDelegate(this.OnRemClientRelatetEvent), new object[] { Data, ConnectionIndex });
                return;
            }
            if (Data.Code == RemClientRelatetEventCode.Connected)
                state_conwith_msg.Text = T._("Verbindung ...");
            if (Data.Code == RemClientRelatetEventCode.Dirconnected)
                state_conwith_msg.Text = T._("Nicht verbunden!");
            if (Data.Code == RemClientRelatetEventCode.Deactivated)
                state_conwith_msg.Text = T._("Profil nicht Aktiv");
            if (Data.Code == RemClientRelatetEventCode.Error)
                state_conwith_msg.Text = T._("Serverfehler: ") + Data.ErrorMessage;
            // A login shows as green "N2, N1 (Email)", with empty parts left out. For example, N2
            // "B", N1 "A" and a blank Email show as "B, A". The return keeps the green colour.
            if (Data.Code == RemClientRelatetEventCode.LoginData)
            {
                state_conwith_msg.ForeColor = Color.Green;
                state_conwith_msg.Text = (!string.IsNullOrWhiteSpace(Data.LoginData.N2) ? Data.LoginData.N2 + ", " : "") + Data.LoginData.N1 + (!string.IsNullOrWhiteSpace(Data.LoginData.Email) ? " (" + Data.LoginData.Email + ")" : "");
                return;
            }
            // Every other code, including one matched by none of the checks above, leaves the text
            // red.
            state_conwith_msg.ForeColor = Color.Red;

        }

        /// <summary>
        /// Shows a notification for each state of a file reader device, with the drive name as the
        /// title.
        /// </summary>
        private void OnDigiDeviceStateEvent(object iData, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                Invoke(new ClientInterpretor.OnReciveDataDelegate(this.OnDigiDeviceStateEvent), new object[] { iData, ConnectionIndex });
                return;
            }
            // Uses an "as" cast and reads evD without a null test, so the payload is expected to
            // be a FileReaderStateEvent. A state other than "start", "file" or "end" shows
            // nothing.
            FileReaderStateEvent evD = iData as FileReaderStateEvent;

            if (evD.state == "start")
                Notify(evD.drivename, T._("{0} in Laufwerk {1} gefunden.", evD.detecteddrivetype ?? "", evD.drivename));
            if (evD.state == "file")
                Notify(evD.drivename, T._("{0} ({1}) vom {2} gelesen.", evD.datainfo.ident ?? "", evD.datainfo.filetype ?? "", evD.detecteddrivetype ?? ""));
            if (evD.state == "end")
                Notify(evD.drivename, T._("Sie können den {0} ({1}) nun vom PC trennen.", evD.detecteddrivetype ?? "", evD.drivename ?? ""));
        }

        /// <summary>
        /// "GetATR" starts the progress indicator, and "authok" or "autherror" stops it. Any other
        /// type does nothing.
        /// </summary>
        private void OnReciveCompanyCardCommandEvent(SmartCardCommand Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveCompanyCardCommandDelegate(this.OnReciveCompanyCardCommandEvent), new object[] { Data, ConnectionIndex });
                return;
            }
            if (Data.type == "GetATR")
            {
                this.StartProgress();
                Notify(!string.IsNullOrWhiteSpace(Data.vehiclename) ? Data.vehiclename : "", T._("Beginne Anmeldung ..."));
            }

            if (Data.type == "authok" || Data.type == "autherror")
            {
                if (Data.type == "authok")
                    Notify(!string.IsNullOrWhiteSpace(Data.vehiclename) ? Data.vehiclename : "", T._("Anmeldung erfolgreich"));
                if (Data.type == "autherror")
                    Notify(!string.IsNullOrWhiteSpace(Data.vehiclename) ? Data.vehiclename : "", T._("Anmeldung NICHT erfolgreich"));
                this.StopProgress();
            }
        }

        /// <summary>
        /// Passes reader add, remove and list events to ClientReaderFinder and keeps the
        /// per-connection reader cache in step.
        /// </summary>
        private void OnReaderFinderEvent(object iData, Event @event, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveDataEventDelegate(this.OnReaderFinderEvent), new object[] { iData, @event, ConnectionIndex });
                return;
            }
            ReaderFinderEvent rr = (ReaderFinderEvent)iData;
            if (!string.IsNullOrWhiteSpace(rr.type))
            {
                if (rr.type == "add" || rr.type == "remove")
                {
                    // Both "add" and "remove" are sent to FireElement. A removal also drops the
                    // cached reader state, and drops the row when the reader view shows this
                    // connection.
                    ClientInternal.ClientReaderFinder.FireElement(rr.type, rr.reader, ConnectionIndex);

                    if (rr.type == "remove")
                    {
                        if (ClientInternal.ClientInterpretor.ConReaders.ContainsKey(ConnectionIndex))
                            if (ClientInternal.ClientInterpretor.ConReaders[ConnectionIndex].ContainsKey(rr.reader.virtual_index))
                            {
                                ClientInternal.ClientInterpretor.ConReaders[ConnectionIndex].Remove(rr.reader.virtual_index);
                                if (CardReadersView.ConIndex == ConnectionIndex)
                                    CardReadersView.DelItem(new VisibleReaderState() { ReaderKey = rr.reader.virtual_index });
                            }
                    }

                }
                // A "list" event passes the whole reader list at once.
                if (rr.type == "list")
                {
                    ClientInternal.ClientReaderFinder.FireList(rr.type, rr.readers, ConnectionIndex);
                }
            }

        }

        /// <summary>
        /// Keeps the profile cache of a connection up to date and refreshes the profile view when
        /// it shows that connection.
        /// </summary>
        private void OnProfileEvent(object iData, Event @event, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveDataEventDelegate(this.OnProfileEvent), new object[] { iData, @event, ConnectionIndex });
                return;
            }

            // OVERVIEW
            if (!ClientInternal.ClientInterpretor.ConProfiles.ContainsKey(ConnectionIndex))
                ClientInternal.ClientInterpretor.ConProfiles[ConnectionIndex] = new Dictionary<string, ProfileOverview.VisibleProfileEvent>();

            // The original JSON tells whether iData is a list or a single profile. This matches
            // how OnReciveEventDataEvent deserialized it.
            if (@event.data.StartsWith("["))
            {
                List<ProfileOverview.VisibleProfileEvent> rr = (List<ProfileOverview.VisibleProfileEvent>)iData;

                // A list replaces the whole cache, keyed by profile. If the same profile appears
                // twice, the later row wins.
                ClientInternal.ClientInterpretor.ConProfiles[ConnectionIndex].Clear();
                foreach (ProfileOverview.VisibleProfileEvent row in rr)
                {
                    row.FillView();
                    ClientInternal.ClientInterpretor.ConProfiles[ConnectionIndex][row.profile] = row;
                }

                if (ProfileOverviewView.ConIndex == ConnectionIndex)
                {
                    ProfileOverviewView.ClearObjects();
                    if (ClientInternal.ClientInterpretor.ConProfiles.ContainsKey(ConnectionIndex))
                        foreach (ProfileOverview.VisibleProfileEvent row in ClientInternal.ClientInterpretor.ConProfiles[ConnectionIndex].Values)
                            ProfileOverviewView.ChangeItem(row);
                }
            }
            else
            {
                // A single profile is added or replaced without touching the others.
                ProfileOverview.VisibleProfileEvent rr = (ProfileOverview.VisibleProfileEvent)iData;
                rr.FillView();
                ClientInternal.ClientInterpretor.ConProfiles[ConnectionIndex][rr.profile] = rr;

                if (ProfileOverviewView.ConIndex == ConnectionIndex)
                    ProfileOverviewView.ChangeItem(rr);
            }
        }

        /// <summary>
        /// Keeps ConReaderInst for the connection up to date: "ConReadersEvent" sends the full
        /// list, and "ConReadersStateEvent" sends a single change. The dictionary is created first,
        /// so the lookups below always find it.
        /// </summary>
        private void OnReaderConDataEvent(object iData, Event @event, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveDataEventDelegate(this.OnReaderConDataEvent), new object[] { iData, @event, ConnectionIndex });
                return;
            }

            // OVERVIEW
            if (!ClientInternal.ClientInterpretor.ConReaderInst.ContainsKey(ConnectionIndex))
                ClientInternal.ClientInterpretor.ConReaderInst[ConnectionIndex] = new Dictionary<string, LoginForClient>();
            // A full list replaces every entry, keyed by index.
            if (@event.@event == "ConReadersEvent")
            {
                List<LoginForClient> rr = (List<LoginForClient>)iData;
                ClientInternal.ClientInterpretor.ConReaderInst[ConnectionIndex].Clear();
                foreach (LoginForClient row in rr)
                    ClientInternal.ClientInterpretor.ConReaderInst[ConnectionIndex][row.index] = row;
                // The view shows the list of the connection it belongs to.
                if (CardReaderConnectionsView.ConIndex == ConnectionIndex)
                {
                    CardReaderConnectionsView.ClearObjects();
                    if (ClientInternal.ClientInterpretor.ConReaderInst.ContainsKey(ConnectionIndex))
                        foreach (LoginForClient row in ClientInternal.ClientInterpretor.ConReaderInst[ConnectionIndex].Values)
                            CardReaderConnectionsView.ChangeItem(VisibleReaderConState.FromEvent(row));
                }
            }
            if (@event.@event == "ConReadersStateEvent")
            {
                LoginForClient rr = (LoginForClient)iData;

                // A removal is applied only when its conhandle equals the stored one. A late
                // removal for an index that has since been registered under a new handle is
                // therefore ignored.
                if (rr.eventtype == "remove")
                {
                    if (ClientInternal.ClientInterpretor.ConReaderInst[ConnectionIndex].ContainsKey(rr.index))
                        if (rr.conhandle == ClientInternal.ClientInterpretor.ConReaderInst[ConnectionIndex][rr.index].conhandle)
                        {
                            ClientInternal.ClientInterpretor.ConReaderInst[ConnectionIndex].Remove(rr.index);
                            if (CardReaderConnectionsView.ConIndex == ConnectionIndex)
                                CardReaderConnectionsView.DelItem(VisibleReaderConState.FromEvent(rr));
                        }
                }
                else
                {
                    // Any event type other than "remove" adds or replaces the entry.
                    ClientInternal.ClientInterpretor.ConReaderInst[ConnectionIndex][rr.index] = rr;
                    if (CardReaderConnectionsView.ConIndex == ConnectionIndex)
                        CardReaderConnectionsView.ChangeItem(VisibleReaderConState.FromEvent(rr));
                }
            }
        }

        /// <summary>
        /// Reader events that carry file data raise notifications. Events with only a reader key
        /// update the reader cache and the reader view.
        /// </summary>
        private void OnReaderStateEvent(object iData, Event @event, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnReciveDataEventDelegate(this.OnReaderStateEvent), new object[] { iData, @event, ConnectionIndex });
                return;
            }
            ReaderStateEvent rsev = ((ReaderStateEvent)iData);
            // When datainfo has a filetype, the event is only announced and is never cached.
            if (rsev.datainfo != null && !string.IsNullOrWhiteSpace(rsev.datainfo.filetype))
            {
                // For RFID tags, "finish" and "error" report the send result, and an event without
                // a datastate reports that a tag was detected.
                if (rsev.datainfo.filetype == "RFIDTag")
                {
                    if (!string.IsNullOrWhiteSpace(rsev.datastate))
                    {
                        if (rsev.datastate == "finish")
                            Notify(T._("RFIDTag gesendet"), rsev.datainfo.ident);
                        if (rsev.datastate == "error")
                        {
                            Notify(T._("RFIDTag NICHT gesendet"), rsev.datainfo.ident);
                            return;
                        }
                    }
                    else
                        Notify(T._("RFIDTag erkannt"), rsev.datainfo.ident);
                }
                else
                {
                    // For other file types, any datastate other than "finish", blank included, is
                    // reported as a failed read.
                    if (rsev.datastate == "finish")
                        Notify(rsev.datainfo.ident, T._("{0} erfolgreich Ausgelesen.", rsev.datainfo.ident ?? ""));
                    else
                        Notify(rsev.datainfo.ident, T._("{0} NICHT erfolgreich Ausgelesen.", rsev.datainfo.ident ?? ""));
                    return;
                }
            }
            else if (!string.IsNullOrWhiteSpace(rsev.readerkey))
            {
                // Reader states are cached per connection under readerkey, so the reader view can
                // be refilled when it switches to this connection. An event with neither file data
                // nor a reader key does nothing.
                if (!ClientInternal.ClientInterpretor.ConReaders.ContainsKey(ConnectionIndex))
                    ClientInternal.ClientInterpretor.ConReaders[ConnectionIndex] = new Dictionary<string, ReaderStateEvent>();
                ClientInternal.ClientInterpretor.ConReaders[ConnectionIndex][rsev.readerkey] = rsev;
                if (CardReadersView.ConIndex == ConnectionIndex)
                    CardReadersView.ChangeItem(VisibleReaderState.FromEvent(rsev));
            }
        }

        /// <summary>
        /// The delegate Notify uses to marshal itself onto the UI thread.
        /// </summary>
        private delegate void NotifyDelegate(string Title, string Body);

        /// <summary>
        /// Shows a sliding pop-up on the UI thread. Every notification in this form goes through
        /// here.
        /// </summary>
        private void Notify(string Title, string Body)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new UIMain.NotifyDelegate(Notify), new object[] { Title, Body });
                return;
            }
            Notification tt = new Notification(Title, Body, 5, FormAnimator.AnimationMethod.Slide,
                            FormAnimator.AnimationDirection.Up);
            tt.Show();
        }

        /// <summary>
        /// Wraps a single event in a list so that single events and batches share one dispatcher.
        /// </summary>
        private void OnReciveSingelEventDataEvent(Event Data, string ConnectionIndex)
        {
            List<Event> Datas = new List<Event>();
            Datas.Add(Data);
            this.OnReciveEventDataEvent(Datas, ConnectionIndex);
        }

        /// <summary>
        /// Serializes any object for logging with Internal.MinimizedJsonSettings. When
        /// serialization throws, it returns a message holding the exception text instead, so the
        /// caller always gets a string.
        /// </summary>
        internal string GetLogLine(object o)
        {
            string r = "";
            try
            {
                r = JsonConvert.SerializeObject(o, Internal.MinimizedJsonSettings);
            }
            catch (Exception ee)
            {
                r = "SerializeObject faild [" + Internal.ExceptionToString(ee) + "]";
            }
            return r;
        }
        /// <summary>
        /// Dispatches a batch by event name and deserializes each payload on the calling thread.
        /// The handlers it calls marshal onto the UI thread themselves. Event names are distinct,
        /// so each event reaches exactly one branch or none.
        /// </summary>
        private void OnReciveEventDataEvent(List<Event> Data, string ConnectionIndex)
        {
            // The exit check is done once for the whole batch. The check inside the loop stops the
            // batch when the form has been disposed without an exit.
            if (this.mAppExit)
                return;
            foreach (Event ev in Data)
            {
                if (IsDisposed && !mAppExit)
                    return;
                // Vehicle, assistant and item list events are processed only for
                // SelectedConnection. Other connections' lists are dropped, not cached.
                if (ev.@event == "VehicleAssistantList" && ClientInternal.ClientInterpretor.SelectedConnection == ConnectionIndex)
                    this.OnReciveVehicleAssistantListEvent(ev, ConnectionIndex);
                if (ev.@event == "VehicleList" && ClientInternal.ClientInterpretor.SelectedConnection == ConnectionIndex)
                    this.OnReciveVehicleListEvent(PusherHelper.Deserialize<List<Vehicle>>(ev.data), ConnectionIndex);
                if (ev.@event == "AssistantList" && ClientInternal.ClientInterpretor.SelectedConnection == ConnectionIndex)
                    this.OnReciveAssistantListEvent(PusherHelper.Deserialize<List<Assistant>>(ev.data), ConnectionIndex);
                if (ev.@event == "ItemListChange" && ClientInternal.ClientInterpretor.SelectedConnection == ConnectionIndex)
                    this.OnReciveItemListChangeEvent(ev, ConnectionIndex);

                // The events below are handled for every connection, not only the selected one.
                if (ev.@event == "LogMessage")
                    this.OnIntercomLogMessageEvent(PusherHelper.Deserialize<Service.InterCom.InterStructcs.JsonData.LogMessage>(ev.data), ConnectionIndex);


                if (ev.@event == "FileReaderStateEvent")
                {
                    this.OnDigiDeviceStateEvent(PusherHelper.Deserialize<FileReaderStateEvent>(ev.data), ConnectionIndex);

                }

                // Each file of an upload reports its result; the upload view keeps its rows under
                // the file's hash.
                if (ev.@event == "UploadDataEvent")
                {
                    var result = PusherHelper.Deserialize<FenveNor.Tacho.NCommands.UploadDataEvent>(ev.data);
                    // The upload result is mapped onto a file state. FileState is true only when
                    // datastate is "finish", and the file is identified by the CRC of its
                    // datainfo.
                    this.OnIntercomOtherUploadStateEvent(new OtherUploadStateEvent() { State = OtherUploadState.FileUploadState, FileState = result.datastate == "finish", File = new FenveNor.Tacho.Commands.UploadFile() { CRC = result.datainfo.crc } }, ConnectionIndex);
                }

                // Command states go through OnIntercomCommandAcknowledgmentEvent, which handles
                // "EditConfigItem" specially.
                if (ev.@event == "CommandState")
                    this.OnIntercomCommandAcknowledgmentEvent(PusherHelper.Deserialize<CommandState>(ev.data), ConnectionIndex);

                if (ev.@event == "SmartCardCommand")
                {
                    // A payload starting with "[" is a list of card commands, and each one is
                    // handled in order.
                    if(ev.data.StartsWith("["))
                        foreach (var cardito in PusherHelper.Deserialize<List<SmartCardCommand>>(ev.data))
                            this.OnReciveCompanyCardCommandEvent(cardito, ConnectionIndex);
                    else
                        this.OnReciveCompanyCardCommandEvent(PusherHelper.Deserialize<SmartCardCommand>(ev.data), ConnectionIndex);
                }

                if (ev.@event == "SWarnings")
                    this.OnServiceWarningsEvent(PusherHelper.Deserialize<SWarnings>(ev.data), ConnectionIndex);

                // Configuration payloads are turned into a ConfigManagerData and passed to the
                // interpretor for this connection. A single object is wrapped in a one-item list
                // first, so both shapes take the same path.
                if (ev.@event == "ntcconfig" && !string.IsNullOrWhiteSpace(ev.data))
                {

                    if (ev.data.StartsWith("["))
                    {
                        List<MivevioConfig> configs = PusherHelper.Deserialize<List<MivevioConfig>>(ev.data);
                        ConfigManagerData Data1 = Internal.CfgMan.InterComDataToConfig(configs);
                        ClientInternal.ClientInterpretor.UpdateConfig(Data1, ConnectionIndex);
                    }
                    else
                    {
                        MivevioConfig config = PusherHelper.Deserialize<MivevioConfig>(ev.data);
                        var x = new List<MivevioConfig>();
                        x.Add(config);
                        ConfigManagerData Data1 = Internal.CfgMan.InterComDataToConfig(x);
                        ClientInternal.ClientInterpretor.UpdateConfig(Data1, ConnectionIndex);
                    }
                }
                // The same JSON-shape test is repeated in OnProfileEvent to know which type it was
                // given.
                if (ev.@event == "profileevent")
                {
                    if (ev.data.StartsWith("["))
                    {
                        List<ProfileOverview.VisibleProfileEvent> profiles = PusherHelper.Deserialize<List<ProfileOverview.VisibleProfileEvent>>(ev.data);
                        this.OnProfileEvent(profiles, ev, ConnectionIndex);
                    }
                    else
                    {
                        ProfileOverview.VisibleProfileEvent profile = PusherHelper.Deserialize<ProfileOverview.VisibleProfileEvent>(ev.data);
                        this.OnProfileEvent(profile, ev, ConnectionIndex);
                    }
                }

                // Full reader connection lists and single changes share one handler, which tells
                // them apart by event name.
                if (ev.@event == "ConReadersEvent")
                {

                    List<LoginForClient> logins = PusherHelper.Deserialize<List<LoginForClient>>(ev.data);
                    this.OnReaderConDataEvent(logins, ev, ConnectionIndex);
                }
                if (ev.@event == "ConReadersStateEvent")
                {

                    LoginForClient login = PusherHelper.Deserialize<LoginForClient>(ev.data);
                    this.OnReaderConDataEvent(login, ev, ConnectionIndex);
                }

                // The event name here is matched exactly as written.
                if (ev.@event == "ReaderFindereEvent")
                {
                    this.OnReaderFinderEvent(PusherHelper.Deserialize<ReaderFinderEvent>(ev.data), ev, ConnectionIndex);
                }
                // A list of reader states is handled entry by entry, in order.
                if (ev.@event == "ReaderStateEvent")
                {
                    if (ev.data.StartsWith("["))
                    {
                        List<ReaderStateEvent> states = PusherHelper.Deserialize<List<ReaderStateEvent>>(ev.data);
                        foreach (ReaderStateEvent rdrd in states)
                            this.OnReaderStateEvent(rdrd, ev, ConnectionIndex);
                    }
                    else
                    {
                        ReaderStateEvent state = PusherHelper.Deserialize<ReaderStateEvent>(ev.data);
                        this.OnReaderStateEvent(state, ev, ConnectionIndex);
                    }

                }
            }
        }

        /// <summary>
        /// Unpacks nested "VehicleList" and "AssistantList" events, but only for the selected
        /// connection. Nested events are read only when ShouldSerializeevents returns true.
        /// </summary>
        private void OnReciveVehicleAssistantListEvent(Event Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            // The connection is checked before Invoke, so events for other connections never reach
            // the UI thread.
            if (ClientInternal.ClientInterpretor.SelectedConnection == ConnectionIndex)
            {
                if (InvokeRequired)
                {
                    this.Invoke(new ClientInterpretor.OnReciveSingelEventDataDelegate(this.OnReciveVehicleAssistantListEvent), new object[] { Data, ConnectionIndex });
                    return;
                }
                if (Data.ShouldSerializeevents())
                {
                    foreach (Event ev in Data.events)
                    {
                        if (ev.@event == "VehicleList")
                            this.OnReciveVehicleListEvent(PusherHelper.Deserialize<List<Vehicle>>(ev.data), ConnectionIndex);
                        if (ev.@event == "AssistantList")
                            this.OnReciveAssistantListEvent(PusherHelper.Deserialize<List<Assistant>>(ev.data), ConnectionIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole vehicle list of the selected connection and enables the vehicle
        /// entry.
        /// </summary>
        private void OnReciveVehicleListEvent(List<Vehicle> Data, string ConnectionIndex)
        {
            if (ClientInternal.ClientInterpretor.SelectedConnection == ConnectionIndex)
            {
                if (IsDisposed && !mAppExit)
                    return;
                if (Disposing || IsDisposed)
                    return;
                if (mAppExit)
                    return;
                if ((InvokeRequired))
                {
                    this.Invoke(new ClientInterpretor.OnReciveVehicleListDelegate(this.OnReciveVehicleListEvent), new object[] { Data, ConnectionIndex });
                    return;
                }

                // The view and the dictionary are rebuilt from scratch. If an Id appears twice,
                // the last vehicle wins, so Ids 5, 5 and 7 give two rows.
                CarsView.ClearObjects();
                _Vehicles = new Dictionary<UInt32, Vehicle>();
                foreach (Vehicle i in Data)
                    _Vehicles[i.Id] = i;
                CarsView.AddItem(_Vehicles.Values.ToList());
                cars.Enabled = true;
            }
        }

        /// <summary>
        /// Applies incremental updates to the cached vehicles and assistants and sends only the
        /// changed items to the views.
        /// </summary>
        private void OnReciveItemListChangeEvent(Event Data, string ConnectionIndex)
        {
            if (ClientInternal.ClientInterpretor.SelectedConnection == ConnectionIndex)
            {
                if (IsDisposed && !mAppExit)
                    return;
                if (Disposing || IsDisposed)
                    return;
                if (mAppExit)
                    return;
                if ((InvokeRequired))
                {
                    this.Invoke(new ClientInterpretor.OnReciveSingelEventDataDelegate(this.OnReciveItemListChangeEvent), new object[] { Data, ConnectionIndex });
                    return;
                }

                // Fast updates are collected and merged only after the loop, so each one lands on
                // top of any full VehicleUpdate in the same batch. If the batch has a fast update
                // that turns the ignition on for Id 9 and then a full update with the ignition
                // off, the result is the full record with the ignition on.
                List<Vehicle> FastTmp = new List<Vehicle>();

                Dictionary<UInt32, Vehicle> Tmp = new Dictionary<UInt32, Vehicle>();
                Dictionary<UInt32, Assistant> Tmp1 = new Dictionary<UInt32, Assistant>();

                if (Data.ShouldSerializeevents())
                {
                    foreach (Event ev in Data.events)
                    {
                        if (ev.@event == "VehicleFastUpdate")
                        {
                            FastTmp.Add(PusherHelper.Deserialize<Vehicle>(ev.data));
                        }
                        // A full update replaces the cached vehicle, or adds it when the Id is
                        // new.
                        if (ev.@event == "VehicleUpdate")
                        {
                            _Vehicles[ev.itemid] = PusherHelper.Deserialize<Vehicle>(ev.data);
                            Tmp[ev.itemid] = _Vehicles[ev.itemid];
                        }

                        if (ev.@event == "AssistantUpdate")
                        {
                            _Assistants[ev.itemid] = PusherHelper.Deserialize<Assistant>(ev.data);
                            Tmp1[ev.itemid] = _Assistants[ev.itemid];
                        }
                    }
                }

                // Fast updates copy only the online feature, the ignition, driver.warn and
                // codriver.warn states and both driver numbers onto the cached vehicle. A fast
                // update for an unknown Id is ignored.
                foreach (Vehicle VehicleX in FastTmp)
                {
                    if (_Vehicles.ContainsKey(VehicleX.Id))
                    {
                        Vehicle _tmp = _Vehicles[VehicleX.Id];
                        // A feature or state is added or removed only when its value differs, so
                        // unchanged flags are not touched.
                        if (_tmp.Checkfeature("unit.tacho.online") != VehicleX.Checkfeature("unit.tacho.online"))
                        {
                            if (VehicleX.Checkfeature("unit.tacho.online"))
                                _tmp.AddFeature("unit.tacho.online");
                            else
                                _tmp.RemoveFeature("unit.tacho.online");
                        }

                        if (_tmp.Checkstate("ignition") != VehicleX.Checkstate("ignition"))
                        {
                            if (VehicleX.Checkstate("ignition"))
                                _tmp.AddState("ignition");
                            else
                                _tmp.RemoveState("ignition");
                        }


                        if (_tmp.Checkstate("driver.warn") != VehicleX.Checkstate("driver.warn"))
                        {
                            if (VehicleX.Checkstate("driver.warn"))
                                _tmp.AddState("driver.warn");
                            else
                                _tmp.RemoveState("driver.warn");
                        }
                        if (_tmp.Checkstate("codriver.warn") != VehicleX.Checkstate("codriver.warn"))
                        {
                            if (VehicleX.Checkstate("codriver.warn"))
                                _tmp.AddState("codriver.warn");
                            else
                                _tmp.RemoveState("codriver.warn");
                        }
                        _tmp.DriverNumber = VehicleX.DriverNumber;
                        _tmp.CoDriverNumber = VehicleX.CoDriverNumber;
                        _Vehicles[VehicleX.Id] = _tmp;
                        Tmp[VehicleX.Id] = _Vehicles[VehicleX.Id];
                    }
                }

                // Only items that changed in this batch are sent to the views. An empty batch
                // leaves both views untouched.
                if (Tmp1.Count > 0)
                    AssView.ChangeItem(Tmp1.Values.ToList());


                if (Tmp.Count > 0)
                    CarsView.ChangeItem(Tmp.Values.ToList());
            }
        }

        /// <summary>
        /// Replaces the whole assistant list of the selected connection and enables the driver
        /// entry. A duplicate Id keeps its last entry.
        /// </summary>
        private void OnReciveAssistantListEvent(List<Assistant> Data, string ConnectionIndex)
        {
            if (ClientInternal.ClientInterpretor.SelectedConnection == ConnectionIndex)
            {
                if (IsDisposed && !mAppExit)
                    return;
                if (Disposing || IsDisposed)
                    return;
                if (mAppExit)
                    return;
                if ((InvokeRequired))
                {
                    this.Invoke(new ClientInterpretor.OnReciveAssistantListDelegate(this.OnReciveAssistantListEvent), new object[] { Data, ConnectionIndex });
                    return;
                }
                AssView.ClearObjects();
                _Assistants = new Dictionary<UInt32, Assistant>();
                foreach (Assistant i in Data)
                    _Assistants[i.Id] = i;
                AssView.AddItem(_Assistants.Values.ToList());
                driver.Enabled = true;
            }
        }

        /// <summary>
        /// This handler and OnDisconnected only marshal onto the UI thread. On the UI thread they
        /// return without further work.
        /// </summary>
        private void OnUnhandledInterComCommand(TransferConainter Data, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnUnhandledInterComCommandDelegate(this.OnUnhandledInterComCommand), new object[] { Data, ConnectionIndex });

            }
        }

        private void OnDisconnected(string Client, string ConnectionIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnDisconnectedDelegate(this.OnDisconnected), new object[] { Client, ConnectionIndex });

            }
        }

        /// <summary>
        /// Runs once at startup and builds a top entry and a settings submenu for each active
        /// connection. OnClientConfigUpdateEvent repeats the same steps for connections added
        /// later.
        /// </summary>
        private void InitMenueEntrys()
        {
            foreach (KeyValuePair<string, RemConInfo> ri in mRemConfig)
            {
                if (ri.Value.Active)
                {
                    // generate Menu
                    ToolStripMenuItem tmp = new ToolStripMenuItem();
                    tmp.Text = ri.Value.Name;
                    tmp.Tag = ri.Key;
                    tmp.Enabled = ri.Value.Active;
                    rem_cons[ri.Key] = tmp;
                    imNetzwerkToolStripMenuItem.DropDownItems.Add(rem_cons[ri.Key]);
                    GenerateSettingRem(ri.Key);
                }
            }
        }

        /// <summary>
        /// The four local entries stay disabled until OnConfigRecive receives the "LOCAL"
        /// configuration. The separator is added last, so the profile items added later appear
        /// below it.
        /// </summary>
        private void GenerateSettingLocal()
        {
            local_conopts = new ToolStripMenuItem();
            local_conopts.Text = T._("Einstellungen");
            local_conopts.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            local_conopts.Image = PelnoNex.UI.ListHelper.glob_imglist_small.Images[19];
            local_conopts.Tag = "LOCAL";
            local_conopts.Enabled = false;
            local_conopts.Click += new EventHandler(rem_profile_opt_Click);

            var toolStripSeparator = new ToolStripSeparator();
            toolStripSeparator.Name = "sep";

            manage_local.DropDownItems.Add(local_conopts);

            local_readers = new ToolStripMenuItem();
            local_readers.Text = T._("Kartenleser");
            local_readers.Tag = "LOCAL";
            local_readers.Enabled = false;
            local_readers.Click += new EventHandler(rem_profile_readers_Click);
            manage_local.DropDownItems.Add(local_readers);

            local_readerscon = new ToolStripMenuItem();
            local_readerscon.Text = T._("Kartenleser-Verbindungen");
            local_readerscon.Tag = "LOCAL";
            local_readerscon.Enabled = false;
            local_readerscon.Click += new EventHandler(rem_profile_readerscon_Click);
            manage_local.DropDownItems.Add(local_readerscon);

            local_profiles = new ToolStripMenuItem();
            local_profiles.Text = T._("Konfigurationsprofile");
            local_profiles.Tag = "LOCAL";
            local_profiles.Enabled = false;
            local_profiles.Click += new EventHandler(rem_profile_overview_Click);
            manage_local.DropDownItems.Add(local_profiles);

            manage_local.DropDownItems.Add(toolStripSeparator);
        }
        /// <summary>
        /// Expects rem_cons[cindex] to exist. It adds the settings, card reader, reader connection
        /// and profile entries plus a separator, each tagged with the connection index that the
        /// click handlers read back as a string.
        /// </summary>
        private void GenerateSettingRem(string cindex)
        {
            ToolStripMenuItem my_rem_cons_opts = new ToolStripMenuItem();
            my_rem_cons_opts.Text = T._("Einstellungen");
            my_rem_cons_opts.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            my_rem_cons_opts.Image = PelnoNex.UI.ListHelper.glob_imglist_small.Images[19];
            my_rem_cons_opts.Tag = cindex;
            my_rem_cons_opts.Enabled = false;
            my_rem_cons_opts.Click += new EventHandler(rem_profile_opt_Click);

            // Storing the entry by index lets OnConfigRecive enable it. Calling this again for the
            // same index overwrites the stored entries.
            rem_cons_opts[cindex] = my_rem_cons_opts;

            rem_cons[cindex].DropDownItems.Add(rem_cons_opts[cindex]);


            ToolStripMenuItem my_rem_cons_readers = new ToolStripMenuItem();
            my_rem_cons_readers.Text = T._("Kartenleser");
            my_rem_cons_readers.Tag = cindex;
            my_rem_cons_readers.Enabled = false;
            my_rem_cons_readers.Click += new EventHandler(rem_profile_readers_Click);

            rem_cons_readers[cindex] = my_rem_cons_readers;

            rem_cons[cindex].DropDownItems.Add(rem_cons_readers[cindex]);


            ToolStripMenuItem my_rem_cons_readerscon = new ToolStripMenuItem();
            my_rem_cons_readerscon.Text = T._("Kartenleser-Verbindungen");
            my_rem_cons_readerscon.Tag = cindex;
            my_rem_cons_readerscon.Enabled = false;
            my_rem_cons_readerscon.Click += new EventHandler(rem_profile_readerscon_Click);

            rem_cons_readerscon[cindex] = my_rem_cons_readerscon;

            rem_cons[cindex].DropDownItems.Add(rem_cons_readerscon[cindex]);

            ToolStripMenuItem my_rem_cons_profilesov = new ToolStripMenuItem();
            my_rem_cons_profilesov.Text = T._("Konfigurationsprofile");
            my_rem_cons_profilesov.Tag = cindex;
            my_rem_cons_profilesov.Enabled = false;
            my_rem_cons_profilesov.Click += new EventHandler(rem_profile_overview_Click);

            rem_cons_profilesov[cindex] = my_rem_cons_profilesov;

            rem_cons[cindex].DropDownItems.Add(rem_cons_profilesov[cindex]);


            ToolStripSeparator my_rem_cons_optspacer = new ToolStripSeparator();
            my_rem_cons_optspacer.Name = "sep";

            rem_cons_optspacer[cindex] = my_rem_cons_optspacer;
            rem_cons[cindex].DropDownItems.Add(rem_cons_optspacer[cindex]);
        }


        /// <summary>
        /// Checks whether the current Windows identity has the built-in Administrators role. The
        /// service menu is shown only then.
        /// </summary>
        public bool IsAdministrator()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            var principal = new System.Security.Principal.WindowsPrincipal(identity);

            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Rebuilds the profile items of one connection from LastConfig, enables that connection's
        /// settings entries and, the first time any configuration arrives, selects its first
        /// profile.
        /// </summary>
        private void OnConfigRecive(ConfigManagerData Data, string ConIndex)
        {
            if (IsDisposed && !mAppExit)
                return;
            if (Disposing || IsDisposed)
                return;
            if (mAppExit)
                return;
            if (InvokeRequired)
            {
                this.Invoke(new ClientInterpretor.OnConfigReciveDelegate(this.OnConfigRecive), new object[] { Data, ConIndex });
                return;
            }

            // A new controller is created on every configuration. The service menu appears only
            // when the service is available and the user is an administrator.
            NService = new NServiceController(Program.SERVICE_NAME);
            if (NService.ServiceAvaibel && IsAdministrator())
                servicecontrol.Visible = true;

            // The strips were hidden in UIMain_Load and appear with the first configuration.
            menuStrip1.Visible = true;
            statusStrip1.Visible = true;


            // The previous profile items of this connection are removed before new ones are built,
            // so repeated configurations do not duplicate them.
            if (ConIndex == "LOCAL")
            {
                if (rem_dropdown_items.ContainsKey("LOCAL"))
                    foreach (var ddi in rem_dropdown_items["LOCAL"])
                    {
                        if (manage_local.DropDownItems.Contains(ddi))
                            manage_local.DropDownItems.Remove(ddi);
                    }
               
                rem_dropdown_items["LOCAL"] = new List<ToolStripItem>();
            }
            else
            {
                if (rem_dropdown_items.ContainsKey(ConIndex))
                    foreach (var ddi in rem_dropdown_items[ConIndex])
                    {
                        if (rem_cons[ConIndex].DropDownItems.Contains(ddi))
                            rem_cons[ConIndex].DropDownItems.Remove(ddi);
                    }
                rem_dropdown_items[ConIndex] = new List<ToolStripItem>();
            }

            // Expects LastConfig to hold ConIndex. For a remote connection it also expects
            // GenerateSettingRem to have run, because rem_cons and the rem_cons_* entries are
            // indexed directly below.
            foreach (string key in ClientInternal.ClientInterpretor.LastConfig[ConIndex].Instanzes.Keys)
            {
                ToolStripMenuItem tmp = new ToolStripMenuItem();
                tmp.Text = ClientInternal.ClientInterpretor.LastConfig[ConIndex].Instanzes[key].name;
                // The Tag holds the connection index and the profile key. rem_profile_Click and
                // local_profile_Click read both parts back.
                tmp.Tag = new string[2] { ConIndex, key };
                if (ConIndex == "LOCAL")
                    tmp.Click += new EventHandler(local_profile_Click);
                else
                    tmp.Click += new EventHandler(rem_profile_Click);
                if (ConIndex == "LOCAL")
                    rem_dropdown_items[ConIndex].Add(tmp);
                else
                    rem_dropdown_items[ConIndex].Add(tmp);
            }

            if (ConIndex != "LOCAL")
            {
                rem_cons_opts[ConIndex].Enabled = true;
                rem_cons_readers[ConIndex].Enabled = true;
                rem_cons_readerscon[ConIndex].Enabled = true;
                rem_cons_profilesov[ConIndex].Enabled = true;
            }
            else
            {
                local_conopts.Enabled = true;
                local_readers.Enabled = true;
                local_readerscon.Enabled = true;
                local_profiles.Enabled = true;
            }

            // The items are added in the order LastConfig lists them, so the first one is the
            // profile chosen automatically.
            foreach (ToolStripItem r in rem_dropdown_items[ConIndex])
            {
                if (ConIndex != "LOCAL")
                    rem_cons[ConIndex].DropDownItems.Add(r);
                else
                    manage_local.DropDownItems.Add(r);
                // The click handler is called directly with this item. It marks it, selects its
                // connection and sends the profile change.
                if (FirstSel == "")
                {
                    string[] det = (string[])r.Tag;
                    FirstSel = det[1];

                    FirstWait.AutoSelectProfile("???Instanzname???", r.Text);

                    if (ConIndex != "LOCAL")
                        rem_profile_Click(r, null);
                    else
                        local_profile_Click(r, null);
                }
            }
            // The warning is shown when neither this configuration nor any earlier one offered a
            // profile.
            if (FirstSel == "")
            {
                FirstWait.NoProfileWarning(ConIndex);
            }


        }

        /// <summary>
        /// Destroys every connection and clears the shared interpretor. StartLocalClient would
        /// create a new one.
        /// </summary>
        private void StopLocalClient()
        {
            if (ClientInternal.ClientInterpretor != null)
                ClientInternal.ClientInterpretor.DestroyConnection();
            ClientInternal.ClientInterpretor = null;
        }

        /// <summary>
        /// Only one profile item stays highlighted. The previous one goes back to black unless it
        /// is the same item.
        /// </summary>
        private void MarkProfileToolStrip(object sender)
        {
            if (m_LastProfileMark != null && m_LastProfileMark != (ToolStripMenuItem)sender)
                m_LastProfileMark.ForeColor = Color.Black;
            m_LastProfileMark = (ToolStripMenuItem)sender;
            m_LastProfileMark.ForeColor = mark_color;
        }

        /// <summary>
        /// Opens the settings dialog for the connection in Tag, but only after its configuration
        /// has arrived.
        /// </summary>
        private void rem_profile_opt_Click(object sender, EventArgs e)
        {
            string ConnectionIndex = (string)((ToolStripMenuItem)sender).Tag;

            if (ClientInternal.ClientInterpretor.LastConfig.ContainsKey(ConnectionIndex))
            {
                BasicConfigurationForm bcf = new BasicConfigurationForm(ConnectionIndex);
                bcf.ShowDialog();
            }
        }

        /// <summary>
        /// Switches the profile view to this connection, refills it from the cached profiles and
        /// shows it. The view's ConIndex also decides which later events update it live.
        /// </summary>
        private void rem_profile_overview_Click(object sender, EventArgs e)
        {
            string ConnectionIndex = (string)((ToolStripMenuItem)sender).Tag;

            if (ClientInternal.ClientInterpretor.LastConfig.ContainsKey(ConnectionIndex))
            {
                // show form in panel
                ProfileOverviewView.ConIndex = ConnectionIndex;

                ProfileOverviewView.ClearObjects();
                if (ClientInternal.ClientInterpretor.ConProfiles.ContainsKey(ProfileOverviewView.ConIndex))
                    foreach (var rx in ClientInternal.ClientInterpretor.ConProfiles[ProfileOverviewView.ConIndex].Values)
                        ProfileOverviewView.ChangeItem(rx);

                this.panel1.AddUserControl(ProfileOverviewView);
            }
        }



        /// <summary>
        /// Points the reader connection view at this connection and refills it from ConReaderInst
        /// before showing it.
        /// </summary>
        private void rem_profile_readerscon_Click(object sender, EventArgs e)
        {
            string ConnectionIndex = (string)((ToolStripMenuItem)sender).Tag;

            if (ClientInternal.ClientInterpretor.LastConfig.ContainsKey(ConnectionIndex))
            {
                // show form in panel
                CardReaderConnectionsView.ConIndex = ConnectionIndex;

                CardReaderConnectionsView.ClearObjects();
                if (ClientInternal.ClientInterpretor.ConReaderInst.ContainsKey(CardReaderConnectionsView.ConIndex))
                    foreach (LoginForClient rx in ClientInternal.ClientInterpretor.ConReaderInst[CardReaderConnectionsView.ConIndex].Values)
                        CardReaderConnectionsView.ChangeItem(VisibleReaderConState.FromEvent(rx));

                this.panel1.AddUserControl(CardReaderConnectionsView);
            }
        }

        /// <summary>
        /// Points the reader view at this connection and refills it from ConReaders before showing
        /// it.
        /// </summary>
        private void rem_profile_readers_Click(object sender, EventArgs e)
        {
            string ConnectionIndex = (string)((ToolStripMenuItem)sender).Tag;

            if (ClientInternal.ClientInterpretor.LastConfig.ContainsKey(ConnectionIndex))
            {
                // show form in panel
                CardReadersView.ConIndex = ConnectionIndex;

                CardReadersView.ClearObjects();
                if (ClientInternal.ClientInterpretor.ConReaders.ContainsKey(CardReadersView.ConIndex))
                    foreach (ReaderStateEvent rx in ClientInternal.ClientInterpretor.ConReaders[CardReadersView.ConIndex].Values)
                        CardReadersView.ChangeItem(VisibleReaderState.FromEvent(rx));

                this.panel1.AddUserControl(CardReadersView);
            }
        }
        /// <summary>
        /// Background loop that calls the interpretor's TimedCall. The first call happens at once,
        /// and later calls need more than 1 s to have passed, checked every 700 ms. Checks at 0.7 s
        /// and 1.4 s mean calls come about every 1.4 s.
        /// </summary>
        private void CoreTimer()
        {
            int s = 1;
            DateTime last_time_call = DateTime.MinValue;
            do
            {
                TimeSpan diff = DateTime.Now.Subtract(last_time_call);
                if (diff.TotalSeconds > s || last_time_call == DateTime.MinValue)
                {
                    last_time_call = DateTime.Now;
                    ClientInternal.ClientInterpretor.TimedCall();
                }

                // Leaves the loop as soon as the form is disposing, disposed or exiting.
                // FormClosing waits for this.
                if ((IsDisposed && !mAppExit) || Disposing || IsDisposed || mAppExit)
                    break;
                Thread.Sleep(700);
            } while (!mAppExit);
        }

        /// <summary>
        /// Selects a remote profile: it marks the item, makes the connection the selected one,
        /// refreshes the side views that show it and asks the connection to change profile.
        /// </summary>
        private void rem_profile_Click(object sender, EventArgs e)
        {
            MarkProfileToolStrip(sender);
            string[] det = (string[])((ToolStripMenuItem)sender).Tag;

            // Nothing happens when the profile key is no longer in that connection's
            // configuration.
            if (ClientInternal.ClientInterpretor.LastConfig[det[0]].Instanzes.ContainsKey(det[1]))
            {
                ClientInternal.ClientInterpretor.SelectedConnection = det[0];

                state_conwith.Text = T._("Netzwerk") + " -> " + mRemConfig[det[0]].Name + " -> " +
                                     ClientInternal.ClientInterpretor.LastConfig[det[0]].Instanzes[det[1]].name;
                state_conwith_msg.Text = "";

                // Side views that already show this connection are refilled from the caches. Views
                // showing other connections are left alone.
                if (CardReadersView.ConIndex == ClientInternal.ClientInterpretor.SelectedConnection)
                {
                    CardReadersView.ClearObjects();
                    if (ClientInternal.ClientInterpretor.ConReaders.ContainsKey(ClientInternal.ClientInterpretor.SelectedConnection))
                        foreach (ReaderStateEvent rx in ClientInternal.ClientInterpretor.ConReaders[
                                                                                            ClientInternal.ClientInterpretor.SelectedConnection].Values)
                            CardReadersView.ChangeItem(VisibleReaderState.FromEvent(rx));
                }

                if (CardReaderConnectionsView.ConIndex == ClientInternal.ClientInterpretor.SelectedConnection)
                {
                    CardReaderConnectionsView.ClearObjects();
                    if (ClientInternal.ClientInterpretor.ConReaderInst.ContainsKey(ClientInternal.ClientInterpretor.SelectedConnection))
                        foreach (LoginForClient rx in ClientInternal.ClientInterpretor.ConReaderInst[
                                                                                                ClientInternal.ClientInterpretor.SelectedConnection].Values)
                            CardReaderConnectionsView.ChangeItem(VisibleReaderConState.FromEvent(rx));

                }
                // The profile view is only cleared here. The profile events that follow refill it.
                if (ProfileOverviewView.ConIndex == ClientInternal.ClientInterpretor.SelectedConnection)
                {
                    ProfileOverviewView.ClearObjects();
                }

                // The profile key is sent as bytes in Encoding.Default, so the bytes depend on the
                // system's default encoding.
                ClientInternal.ClientInterpretor.SendData(new Service.InterCom.TransferConainter(InterComCommandCode.ChangeProfil, Encoding.Default.GetBytes(det[1])));

                // The vehicle and driver entries stay disabled until the new connection sends its
                // lists. Upload is available immediately.
                cars.Enabled = false;
                driver.Enabled = false;

                upload.Enabled = true;
            }
        }

        /// <summary>
        /// The local version of rem_profile_Click. It selects the "LOCAL" connection and sends the
        /// profile change without refreshing the side views.
        /// </summary>
        private void local_profile_Click(object sender, EventArgs e)
        {
            MarkProfileToolStrip(sender);
            string[] det = (string[])((ToolStripMenuItem)sender).Tag;

            if (ClientInternal.ClientInterpretor.LastConfig[det[0]].Instanzes.ContainsKey(det[1]))
            {
                ClientInternal.ClientInterpretor.SelectedConnection = det[0];

                state_conwith.Text = T._("Dieser PC") + " -> " +
                                     ClientInternal.ClientInterpretor.LastConfig[det[0]].Instanzes[det[1]].name;
                state_conwith_msg.Text = "";
                ClientInternal.ClientInterpretor.SendData(new Service.InterCom.TransferConainter(InterComCommandCode.ChangeProfil, Encoding.Default.GetBytes(det[1])));

                cars.Enabled = false;
                driver.Enabled = false;

                upload.Enabled = true;
            }
        }


        /// <summary>
        /// Hides the strips and shows the waiting view until the first configuration arrives. It
        /// then listens for settings changes and starts the client.
        /// </summary>
        private void UIMain_Load(object sender, EventArgs e)
        {
            menuStrip1.Visible = false;
            statusStrip1.Visible = false;

            FirstWait.WaitMessage();
            MarkToolStrip(homeToolStripMenuItem);
            this.panel1.AddUserControl(FirstWait);
            this.panel1.StyleNavMDI();

            // Subscribed before StartLocalClient, so a settings change from then on is reflected
            // in the menus.
            ClientInternal.OnClientConfigUpdateEvent += new ClientInternal.ClientConfigUpdateDelegate(OnClientConfigUpdateEvent);
            this.StartLocalClient();
        }

        /// <summary>
        /// Centers the MDI children before the base class handles the resize.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            CenterForms();
            base.OnResize(e);
        }
        /// <summary>
        /// Places each child in the middle of the client area using integer division. A
        /// 400-pixel-wide child in a 992-pixel-wide area gets Left 296.
        /// </summary>
        private void CenterForms()
        {
            foreach (Form cChildForm in this.panel1.MdiForm.MdiChildren)
            {
                cChildForm.Left = (this.ClientRectangle.Width - cChildForm.Width) / 2;
                cChildForm.Top = (this.ClientRectangle.Height - cChildForm.Height) / 2;
            }
        }

        /// <summary>
        /// Opens the settings dialog for the connection selected at the time of the click.
        /// </summary>
        private void settings_Click(object sender, EventArgs e)
        {
            BasicConfigurationForm bcf = new BasicConfigurationForm(ClientInternal.ClientInterpretor.SelectedConnection);
            bcf.ShowDialog();
        }

        private void info_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
            this.panel1.AddUserControl(InfoView);
        }

        private void manage_Click(object sender, EventArgs e)
        {

        }

        private void manage_local_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Editing the connections is left to Program. Resulting settings changes reach this form
        /// through OnClientConfigUpdateEvent.
        /// </summary>
        private void manage_con_Click(object sender, EventArgs e)
        {
            PelnoNex.Program.ActionRmConEditClick(sender, e);
        }

        /// <summary>
        /// This handler and homeToolStripMenuItem_Click both show the waiting view. Home also
        /// resets its profile state first.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
            this.panel1.AddUserControl(FirstWait);
        }

        private void cars_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
            this.panel1.AddUserControl(CarsView);
        }

        private void driver_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
            this.panel1.AddUserControl(AssView);
        }
        /// <summary>
        /// Highlights the chosen main menu entry and restores the previous one. Entries with an
        /// image also get or lose a coloured background.
        /// </summary>
        private void MarkToolStrip(object sender)
        {
            if (m_LastMark != null && m_LastMark != (ToolStripMenuItem)sender)
            {
                m_LastMark.ForeColor = Color.Black;

                if (m_LastMark.Image != null)
                    m_LastMark.BackColor = Color.Transparent;
            }
            m_LastMark = (ToolStripMenuItem)sender;
            m_LastMark.ForeColor = mark_color;

            if (m_LastMark.Image != null)
                m_LastMark.BackColor = mark_color;
        }
        private void upload_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
            this.panel1.AddUserControl(UploadView);
        }

        /// <summary>
        /// This handler and download_Click only mark the entry and show no view.
        /// </summary>
        private void fstags_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
        }

        private void download_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
        }
        /// <summary>
        /// Runs every 1000 ms from the designer timer and does nothing until OnConfigRecive has
        /// created NService.
        /// </summary>
        private void t_statechecker_Tick(object sender, EventArgs e)
        {
            if (NService != null)
            {
                if (NService.ServiceAvaibel)
                {
                    this.service_state.Text = NService.ServiceState.ToString();
                    // Only Running and Stopped change the flag and the button text. Pending states
                    // keep the previous values.
                    switch (NService.ServiceState)
                    {
                        case ServiceControllerStatus.Running:
                            LocalServiceRunning = true;
                            if (service_startstop.Text != LNG_SERVICE_STOP)
                                service_startstop.Text = LNG_SERVICE_STOP;
                            break;
                        case ServiceControllerStatus.Stopped:
                            LocalServiceRunning = false;
                            if (service_startstop.Text != LNG_SERVICE_START)
                                service_startstop.Text = LNG_SERVICE_START;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the flag from the last timer tick, so a click during a pending state acts on the
        /// last known Running or Stopped state.
        /// </summary>
        private void service_startstop_Click(object sender, EventArgs e)
        {
            if (LocalServiceRunning)
                NService.StopService();
            else
                NService.StartService();
        }

        /// <summary>
        /// Called only through the service menu, which OnConfigRecive shows after creating
        /// NService.
        /// </summary>
        private void service_restart_Click(object sender, EventArgs e)
        {
            NService.RestartService();
        }

        /// <summary>
        /// Restores the startup layout captured by SaveInitUIStr and resets four of the views.
        /// </summary>
        private void layoutZurücksetzenToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ResetUIToDefault();
        }

        private void homeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
            FirstWait.ResetIfprofileSelect();
            this.panel1.AddUserControl(FirstWait);
        }

        /// <summary>
        /// Shows the activity view that OnIntercomLogMessageEvent fills.
        /// </summary>
        private void activityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MarkToolStrip(sender);
            this.panel1.AddUserControl(LogView);
        }

        /// <summary>
        /// Opens the same settings dialog as the settings menu entry, for the selected connection.
        /// </summary>
        private void einstellungenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            settings_Click(sender, e);
        }

        /// <summary>
        /// Disposes the designer components, including the state timer and image lists, and then
        /// the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIMain));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.manage = new System.Windows.Forms.ToolStripMenuItem();
            this.manage_local = new System.Windows.Forms.ToolStripMenuItem();
            this.imNetzwerkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manage_con = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.homeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cars = new System.Windows.Forms.ToolStripMenuItem();
            this.driver = new System.Windows.Forms.ToolStripMenuItem();
            this.upload = new System.Windows.Forms.ToolStripMenuItem();
            this.fstags = new System.Windows.Forms.ToolStripMenuItem();
            this.download = new System.Windows.Forms.ToolStripMenuItem();
            this.settings = new System.Windows.Forms.ToolStripMenuItem();
            this.servicecontrol = new System.Windows.Forms.ToolStripMenuItem();
            this.service_state = new System.Windows.Forms.ToolStripMenuItem();
            this.service_startstop = new System.Windows.Forms.ToolStripMenuItem();
            this.service_restart = new System.Windows.Forms.ToolStripMenuItem();
            this.info = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.activityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.state_conwith = new System.Windows.Forms.ToolStripStatusLabel();
            this.state_conwith_msg = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.layoutZurücksetzenToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.einstellungenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.t_statechecker = new System.Windows.Forms.Timer(this.components);
            this.imageListSmall = new System.Windows.Forms.ImageList(this.components);
            this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new PelnoNex.UI.MdiClientPanel();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.White;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.homeToolStripMenuItem,
            this.manage,
            this.cars,
            this.driver,
            this.upload,
            this.fstags,
            this.download,
            this.settings,
            this.servicecontrol,
            this.activityToolStripMenuItem,
            this.info,
            this.toolStripMenuItem2});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.menuStrip1.Size = new System.Drawing.Size(992, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // manage
            // 
            this.manage.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manage_local,
            this.imNetzwerkToolStripMenuItem});
            this.manage.Name = "manage";
            this.manage.Size = new System.Drawing.Size(78, 20);
            this.manage.Text = "Verwaltung";
            this.manage.Click += new System.EventHandler(this.manage_Click);
            // 
            // manage_local
            // 
            this.manage_local.Name = "manage_local";
            this.manage_local.Size = new System.Drawing.Size(208, 22);
            this.manage_local.Text = "Lokale Instanz (dieser PC)";
            this.manage_local.Click += new System.EventHandler(this.manage_local_Click);
            // 
            // imNetzwerkToolStripMenuItem
            // 
            this.imNetzwerkToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manage_con,
            this.toolStripMenuItem1});
            this.imNetzwerkToolStripMenuItem.Name = "imNetzwerkToolStripMenuItem";
            this.imNetzwerkToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
            this.imNetzwerkToolStripMenuItem.Text = "Instanz im Netzwerk";
            // 
            // manage_con
            // 
            this.manage_con.Name = "manage_con";
            this.manage_con.Size = new System.Drawing.Size(202, 22);
            this.manage_con.Text = "Verbindungen verwalten";
            this.manage_con.Click += new System.EventHandler(this.manage_con_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(199, 6);
            // 
            // homeToolStripMenuItem
            // 
            this.homeToolStripMenuItem.Name = "homeToolStripMenuItem";
            this.homeToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.homeToolStripMenuItem.Text = "Home";
            this.homeToolStripMenuItem.Click += new System.EventHandler(this.homeToolStripMenuItem_Click);
            // 
            // cars
            // 
            this.cars.Name = "cars";
            this.cars.Size = new System.Drawing.Size(73, 20);
            this.cars.Text = "Fahrzeuge";
            this.cars.Click += new System.EventHandler(this.cars_Click);
            // 
            // driver
            // 
            this.driver.Name = "driver";
            this.driver.Size = new System.Drawing.Size(52, 20);
            this.driver.Text = "Fahrer";
            this.driver.Click += new System.EventHandler(this.driver_Click);
            // 
            // upload
            // 
            this.upload.Name = "upload";
            this.upload.Size = new System.Drawing.Size(124, 20);
            this.upload.Text = "Hochladen (Import)";
            this.upload.Click += new System.EventHandler(this.upload_Click);
            // 
            // fstags
            // 
            this.fstags.Name = "fstags";
            this.fstags.Size = new System.Drawing.Size(93, 20);
            this.fstags.Text = "Führerscheine";
            this.fstags.Visible = false;
            this.fstags.Click += new System.EventHandler(this.fstags_Click);
            // 
            // download
            // 
            this.download.Enabled = false;
            this.download.Name = "download";
            this.download.Size = new System.Drawing.Size(140, 20);
            this.download.Text = "Herunterladen (Export)";
            this.download.Visible = false;
            this.download.Click += new System.EventHandler(this.download_Click);
            // 
            // settings
            // 
            this.settings.Name = "settings";
            this.settings.Size = new System.Drawing.Size(90, 20);
            this.settings.Text = "Einstellungen";
            this.settings.Click += new System.EventHandler(this.settings_Click);
            // 
            // servicecontrol
            // 
            this.servicecontrol.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.service_state,
            this.service_startstop,
            this.service_restart});
            this.servicecontrol.Name = "servicecontrol";
            this.servicecontrol.Size = new System.Drawing.Size(52, 20);
            this.servicecontrol.Text = "Dienst";
            // 
            // service_state
            // 
            this.service_state.Enabled = false;
            this.service_state.Name = "service_state";
            this.service_state.Size = new System.Drawing.Size(169, 22);
            this.service_state.Text = "-";
            // 
            // service_startstop
            // 
            this.service_startstop.Name = "service_startstop";
            this.service_startstop.Size = new System.Drawing.Size(169, 22);
            this.service_startstop.Text = "StartStop";
            this.service_startstop.Click += new System.EventHandler(this.service_startstop_Click);
            // 
            // service_restart
            // 
            this.service_restart.Name = "service_restart";
            this.service_restart.Size = new System.Drawing.Size(169, 22);
            this.service_restart.Text = "Dienst neu starten";
            this.service_restart.Click += new System.EventHandler(this.service_restart_Click);
            // 
            // info
            // 
            this.info.Name = "info";
            this.info.Size = new System.Drawing.Size(40, 20);
            this.info.Text = "Info";
            this.info.Click += new System.EventHandler(this.info_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(39, 20);
            this.toolStripMenuItem2.Text = "????";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // activityToolStripMenuItem
            // 
            this.activityToolStripMenuItem.Name = "activityToolStripMenuItem";
            this.activityToolStripMenuItem.Size = new System.Drawing.Size(76, 20);
            this.activityToolStripMenuItem.Text = "Aktivitäten";
            this.activityToolStripMenuItem.Click += new System.EventHandler(this.activityToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.state_conwith,
            this.state_conwith_msg,
            this.toolStripDropDownButton1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 473);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(992, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // state_conwith
            // 
            this.state_conwith.Name = "state_conwith";
            this.state_conwith.Size = new System.Drawing.Size(12, 17);
            this.state_conwith.Text = "-";
            // 
            // state_conwith_msg
            // 
            this.state_conwith_msg.Name = "state_conwith_msg";
            this.state_conwith_msg.Size = new System.Drawing.Size(952, 17);
            this.state_conwith_msg.Spring = true;
            this.state_conwith_msg.Text = "-";
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.layoutZurücksetzenToolStripMenuItem1,
            this.einstellungenToolStripMenuItem});
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(13, 20);
            this.toolStripDropDownButton1.Text = "toolStripDropDownButton1";
            // 
            // layoutZurücksetzenToolStripMenuItem1
            // 
            this.layoutZurücksetzenToolStripMenuItem1.Name = "layoutZurücksetzenToolStripMenuItem1";
            this.layoutZurücksetzenToolStripMenuItem1.Size = new System.Drawing.Size(181, 22);
            this.layoutZurücksetzenToolStripMenuItem1.Text = "Layout zurücksetzen";
            this.layoutZurücksetzenToolStripMenuItem1.Click += new System.EventHandler(this.layoutZurücksetzenToolStripMenuItem1_Click);
            // 
            // einstellungenToolStripMenuItem
            // 
            this.einstellungenToolStripMenuItem.Name = "einstellungenToolStripMenuItem";
            this.einstellungenToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.einstellungenToolStripMenuItem.Text = "Einstellungen";
            this.einstellungenToolStripMenuItem.Click += new System.EventHandler(this.einstellungenToolStripMenuItem_Click);
            // 
            // t_statechecker
            // 
            this.t_statechecker.Enabled = true;
            this.t_statechecker.Interval = 1000;
            this.t_statechecker.Tick += new System.EventHandler(this.t_statechecker_Tick);
            // 
            // imageListSmall
            // 
            UI.ListHelper.LoadImages(this.imageListSmall, "glob_imglist_small", 16);
            this.imageListSmall.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListSmall.Images.SetKeyName(0, "add_delete_16.png");
            this.imageListSmall.Images.SetKeyName(1, "check_16.png");
            this.imageListSmall.Images.SetKeyName(2, "add_edit_16.png");
            this.imageListSmall.Images.SetKeyName(3, "map_16.png");
            this.imageListSmall.Images.SetKeyName(4, "up_16.png");
            this.imageListSmall.Images.SetKeyName(5, "down_16.png");
            this.imageListSmall.Images.SetKeyName(6, "download_16.png");
            this.imageListSmall.Images.SetKeyName(7, "upload_16.png");
            this.imageListSmall.Images.SetKeyName(8, "logoball_16.png");
            this.imageListSmall.Images.SetKeyName(9, "full_transp_16.png");
            this.imageListSmall.Images.SetKeyName(10, "full_green_16.png");
            this.imageListSmall.Images.SetKeyName(11, "full_orange_16.png");
            this.imageListSmall.Images.SetKeyName(12, "full_red_16.png");
            this.imageListSmall.Images.SetKeyName(13, "mon_adr_16.png");
            this.imageListSmall.Images.SetKeyName(14, "mon_car_16.png");
            this.imageListSmall.Images.SetKeyName(15, "mon_hae_16.png");
            this.imageListSmall.Images.SetKeyName(16, "mon_mit_16.png");
            this.imageListSmall.Images.SetKeyName(17, "about_16.png");
            this.imageListSmall.Images.SetKeyName(18, "add_new_16.png");
            this.imageListSmall.Images.SetKeyName(19, "options_16.png");
            this.imageListSmall.Images.SetKeyName(20, "as_kombi_16.png");
            this.imageListSmall.Images.SetKeyName(21, "as_arbeit_16.png");
            this.imageListSmall.Images.SetKeyName(22, "as_bereit_16.png");
            this.imageListSmall.Images.SetKeyName(23, "as_lenken_16.png");
            this.imageListSmall.Images.SetKeyName(24, "as_lzu_16.png");
            this.imageListSmall.Images.SetKeyName(25, "as_ruhe_16.png");
            // 
            // imageListLarge
            // 
            UI.ListHelper.LoadImages(this.imageListLarge, "glob_imglist_large", 32);
            this.imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListLarge.Images.SetKeyName(0, "add_delete_32.png");
            this.imageListLarge.Images.SetKeyName(1, "check_32.png");
            this.imageListLarge.Images.SetKeyName(2, "add_edit_32.png");
            this.imageListLarge.Images.SetKeyName(3, "map_32.png");
            this.imageListLarge.Images.SetKeyName(4, "up_32.png");
            this.imageListLarge.Images.SetKeyName(5, "down_32.png");
            this.imageListLarge.Images.SetKeyName(6, "download_32.png");
            this.imageListLarge.Images.SetKeyName(7, "upload_32.png");
            this.imageListLarge.Images.SetKeyName(8, "logoball_32.png");
            this.imageListLarge.Images.SetKeyName(9, "full_transp_32.png");
            this.imageListLarge.Images.SetKeyName(10, "full_green_32.png");
            this.imageListLarge.Images.SetKeyName(11, "full_orange_32.png");
            this.imageListLarge.Images.SetKeyName(12, "full_red_32.png");
            this.imageListLarge.Images.SetKeyName(13, "mon_adr_32.png");
            this.imageListLarge.Images.SetKeyName(14, "mon_car_32.png");
            this.imageListLarge.Images.SetKeyName(15, "mon_hae_32.png");
            this.imageListLarge.Images.SetKeyName(16, "mon_mit_32.png");
            this.imageListLarge.Images.SetKeyName(17, "about_32.png");
            this.imageListLarge.Images.SetKeyName(18, "add_new_32.png");
            this.imageListLarge.Images.SetKeyName(19, "options_32.png");
            this.imageListLarge.Images.SetKeyName(20, "as_kombi_32.png");
            this.imageListLarge.Images.SetKeyName(21, "as_arbeit_32.png");
            this.imageListLarge.Images.SetKeyName(22, "as_bereit_32.png");
            this.imageListLarge.Images.SetKeyName(23, "as_lenken_32.png");
            this.imageListLarge.Images.SetKeyName(24, "as_lzu_32.png");
            this.imageListLarge.Images.SetKeyName(25, "as_ruhe_32.png");
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(992, 449);
            this.panel1.TabIndex = 2;
            // 
            // UIMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 495);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "UIMain";
            this.Text = "UIMain";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private MenuStrip menuStrip1;
        private ToolStripMenuItem manage;
        private ToolStripMenuItem manage_local;
        private ToolStripMenuItem imNetzwerkToolStripMenuItem;
        private ToolStripMenuItem manage_con;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem cars;
        private ToolStripMenuItem driver;
        private ToolStripMenuItem upload;
        private ToolStripMenuItem download;
        private ToolStripMenuItem fstags;
        private ToolStripMenuItem settings;
        private ToolStripMenuItem info;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel state_conwith;
        /// <summary>
        /// Hosts the current view. Each AddUserControl call swaps in the view that was chosen.
        /// </summary>
        private MdiClientPanel panel1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripStatusLabel state_conwith_msg;
        private ToolStripMenuItem servicecontrol;
        private ToolStripMenuItem service_state;
        /// <summary>
        /// The timer that drives t_statechecker_Tick every 1000 ms from the start.
        /// </summary>
        private System.Windows.Forms.Timer t_statechecker;
        private ToolStripMenuItem service_startstop;
        private ToolStripMenuItem service_restart;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem layoutZurücksetzenToolStripMenuItem1;
        private ToolStripMenuItem einstellungenToolStripMenuItem;
        private System.Windows.Forms.ImageList imageListSmall;
        private System.Windows.Forms.ImageList imageListLarge;
        private ToolStripMenuItem activityToolStripMenuItem;
        private ToolStripMenuItem homeToolStripMenuItem;
    }

}
