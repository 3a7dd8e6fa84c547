/*
 * Settings window for one service connection. It loads a GeneralConfig and the profile dictionary
 * for ConnectionIndex, then fills the tab pages, a profile grid and a card-reader grid from them.
 * On save it writes every control back into appSettings and posts it through
 * ClientInterpretor.PostConfigItem or Internal.CfgMan. All input checks go through SetWarning and
 * SetSuccess, which record each control's state in ControlToState and recount mWarnCount. The
 * one-second t_chstate timer reads that count and NeedNewCheckSmtpData to enable or block the save
 * button. Profiles are created and edited in BasicInstanzConfiguration dialogs, which call back
 * here to check uniqueness and to persist a profile; after that both profile tables are updated in
 * place.
 */
using System;
using Navigator.TabControl;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using System.IO.Compression;
using mivevio.reader.api;
using System.Resources;
using System.Diagnostics;
using PelnoNex.Service.Config;
using PelnoNex.Service.InterCom;
using System.Runtime.InteropServices;
using static PelnoNex.Service.InterCom.InterStructcs.JsonData;
using static PelnoNex.Service.InterCom.ClientInterpretor;
using PelnoNex.Service;
using PelnoNex.Toast;
#pragma warning disable 1591

namespace PelnoNex
{
    public partial class BasicConfigurationForm : System.Windows.Forms.Form
    {
        #region ui coloring attributes
        Color _selectedColor = Color.CadetBlue;
        Color _offsetColor = Color.White;
        Color _foreColor = Color.Black;
        /// <summary>
        /// Given to the tab extender as its border colour in BasicConfigurationForm_Load.
        /// </summary>
        Color mbga = Color.FromArgb(0, 76, 147);
        Color mbgb = Color.FromArgb(244, 224, 181);
        Color mbgx = Color.FromArgb(251, 243, 227);
        /// <summary>
        /// The success and warning pairs are the exact colours that SetSuccess and SetWarning
        /// paint. Both methods compare a control's current colours against these pairs to decide
        /// whether its state changed, so editing a pair also changes which controls count as
        /// already marked.
        /// </summary>
        Color successfore = Color.FromArgb(60, 118, 61);
        Color successback = Color.FromArgb(223, 240, 216);
        Color warningfore = Color.FromArgb(169, 68, 66);
        Color warningback = Color.FromArgb(242, 222, 222);
        #endregion

        #region private attributes

        /// <summary>
        /// Created in BasicConfigurationForm_Load on the tab control's handle and disposed in
        /// BasicConfigurationForm_FormClosing.
        /// </summary>
        cTabControl _tabExtender;

        int prevWidth;

        System.Windows.Forms.FormWindowState prevWindowState;

        /// <summary>
        /// Save button caption captured at load, before t_chstate_Tick starts appending the warning
        /// count in parentheses. The timer restores the caption from this unmodified copy.
        /// </summary>
        string b_save_text = "";

        /// <summary>
        /// Backing table of cfg_readers. It holds one row per connected reader plus one per
        /// configured but unreachable reader, with the profile pid in the uid column. b_save_Click
        /// rebuilds appSettings.readers from exactly these rows.
        /// </summary>
        DataTable readertable = null;

        /// <summary>
        /// Choice list for the reader grid's profile combo. The first row has an empty uid and
        /// stands for no profile; then there is one (name, pid) row per profile.
        /// </summary>
        DataTable avinstanztableforreader = null;

        /// <summary>
        /// The configuration being edited. The form writes into this object directly, on save and
        /// in a few places before save: SetUIConfig's remote-reader defaults and
        /// GenerateEmailWarnings.
        /// </summary>
        GeneralConfig appSettings { get; set; }

        /// <summary>
        /// Backing table of gv_instanzes. Its last column, UID, holds the profile pid, which Select
        /// filters and Cells["UID"] use to find rows.
        /// </summary>
        DataTable avinstanztable = null;

        /// <summary>
        /// Column positions in the avinstanztable DataTable, set in the constructor. The grid shows
        /// each of these one column further right, because an edit button column is inserted at
        /// grid index 0.
        /// </summary>
        int colum_index_avinstanztable_name;
        int colum_index_avinstanztable_logon;
        int colum_index_avinstanztable_edit_from;
        int colum_index_avinstanztable_edit_at;
        int colum_index_avinstanztable_active;

        /// <summary>
        /// virtual_index of every connected reader that already has a stored configuration. Any
        /// stored reader key missing from this list is treated as unreachable when the warnings and
        /// rows are built.
        /// </summary>
        List<string> HandleReaders = new List<string>();

        /// <summary>
        /// Readers reported for this connection, either by ClientReaderFinder for the connection or
        /// by the local ReaderFinder.
        /// </summary>
        List<ExtReaderList> AvCardReaders = new List<ExtReaderList>();

        /// <summary>
        /// Display text of the first entry in both interface combos. b_save_Click maps it back to
        /// "*"; the constructor replaces the initial value.
        /// </summary>
        string txt_anyinterfaces = "Alle";

        /// <summary>
        /// Chooses the data source in every either-or below. True reads and writes through
        /// ClientInternal.ClientInterpretor for ConnectionIndex; false goes through
        /// Internal.CfgMan.
        /// </summary>
        bool RemAppInstanz = true;

        /// <summary>
        /// Profiles keyed by pid. Profile lookups, uniqueness checks and both grid tables are based
        /// on this dictionary, and delete and presave keep it in step with them.
        /// </summary>
        Dictionary<string, InstanzConfig> appInstanzes = new Dictionary<string, InstanzConfig>();

        /// <summary>
        /// Extra values delivered with the connection's config. The keys read in this file are
        /// "options", "remreadersauth" and "remmanageauth".
        /// </summary>
        Dictionary<string, string> local_data = new Dictionary<string, string>();

        /// <summary>
        /// Key into LastConfig and ConReaders. The literal "LOCAL" enables the settings that can
        /// only be changed on the local side: interfaces, ports, logging and the data folder.
        /// </summary>
        string ConnectionIndex { get; set; }

        /// <summary>
        /// Option names parsed from local_data["options"]. This form tests "anyreader" and
        /// "anyreaderbyini".
        /// </summary>
        List<string> inst_otions = new List<string>();
        #endregion

        #region private member functions
        /// <summary>
        /// Last recorded validity per control: true after SetSuccess, false after SetWarning.
        /// Controls never passed to either method are absent, so smtp_test_Click checks only those
        /// smtp_ controls that have been marked at least once.
        /// </summary>
        Dictionary<Control, bool> ControlToState = new Dictionary<Control, bool>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        public BasicConfigurationForm(string connectionIndex)
        {
            // Set first because every config lookup below is keyed by it.
            ConnectionIndex = connectionIndex;

            // The designer controls must exist before the caption assignments that follow
            // overwrite their designer texts.
            InitializeComponent();

            tabPage1.Text = T._("Allgemeine Einstellungen");
            ch_extsettings.Text = T._("Erweiterte Einstellungen anzeigen");
            l_cfgwarningstitle.Text = T._("Warnungen:");
            label1.Text = T._("Dateien nach dem Archivieren vom USB Dongle ");
            cb_useanyreader.Text = T._("Use any smartcard reader to identify company cards");
            cb_scanall.Text = T._("Alle Laufwerke nach Dongle durchsuchen (Festplatten, Netzlaufwerke, Wechseldatenträger)\r\nBitte beachten Sie, dass diese Einstellung die Suchgeschwindigkeit beeinträchtigen kann.");
            label7.Text = T._("Datenverzeichnis:");
            tabPage2.Text = T._("Kartenleser");
            b_delunusedreader.Text = T._("Nicht erreichbare Kartenleser entfernen");
            b_recheckcardreader.Text = T._("Kartenleser erneut Prüfen");
            tabPage6.Text = T._("Konfigurationsprofile");
            b_delcfgprofil.Text = T._("Ausgewählte Profile löschen");
            b_newcfgprofil.Text = T._("Neues Konfigurationsprofil");
            smtp_ac.Text = T._("Email Benachrichtigungen Aktiv");
            smtp_test.Text = T._("Überprüfen");
            smtp_ssl.Text = T._("Secure Sockets Layer (SSL) zum Verschlüsseln der Verbindung verwenden");
            label19.Text = T._("Standard Empfänger (Mehrfachauswahl mit ; möglich)");
            label18.Text = T._("Absender");
            label17.Text = T._("Benutzername");
            label2.Text = T._("Passwort (wiederholen)");
            label3.Text = T._("Passwort");
            label15.Text = T._("Port für SMTP-Transaktionen");
            label16.Text = T._("Namen oder die IP-Adresse des Hosts für SMTP-Transaktionen");
            emailwarntab.Text = T._("Email Benachrichtigungen");
            label5.Text = T._("Standard Email Benachrichtigungen (Vorlage)");
            emw_2.Text = T._("Anmeldedaten nicht gültig");
            emw_3.Text = T._("Kartenleser nicht mehr verbunden");
            emw_6.Text = T._("Authentifizierung am Fahrzeug Fehlgeschlagen");
            emw_1.Text = T._("Fehlermeldungen (Systemkritsch)");
            emw_5.Text = T._("Authentifizierung am Fahrzeug Erfolgreich");
            emw_4.Text = T._("Löschvorgang bei inkompatiblen Daten (Upload/Auslesestick)");
            protokolltab.Text = T._("Protokoll");
            label9.Text = T._("Protokolldateien nach X Tagen löschen:");
            cb_enlog.Text = T._("Protokoll aktivieren");
            label8.Text = T._("Verzeichnis für Protokolldateien:");
            label10.Text = T._("Protokoll-Level:");
            tab_service.Text = T._("Dienst");
            b_openextmanageauth.Text = T._("Autorisierungsschlüssel in Zwischenablage kopieren");
            b_openextauth.Text = T._("Autorisierungsschlüssel in Zwischenablage kopieren");
            cb_rmwauth.Text = T._("Authorisierung erforderlich");
            label22.Text = T._("Schnitstelle");
            label23.Text = T._("Port");
            exr_label23.Text = T._("Port");
            exr_label22.Text = T._("Schnitstelle");
            cb_remac.Text = T._("Externe Verwaltung Aktiv");
            cb_remreaders.Text = T._("Externe Kartenleser Aktiv");
            tabInfo.Text = T._("Informationen");
            label13.Text = T._("Telefax:");
            label14.Text = T._("Telefon:");
            label12.Text = T._("Computername: ");
            label6.Text = T._("Angemeldeter Benutzer: ");
            label4.Text = T._("Softwareversion: ");
            b_about.Text = T._("Zurücksetzen");
            b_save.Text = T._("Speichern");
            txt_anyinterfaces = T._("Alle Schnitstellen");
            // Seven entries, so a stored LOGLEVEL maps directly to SelectedIndex. Index 0, "---",
            // is treated by cb_loglevel_SelectedIndexChanged and PendingLogState as no level
            // chosen.
            cb_loglevel.Items.AddRange(new object[] { "---", "Fatal", "Error", "Warn", "Info", "Verbose", "Debug" });

            // Subscribed once for the form's single EmailTest instance. Progress of each test
            // started by smtp_test_Click arrives in EmailTest_OnStateChange.
            cEmailTest.OnStateChange += EmailTest_OnStateChange;

            if (!RemAppInstanz && !Internal.CfgMan.Init) Internal.CfgMan.InitConfig();

            // appSettings comes from the connection's last received config when RemAppInstanz is
            // set, otherwise from the local config manager.
            appSettings = (RemAppInstanz ? ClientInternal.ClientInterpretor.LastConfig[ConnectionIndex].GenCfg : Internal.CfgMan.GenCfg);

            if (RemAppInstanz)
                local_data = ClientInternal.ClientInterpretor.LastConfig[ConnectionIndex].LocalData;

            // A missing config, or one whose set_date is still DateTime.MinValue, is replaced by
            // GetDefaultGenConfig, so the UI code below never works on null.
            if (appSettings == null || appSettings.set_date == DateTime.MinValue) appSettings = Internal.CfgMan.GetDefaultGenConfig();

            // The options string is deserialized into a string list, and only when the key is
            // present; otherwise inst_otions stays empty.
            if (local_data.ContainsKey("options"))
                inst_otions = local_data["options"].DeserializeToClass<List<string>>();

            this.Text = Program.DSPSERVICE_NAME + " - " + T._("Einstellungen");

            // A remote connection that has a stored display name gets that name in quotes in the
            // title. "LOCAL" keeps the plain title.
            if (RemAppInstanz && ConnectionIndex != "LOCAL" && ClientInternal.myUserSettings.ConIndexer.ContainsKey(connectionIndex))
                this.Text = Program.DSPSERVICE_NAME + " - \"" + ClientInternal.myUserSettings.ConIndexer[connectionIndex] + "\" - " + T._("Einstellungen");

            this.Icon = Program.DefaultAppIcon;

            // Profiles are taken over entry by entry into appInstanzes, keyed by pid, from the
            // same source chosen for appSettings.
            foreach (var item in RemAppInstanz ? ClientInternal.ClientInterpretor.LastConfig[ConnectionIndex].Instanzes.Keys : Internal.CfgMan.Instanzes.Keys)
                appInstanzes[item] = (RemAppInstanz ? ClientInternal.ClientInterpretor.LastConfig[ConnectionIndex].Instanzes[item] : Internal.CfgMan.Instanzes[item]);

            AvCardReaders = (RemAppInstanz ? ClientInternal.ClientReaderFinder.GetConReaders(ConnectionIndex) : Internal.ReaderFinder.AvReaderList);

            // Removed again in ExitApplication under the same RemAppInstanz condition.
            if (RemAppInstanz)
                ClientInternal.ClientInterpretor.OnRequestRestartService += OnRequestRestartService;
            ClientInternal.ClientInterpretor.ConReaders.ContainsKey(ConnectionIndex);

            DebugReaders();

            // Profile tables, reader tables and grid columns are built only while
            // avinstanztableforreader is null, which is the case for a newly constructed form.
            if (avinstanztableforreader == null)
            {
                avinstanztableforreader = new DataTable("instanz");
                avinstanztableforreader.Columns.Add("instanz", typeof(string));
                avinstanztableforreader.Columns.Add("uid", typeof(string));
                // The no-profile row is added first so it sits at index 0.
                // cfg_readers_CellFormatting shows Rows[0]["instanz"] for an empty uid.
                avinstanztableforreader.Rows.Add(T._("-- Kein Konfigurationsprofil --"), "");

                avinstanztable = new DataTable("instanz");
                avinstanztable.Columns.Add(T._("Name"), typeof(string));

                avinstanztable.Columns.Add(T._("Aktiv"), typeof(bool));
                avinstanztable.Columns.Add(T._("Anmeldung"), typeof(string));
                avinstanztable.Columns.Add(T._("Bearbeitet von"), typeof(string));
                avinstanztable.Columns.Add(T._("Bearbeitet am"), typeof(DateTime));

                // These indexes match the Add order above: Name 0, Aktiv 1, Anmeldung 2,
                // Bearbeitet von 3, Bearbeitet am 4.
                colum_index_avinstanztable_name = 0;
                colum_index_avinstanztable_active = 1;
                colum_index_avinstanztable_logon = 2;
                colum_index_avinstanztable_edit_from = 3;
                colum_index_avinstanztable_edit_at = 4;
                // Unlike the other headers, the UID column name is a fixed literal, so the "UID =
                // '...'" filters and Cells["UID"] find it whatever the other captions are.
                avinstanztable.Columns.Add("UID", typeof(string));
                // The "cfgprofiles" warning is recomputed so it exists only while there are no
                // profiles.
                if (CfgWarnList.ContainsKey("cfgprofiles")) CfgWarnList.Remove("cfgprofiles");

                if (appInstanzes.Count == 0)
                    CfgWarnList["cfgprofiles"] = T._("Es sind noch keine Konfigurationsprofile eingerichtet!");

                foreach (var item in this.appInstanzes.Keys)
                {
                    // The logon cell shows user@mno only when both parts are set. For example,
                    // login_usr "u1" and login_mno "m1" give "u1@m1", while an empty part gives
                    // "". The edited-by cell always joins set_u and set_m with "@", even when they
                    // are empty.
                    avinstanztable.Rows.Add(this.appInstanzes[item].name, !this.appInstanzes[item].Inactive,
                    (!string.IsNullOrEmpty(this.appInstanzes[item].login_usr) && !string.IsNullOrEmpty(this.appInstanzes[item].login_mno)) ?
                    this.appInstanzes[item].login_usr + "@" + this.appInstanzes[item].login_mno : "",
                    this.appInstanzes[item].set_u + "@" + this.appInstanzes[item].set_m,
                    this.appInstanzes[item].set_date,
                    item);
                    avinstanztableforreader.Rows.Add(this.appInstanzes[item].name, item);
                }
                // After each binding, the last column fills the remaining width and the automatic
                // first-row selection is cleared.
                gv_instanzes.DataBindingComplete += (o, _) =>
                {
                    var x = o as DataGridView;
                    if (x != null)
                    {
                        x.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                        x.Columns[x.ColumnCount - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        x.ClearSelection();
                    }
                };
                {
                    // Button column inserted at grid index 0 before binding. It shifts every bound
                    // column one place right, which is why gv_instanzes_CellClick reads the name
                    // at grid index 1.
                    DataGridViewButtonColumn cols0 = new DataGridViewButtonColumn();
                    cols0.HeaderText = "";
                    cols0.Name = "edit";
                    cols0.Text = T._("Bearbeiten");
                    cols0.UseColumnTextForButtonValue = true;
                    cols0.FlatStyle = FlatStyle.Flat;
                    cols0.CellTemplate.Style.BackColor = Color.White;
                    this.gv_instanzes.Columns.Insert(0, cols0);
                    gv_instanzes.DataSource = avinstanztable;
                    gv_instanzes.CellClick += gv_instanzes_CellClick;
                }
            }

            if (readertable == null)
            {
                // Column order here is the argument order of every readertable.Rows.Add call. The
                // order is caption, index, base name, type, reachable flag, vendor, endpoint
                // instance, serial, version, contactless, profile pid.
                readertable = new DataTable("readertable");
                readertable.Columns.Add("reader", typeof(string));
                readertable.Columns.Add("readeridx", typeof(string));
                readertable.Columns.Add("readerbn", typeof(string));
                readertable.Columns.Add("readertype", typeof(string));
                readertable.Columns.Add("readerav", typeof(bool));
                readertable.Columns.Add("readervend", typeof(string));
                readertable.Columns.Add("epinstance", typeof(string));
                readertable.Columns.Add("readersn", typeof(string));
                readertable.Columns.Add("readerv", typeof(string));
                readertable.Columns.Add("contactles", typeof(bool));
                readertable.Columns.Add("uid", typeof(string));

                // Grid columns are created by hand and bound by DataPropertyName. Their grid
                // positions 0 to 10 match the table order, and the hide list and
                // cfg_readers_CellFormatting rely on that.
                var x2 = new DataGridViewTextBoxColumn();
                x2.ReadOnly = true;
                x2.DataPropertyName = "reader";
                x2.HeaderText = T._("Kartenleser");
                this.cfg_readers.Columns.Insert(0, x2);

                x2 = new DataGridViewTextBoxColumn();
                x2.ReadOnly = true;
                x2.DataPropertyName = "readeridx";
                x2.HeaderText = "readeridx";
                this.cfg_readers.Columns.Insert(1, x2);

                x2 = new DataGridViewTextBoxColumn();
                x2.ReadOnly = true;
                x2.DataPropertyName = "readerbn";
                x2.HeaderText = "readerbn";
                this.cfg_readers.Columns.Insert(2, x2);

                x2 = new DataGridViewTextBoxColumn();
                x2.ReadOnly = true;
                x2.DataPropertyName = "readertype";
                x2.HeaderText = "readertype";
                this.cfg_readers.Columns.Insert(3, x2);

                // readerav is a check box column at grid index 4, the cell that
                // cfg_readers_CellFormatting reads to colour unreachable rows.
                var cok = new DataGridViewCheckBoxColumn();
                cok.ReadOnly = true;
                cok.DataPropertyName = "readerav";
                cok.HeaderText = "readerav";
                this.cfg_readers.Columns.Insert(4, cok);

                x2 = new DataGridViewTextBoxColumn();
                x2.ReadOnly = true;
                x2.DataPropertyName = "readervend";
                x2.HeaderText = T._("Hersteller");
                this.cfg_readers.Columns.Insert(5, x2);

                x2 = new DataGridViewTextBoxColumn();
                x2.ReadOnly = true;
                x2.DataPropertyName = "epinstance";
                x2.HeaderText = T._("Verbunden über");
                this.cfg_readers.Columns.Insert(6, x2);

                x2 = new DataGridViewTextBoxColumn();
                x2.ReadOnly = true;
                x2.DataPropertyName = "readersn";
                x2.HeaderText = T._("SN");
                this.cfg_readers.Columns.Insert(7, x2);

                x2 = new DataGridViewTextBoxColumn();
                x2.ReadOnly = true;
                x2.DataPropertyName = "readerv";
                x2.HeaderText = T._("Version");
                this.cfg_readers.Columns.Insert(8, x2);

                var cok2 = CreateCheckBoxColumn("contactles", T._("Kontaktlos"));
                this.cfg_readers.Columns.Insert(9, cok2);

                // The combo column stores profile pids in the uid column and draws its choices
                // from avinstanztableforreader.
                var comboboxColumn = CreateComboBoxColumn("uid", T._("Konfigurationsprofil"));
                SetAlternateChoicesUsingDataSource(comboboxColumn, "uid", avinstanztableforreader);
                // Switches the displayed text to the profile name after
                // SetAlternateChoicesUsingDataSource had set it to uid.
                comboboxColumn.DisplayMember = "instanz";
                this.cfg_readers.Columns.Insert(10, comboboxColumn);

                HandleReaders = new List<string>();

                if (AvCardReaders != null && AvCardReaders.Count > 0)
                {
                    foreach (var item in AvCardReaders)
                    {
                        // A connected reader with stored settings keeps its stored contactless
                        // flag, and its profile pid if that profile still exists. A reader without
                        // stored settings gets its own contactless value and no profile.
                        if (appSettings.readers != null && appSettings.readers.ContainsKey(item.virtual_index))
                        {
                            if (!HandleReaders.Contains(item.virtual_index)) HandleReaders.Add(item.virtual_index);
                            readertable.Rows.Add(item.name, item.virtual_index, item.name, item.type, true, item.vendor,
                            !string.IsNullOrWhiteSpace(item.instance_handler) ? item.instance_handler : "", item.serial, item.ver, 
                                appSettings.readers[item.virtual_index].contactless, appInstanzes.ContainsKey(appSettings.readers[item.virtual_index].instanz) ? appSettings.readers[item.virtual_index].instanz : "");
                        
                        } else {
                            readertable.Rows.Add(item.name, item.virtual_index, item.name, item.type, true, item.vendor,
                            !string.IsNullOrWhiteSpace(item.instance_handler) ? item.instance_handler : "", item.serial, item.ver,
                                item.contactless, "");
                        }
                    }
                }
                if (CfgWarnList.ContainsKey("readers")) CfgWarnList.Remove("readers");
                string cwl_msg = "";
                // A stored reader that was not seen is listed only if its profile still exists. It
                // gets a row with readerav false and a warning line that starts with "- ". A
                // stored reader without a live profile gets no row, so the next save, which
                // rebuilds appSettings.readers from readertable, drops it.
                if (appSettings.readers != null && appSettings.readers.Count > 0)
                    foreach (var item in appSettings.readers.Keys)
                        if (!HandleReaders.Contains(item) && appInstanzes.ContainsKey(appSettings.readers[item].instanz))
                        {
                            cwl_msg += "- " + T._("Kartenleser für das Profil {0} ist nicht erreichbar!", appInstanzes[appSettings.readers[item].instanz].name) + "\r\n";
                            readertable.Rows.Add(T._("{0} (NICHT ERREICHBAR)",appSettings.readers[item].name), item, appSettings.readers[item].name, appSettings.readers[item].type, false, appSettings.readers[item].vendor,
                            !string.IsNullOrWhiteSpace(appSettings.readers[item].ep_instance) ? appSettings.readers[item].ep_instance : "", appSettings.readers[item].serial, appSettings.readers[item].ver,
                            appSettings.readers[item].contactless, appInstanzes.ContainsKey(appSettings.readers[item].instanz) ? appSettings.readers[item].instanz : "");
                        }
                // The collected lines become the "readers" entry shown by UpdateCfgWarnungs.
                if (cwl_msg != "") CfgWarnList["readers"] = cwl_msg;

                // Hides grid columns 1 to 5 (index, base name, type, reachable flag, vendor). They
                // stay in the table because b_save_Click reads them.
                cfg_readers.DataBindingComplete += (o, _) =>
                {
                    var x = o as DataGridView;
                    if (x != null)
                    {
                        x.Columns[1].Visible = false;
                        x.Columns[2].Visible = false;
                        x.Columns[3].Visible = false;
                        x.Columns[4].Visible = false;
                        x.Columns[5].Visible = false;
                        x.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                        x.ClearSelection();
                    }
                };
                cfg_readers.CellFormatting += cfg_readers_CellFormatting;
                // Mono's combo editor starts at the first profile, not at the cell's.
                cfg_readers.EditingControlShowing += (o, ev) => { if (ev.Control is ComboBox) ((ComboBox)ev.Control).SelectedValue = cfg_readers.CurrentCell.Value; };
                // Bound last, after the columns and the formatting and editing handlers exist.
                cfg_readers.DataSource = readertable;
            }

            // The form's width and window state at the end of construction.
            prevWidth = Width;
            prevWindowState = this.WindowState;
        }

        private void OnRequestRestartService(string ConnectionIndex)
        {
            
        }

        /// <summary>
        /// Runs for every cell painted. A row whose readerav cell, grid column 4, is false gets red
        /// text for the whole row.
        /// </summary>
        private void cfg_readers_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (cfg_readers.Rows[e.RowIndex].Cells[4].Value != null && !(bool)cfg_readers.Rows[e.RowIndex].Cells[4].Value)
            {
                cfg_readers.Rows[e.RowIndex].DefaultCellStyle = new DataGridViewCellStyle
                {
                    ForeColor = Color.Red
                };
            }
            else
                cfg_readers.Rows[e.RowIndex].Cells[4].Style = cfg_readers.DefaultCellStyle;
            // Mono's combo cell shows its value, the pid: show the profile's name instead, and for
            // "" the text of the no-profile choice, the choice table's first row.
            if (cfg_readers.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn && e.Value is string && ((string)e.Value == "" || appInstanzes.ContainsKey((string)e.Value)))
            {
                // For example, an empty value shows the no-profile caption, and the pid of an
                // existing profile shows that profile's name. A pid of no known profile is left
                // unformatted.
                e.Value = (string)e.Value == "" ? avinstanztableforreader.Rows[0]["instanz"] : appInstanzes[(string)e.Value].name;
                e.FormattingApplied = true;
            }
        }

        private void gv_instanzes_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks arrive with RowIndex -1 and are ignored.
            if (e.RowIndex < 0) return;
            if(e.ColumnIndex == gv_instanzes.Columns["edit"].Index && e.RowIndex >= 0)
            {
                // Bearbeiten ausführen
                string name = gv_instanzes[1, e.RowIndex].Value as string;
                // The pid is read by column name, so the lookup does not depend on where UID sits
                // in the grid.
                var pid = gv_instanzes.Rows[e.RowIndex].Cells["UID"].Value;
                
                if(pid != null && appInstanzes.ContainsKey((string)pid))
                {
                    // Edits run in a modal BasicInstanzConfiguration seeded with the profile and a
                    // snapshot of this form's unsaved state. The three callbacks let the dialog
                    // check uniqueness and persist the profile through this form.
                    BasicInstanzConfiguration bif = new BasicInstanzConfiguration(appInstanzes[(string)pid], GenBasicParrentInfo((string)pid));
                    bif.OnCheckAllowUser += bif_OnCheckAllowUser;
                    bif.OnPresaveConfig += bif_OnPresaveConfig;
                    bif.OnCheckTextField += bif_OnCheckTextField;
                    if (bif.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        bif.Close();
                }
            }
        }

        /// <summary>
        /// Flat check box column 90 pixels wide, bound to the given table column.
        /// </summary>
        private DataGridViewCheckBoxColumn CreateCheckBoxColumn(string DataPropertyName, string HeaderText)
        {
            return new DataGridViewCheckBoxColumn
            {
                DataPropertyName = DataPropertyName,
                HeaderText = HeaderText,
                Width = 90,
                FlatStyle = FlatStyle.Flat
            };
        }

        /// <summary>
        /// Binds a combo column's choices to dt. The dt column DataPropertyName is used as the
        /// value and also as the display text until the caller changes it.
        /// </summary>
        private void SetAlternateChoicesUsingDataSource(
        DataGridViewComboBoxColumn comboboxColumn,
        string DataPropertyName,
        DataTable dt)
        {
            comboboxColumn.DataSource = dt;
            comboboxColumn.ValueMember = DataPropertyName;
            comboboxColumn.DisplayMember = comboboxColumn.ValueMember;
        }

        private DataGridViewComboBoxColumn CreateComboBoxColumn(string DataPropertyName, string HeaderText)
        {
            // The drop-down (160 pixels) is wider than the cell (90 pixels) and shows at most
            // three entries at a time.
            return new DataGridViewComboBoxColumn
            {
                DataPropertyName = DataPropertyName,
                HeaderText = HeaderText,
                DropDownWidth = 160,
                Width = 90,
                MaxDropDownItems = 3,
                FlatStyle = FlatStyle.Flat
            };
        }
        #endregion
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (MdiParent != null)
            {
            }
        }


        private void button1_Click(object sender, EventArgs e)
        {
        }

        #region form events

        /// <summary>
        /// Runs after the constructor has built the tables. It styles the tabs, fills every control
        /// from appSettings and starts validation polling.
        /// </summary>
        private void BasicConfigurationForm_Load(object sender, EventArgs e)
        {
            tabControl1.Multiline = true;
            _tabExtender = new cTabControl(tabControl1.Handle);
            Blend blend = new Blend();

            // Tabs are drawn in the custom style: white backgrounds, black text and the mbga
            // border.
            _tabExtender.TabDrawingStyle = TabRenderStyle.Custom;
            _tabExtender.TabBorderColor = mbga;
            _tabExtender.TabFocusedColor = Color.White;
            _tabExtender.TabFocusedForeColor = Color.Black;
            _tabExtender.TabSelectedColor = Color.White;
            _tabExtender.TabForeColor = Color.Black;
            _tabExtender.TabGradientBegin = Color.White;
            _tabExtender.TabGradientEnd = Color.White;

            blend.Positions = new float[] { 0.0f, 0.3f, .40f, 0.90f, 1.0f };
            blend.Factors = new float[] { 0.0f, 0.2f, .50f, 1.0f, 0.6f };

            // SetUIConfig runs its field checks here, so mWarnCount already reflects the loaded
            // values before the timer starts.
            SetUIConfig();
            // Captured after SetUIConfig, which does not touch b_save, so it holds the plain
            // caption that t_chstate_Tick restores.
            b_save_text = b_save.Text;

            
            
            // Save starts disabled and red. The first timer tick a second later enables it if
            // nothing is invalid and no SMTP test is pending.
            b_save.Enabled = false;
            b_save.ForeColor = Color.Red;
            b_save.FlatAppearance.BorderColor = Color.Red;
            t_chstate.Enabled = true;

        }

        /// <summary>
        /// Slot mapping: emw_1 uses index 10, and emw_2 to emw_6 use indexes 1 to 5. With no stored
        /// array, a 20-slot all-false array leaves every box unchecked.
        /// </summary>
        private void SetWarningsUIFromConfig()
        {
            bool[] sw = new bool[20];
            if (this.appSettings.SmtpWarnings != null) sw = this.appSettings.SmtpWarnings;
            emw_1.Checked = sw[10];
            emw_2.Checked = sw[1];
            emw_3.Checked = sw[2];
            emw_4.Checked = sw[3];
            emw_5.Checked = sw[4];
            emw_6.Checked = sw[5];
        }

        /// <summary>
        /// Uses the same slot mapping as SetWarningsUIFromConfig. When appSettings.SmtpWarnings
        /// exists, sw is that same array, so the checkbox states are written into the configuration
        /// at once, for example when GenBasicParrentInfo opens a profile dialog. Otherwise a new
        /// 20-slot array is returned.
        /// </summary>
        bool[] GenerateEmailWarnings()
        {
            bool[] sw = new bool[20];
            if (this.appSettings.SmtpWarnings != null) sw = this.appSettings.SmtpWarnings;
            sw[10] = emw_1.Checked;
            sw[1] = emw_2.Checked;
            sw[2] = emw_3.Checked;
            sw[3] = emw_4.Checked;
            sw[4] = emw_5.Checked;
            sw[5] = emw_6.Checked;
            return sw;
        }

        /// <summary>
        /// Collects the DNS-eligible unicast addresses of all interfaces, skipping IPv6, as strings
        /// for the two interface combos.
        /// </summary>
        private List<string> GetIpAddresses()
        {
            List<string> addresses = new List<string>();
            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (IPAddressInformation addrInfo in netInterface.GetIPProperties().UnicastAddresses)
                {
                    if (addrInfo.IsDnsEligible)
                    {
                        if (addrInfo.Address.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                        }
                        else
                        {
                            addresses.Add(addrInfo.Address?.ToString() ?? "");
                        }
                    }
                }
            }
            return addresses;
        }

        /// <summary>
        /// Bereitet alle Werte der Formularkomponenten auf
        /// </summary>
        private void SetUIConfig()
        {
            // Tab visibility follows the stored extconfig flag before any field is filled.
            ch_extsettings.Checked = appSettings.extconfig;
            UpdateExtSettings(ch_extsettings.Checked);

            // GenericCfgWarnList is rebuilt on every call, so reloading through b_about_Click does
            // not duplicate the remote-connection notes.
            GenericCfgWarnList.Clear();

            if (ConnectionIndex != "LOCAL")
            {
                // Any connection other than "LOCAL" cannot change listeners, logging or folders
                // here. Those controls are disabled and three notes are added to the warning
                // label.
                cb_remac.Enabled = false;
                panel_remmanag.Enabled = false;
                cb_remreaders.Enabled = false;
                panel_remcardreaders.Enabled = false;
                cb_enlog.Enabled = false;
                b_seldirL.Enabled = false;
                t_logdir.Enabled = false;
                cb_loglevel.Enabled = false;
                n_protdel.Enabled = false;
                t_datadir.Enabled = false;
                b_seldirE.Enabled = false;
                t_logdir.Enabled = false;
                b_seldirL.Enabled = false;
                GenericCfgWarnList.Add(T._("Datenverzeichnis: Kann nur bei einer Lokalen Verbindung geändert werden"));
                GenericCfgWarnList.Add(T._("Protokollierung: Kann nur bei einer Lokalen Verbindung geändert werden"));
                GenericCfgWarnList.Add(T._("Externe Verwaltung: Kann nur bei einer Lokalen Verbindung geändert werden"));
            }
            UpdateCfgWarnungs();
            // Both copy buttons and the auth checkbox start hidden. They are shown only for
            // "LOCAL", and only when local_data carries the matching key.
            b_openextmanageauth.Visible = false;
            b_openextauth.Visible = false;
            cb_rmwauth.Visible = false;
            if (ConnectionIndex == "LOCAL")
            {
                cb_srvinterface.Items.Clear();
                if (local_data!=null && local_data.ContainsKey("remreadersauth"))
                    b_openextauth.Visible = true;

                if (local_data != null && local_data.ContainsKey("remmanageauth"))
                {
                    cb_rmwauth.Visible = true;
                    b_openextmanageauth.Visible = true;
                }

                bool FindSel = string.IsNullOrWhiteSpace(appSettings.rem_listen_ip);

                cb_srvinterface.Items.Add(txt_anyinterfaces);
                var ips = GetIpAddresses();
                foreach (var item in ips) cb_srvinterface.Items.Add(item);
                // A stored IP equal to one of the listed addresses is selected. "*", or an IP that
                // is no longer present, falls through to entry 0, the all-interfaces text.
                if (!string.IsNullOrWhiteSpace(appSettings.rem_listen_ip) && appSettings.rem_listen_ip != "*")
                {
                    foreach (var item in cb_srvinterface.Items)
                    {
                        string str = item?.ToString() ?? "";
                        if (str == appSettings.rem_listen_ip)
                        {
                            cb_srvinterface.SelectedItem = item;
                            FindSel = true;
                            break;
                        }
                    }
                }
                if (!FindSel) cb_srvinterface.SelectedItem = cb_srvinterface.Items[0];
                cb_remac.Checked = appSettings.rem_listen;
                cb_rmwauth.Checked = appSettings.rem_listen_auth;
                // A stored port of 0 or less is shown as an empty field marked invalid.
                if (appSettings.rem_listen_port <= 0)
                {
                    t_srvport.Text = "";
                    SetWarning(t_srvport);
                }
                else
                {
                    t_srvport.Text = appSettings.rem_listen_port.ToString();
                    SetSuccess(t_srvport);
                }
                // The enable states and the port-collision check run only after both checkboxes
                // and the port text are filled.
                PendingREMMANState(cb_remac.Checked);
                PendingREMAUTHState(cb_rmwauth.Checked);

                // The remote-reader combo is filled like the management combo, with the
                // all-interfaces text first and then the same addresses.
                cb_exrsrvinterface.Items.Clear();

                FindSel = string.IsNullOrWhiteSpace(appSettings.remreadersip);
                cb_exrsrvinterface.Items.Add(txt_anyinterfaces);

                // With no stored remote-reader IP, defaults are written straight into appSettings:
                // IP "*", and if no port is set, the management port plus one or else 15001. For
                // example, rem_listen_port 8080 with remreadersport 0 gives 8081; both at 0 give
                // 15001. FindSel is then reset so entry 0 gets selected below.
                if (FindSel) {
                    FindSel = false;
                    appSettings.remreadersip = "*";
                    if(appSettings.remreadersport <= 0)
                    {
                        if (appSettings.rem_listen_port > 0) appSettings.remreadersport = appSettings.rem_listen_port + 1;
                        else appSettings.remreadersport = 15001;
                    }
                }

                foreach (var item in ips) cb_exrsrvinterface.Items.Add(item);
                if (!string.IsNullOrWhiteSpace(appSettings.remreadersip) && appSettings.remreadersip != "*")
                {
                    foreach (var item in cb_exrsrvinterface.Items)
                    {
                        string str = item?.ToString() ?? "";
                        if (str == appSettings.remreadersip)
                        {
                            cb_exrsrvinterface.SelectedItem = item;
                            FindSel = true;
                            break;
                        }
                    }
                }
                if (!FindSel) cb_exrsrvinterface.SelectedItem = cb_exrsrvinterface.Items[0];
                cb_remreaders.Checked = appSettings.remreaders;
                if (appSettings.remreadersport <= 0)
                {
                    t_exr_srvport.Text = "";
                    SetWarning(t_exr_srvport);
                }
                else
                {
                    t_exr_srvport.Text = appSettings.remreadersport.ToString();
                    SetSuccess(t_exr_srvport);
                }

                // Runs after both ports are in place, so the collision check compares the final
                // values.
                PendingREMReadersState(cb_remreaders.Checked);
            }

            l_softver.Text = Application.ProductVersion;
            l_curuser.Text = Environment.UserName;
            l_curmachine.Text = System.Environment.MachineName;

            // Datenverzeichnis: only a local service's folder can be set here, so only that one
            // warns while empty.
            if (string.IsNullOrWhiteSpace(appSettings.datadir))
            {
                if (ConnectionIndex == "LOCAL") SetWarning(t_datadir);
            }
            else
            {
                t_datadir.Text = appSettings.datadir;
                if (ConnectionIndex == "LOCAL") SetSuccess(t_datadir);
            }

            cb_scanall.Checked = appSettings.t2wscannall;
            // The box is ticked if either the stored flag or the "anyreader" option is set. It is
            // locked while the option "anyreaderbyini" is present.
            cb_useanyreader.Checked = appSettings.use_any_reader || inst_otions.Contains("anyreader");
            cb_useanyreader.Enabled = !inst_otions.Contains("anyreaderbyini");
            // t2wafac indexes cb_afterfileac.Items: 0 delete, 1 archive.
            cb_afterfileac.SelectedItem = cb_afterfileac.Items[appSettings.t2wafac];
            cb_afterfileac.SelectedIndex = appSettings.t2wafac;

            // - Mailserver
            smtp_host.Text = appSettings.SmtpHost;
            if (appSettings.SmtpPort <= 0)
            {
                smtp_port.Text = "";
                SetWarning(smtp_port);
            }else
            {
                smtp_port.Text = appSettings.SmtpPort.ToString();
                SetSuccess(smtp_port);

            }
            smtp_usr.Text = appSettings.SmtpUsername;
            
            smtp_ssl.Checked = appSettings.SmtpUseSSL;
            
            smtp_sender.Text = appSettings.SmtpSender;
            // An empty sender passes this initial check. smtp_sender_TextChanged, reached later
            // through PendingSMTPState, rechecks it against the active flag.
            if (appSettings.SmtpSender == "" || NavValidate.EMAIL(appSettings.SmtpSender)) SetSuccess(smtp_sender);
            else SetWarning(smtp_sender);

            if (appSettings.SmtpRecipients != "")
            {
                char delim = ';';
                if (appSettings.SmtpRecipients.Contains(";"))
                    delim = ';';
                else if (appSettings.SmtpRecipients.Contains(","))
                    delim = ',';
                else if (appSettings.SmtpRecipients.Contains("|")) delim = '|';
                string strx = "";
                foreach (var item in appSettings.SmtpRecipients.Split(delim))
                {
                    if (NavValidate.EMAIL(item))
                        strx += (strx != "" ? ";" : "") + item;
                }
                smtp_replicant.Text = strx;
            }
            else
                smtp_replicant.Text = appSettings.SmtpRecipients;

            SetWarningsUIFromConfig();

            // smtp_ac is set before PendingSMTPState because every SMTP check reads
            // smtp_ac.Checked.
            smtp_ac.Checked = appSettings.SmtpActiv;
            PendingSMTPState(smtp_ac.Checked);

            // - Protokoll
            if (ConnectionIndex == "LOCAL")
            {
                // Logging fields are loaded only for "LOCAL"; remote connections leave them empty
                // and disabled. A MAXLOGDAYS below 1 is raised to 1, n_protdel's minimum.
                t_logdir.Text = appSettings.LOGPATH;
                cb_loglevel.SelectedIndex = appSettings.LOGLEVEL;
                n_protdel.Value = (decimal)(appSettings.MAXLOGDAYS < 1 ? 1 : appSettings.MAXLOGDAYS);
                cb_enlog.Checked = appSettings.ENABLELOG;
                PendingLogState(cb_enlog.Checked);
            }

            // The last-edit line is built from a template with four placeholders. Each present
            // value replaces its placeholder with its own fragment, and missing ones are blanked
            // below. The line is shown only if at least one value was present, tracked by
            // set_lock.
            string lastedit = T._(" am {value}");
            string lastedit2 = T._(" auf {value}");
            string lastedit3 = T._(" von {value}");
            string lastedit5 = T._(" mit Version {value}");
            string lastedit1 = T._("Zuletzt bearbeitet{set_u}{set_m}{set_date}{set_v}");

            bool set_lock = false;
            if (appSettings.set_date > DateTime.MinValue)
            {
                set_lock = true;
                // For example, with set_u "u1" and set_date present and set_m and set_v empty,
                // {set_u} and {set_date} are filled and {set_m} and {set_v} become "". The line
                // then reads the user fragment followed by the date fragment, in template order.
                lastedit1 = lastedit1.Replace("{set_date}", lastedit.Replace("{value}", appSettings.set_date.ToString()));
            }

            if (!string.IsNullOrEmpty(appSettings.set_u))
            {
                set_lock = true;
                lastedit1 = lastedit1.Replace("{set_u}", lastedit3.Replace("{value}", appSettings.set_u));
            }

            if (!string.IsNullOrEmpty(appSettings.set_m))
            {
                set_lock = true;
                lastedit1 = lastedit1.Replace("{set_m}", lastedit2.Replace("{value}", appSettings.set_m));
            }
            if (!string.IsNullOrEmpty(appSettings.set_v))
            {
                set_lock = true;
                lastedit1 = lastedit1.Replace("{set_v}", lastedit5.Replace("{value}", appSettings.set_v));
            }

            // Values that are not there leave no placeholder behind.
            lastedit1 = lastedit1.Replace("{set_u}", "").Replace("{set_m}", "").Replace("{set_date}", "").Replace("{set_v}", "");
            if (set_lock) l_lastedit.Text = lastedit1;

            UpdateCfgWarnungs();
        }

        /// <summary>
        /// Maps a bool to the two marking helpers: true marks valid, false marks invalid.
        /// </summary>
        private void SetUIState(Control control, bool State)
        {
            if(!State)
                SetWarning(control);
            else
                SetSuccess(control);
            
        }
        #region ui functions

        /// <summary>
        /// Marks a control invalid and recounts. The guard compares colours, not ControlToState, so
        /// a control already painted with the warning pair is not recounted. mWarnCount ends as the
        /// number of false entries in ControlToState. For example, three tracked controls with one
        /// false give 1, and t_chstate_Tick then shows "(1)" on save and keeps it disabled.
        /// </summary>
        private void SetWarning(Control d)
        {
            if (d.BackColor != warningback || d.ForeColor != warningfore)
            {
                ControlToState[d] = false;
                d.BackColor = warningback;
                d.ForeColor = warningfore;
                // -1 is only a transient value during the count. It is turned back into 0 when no
                // entry is false, so after this method mWarnCount is never negative.
                mWarnCount = -1;
                foreach (var item in ControlToState.Values)
                {
                    if (!item)
                    {
                        if (mWarnCount == -1) mWarnCount = 0;
                        mWarnCount++;
                    }
                }
                if (mWarnCount == -1) mWarnCount = 0;
            }
        }

        /// <summary>
        /// Mirror of SetWarning. A control that turns valid removes its false entry from the count,
        /// so fixing the last invalid field brings mWarnCount to 0 and lets the timer enable save.
        /// </summary>
        private void SetSuccess(Control d)
        {
            if (d.BackColor != successback || d.ForeColor != successfore)
            {
                ControlToState[d] = true;
                d.BackColor = successback;
                d.ForeColor = successfore;
                mWarnCount = -1;
                foreach (var item in ControlToState.Values)
                {
                    if (!item)
                    {
                        if (mWarnCount == -1) mWarnCount = 0;
                        mWarnCount++;
                    }
                }
                if (mWarnCount == -1) mWarnCount = 0;
            }
        }

        private void Notify(string Title, string Body)
        {
            // Nothing is shown once ExitApplication has set mAppExit. Calls from other threads are
            // re-invoked on the UI thread.
            if (!mAppExit)
            {
                if (InvokeRequired)
                {
                    Invoke(new NotifyDelegate(Notify), new object[] { Title, Body });
                }
                else
                {
                    var notification = new Toast.Notification(Title, Body, 5, FormAnimator.AnimationMethod.Slide, FormAnimator.AnimationDirection.Up);
                    notification.Show();
                }
            }
        }

        private void cb_enlog_CheckedChanged(object sender, EventArgs e)
        {
            PendingLogState(cb_enlog.Checked);
        }

        /// <summary>
        /// Enabling logging checks that the folder is writable and that a level is chosen.
        /// Disabling marks both valid so disabled fields cannot block saving.
        /// </summary>
        private void PendingLogState(bool OnOff)
        {
            b_seldirL.Enabled = OnOff;
            t_logdir.Enabled = OnOff;
            cb_loglevel.Enabled = OnOff;
            n_protdel.Enabled = OnOff;
            if (OnOff)
            {
                CheckDir(t_logdir.Text, t_logdir);
                if (cb_loglevel.SelectedIndex > 0)
                    SetSuccess(cb_loglevel);
                else
                    SetWarning(cb_loglevel);
            }
            else
            {
                SetSuccess(t_logdir);
                SetSuccess(cb_loglevel);
            }
        }

        /// <summary>
        /// The path counts as valid only if it is non-empty, exists and accepts a write: test.file
        /// is created in it and then deleted. Any exception, such as denied access or a malformed
        /// path, leaves isok false.
        /// </summary>
        private void CheckDir(string txt, TextBox control)
        {
            bool isok = false;
            string ris_drin = txt;
            // The separator is appended when missing, so "logs" and "logs" plus the separator both
            // lead to the same test file path.
            if (!ris_drin.EndsWith(Program.DirectorySeparatorChar ?? "")) ris_drin += Program.DirectorySeparatorChar;
            try
            {
                if (Directory.Exists(ris_drin))
                {
                    File.WriteAllText(ris_drin + "test.file", "testcontext");
                    File.Delete(ris_drin + "test.file");
                    isok = true;
                }
            }
            catch (Exception)
            {
            }
            // An empty text is invalid even if the separator alone names an existing directory.
            if (isok && txt != "")
                SetSuccess(control);
            else
                SetWarning(control);
        }

        /// <summary>
        /// Re-runs every SMTP field check with the new state, since each check passes its field
        /// unconditionally while SMTP is off. With SMTP off the notification panel is disabled and
        /// smtp_test is marked valid, so a pending test cannot block saving.
        /// </summary>
        private void PendingSMTPState(bool OnOff)
        {
            smtp_host.Enabled = OnOff;
            smtp_port.Enabled = OnOff;
            smtp_pw1.Enabled = OnOff;
            smtp_pw2.Enabled = OnOff;
            smtp_replicant.Enabled = OnOff;
            smtp_sender.Enabled = OnOff;
            smtp_ssl.Enabled = OnOff;
            smtp_test.Enabled = OnOff;
            smtp_usr.Enabled = OnOff;
            // The handlers are called directly with null arguments; none of them reads sender or
            // e.
            smtp_port_TextChanged(null, null);
            smtp_sender_TextChanged(null, null);
            smtp_usr_TextChanged(null, null);
            smtp_replicant_TextChanged(null, null);
            smtp_host_TextChanged(null, null);
            ChangePassSMTP();
            if (OnOff)
                p_emailwarn.Enabled = true;
            else
            {
                p_emailwarn.Enabled = false;
                SetSuccess(smtp_test);
            }
        }

        private void smtp_port_TextChanged(object sender, EventArgs e)
        {
            if (smtp_ac.Checked)
            {

                // Any difference from the stored port sets NeedNewCheckSmtpData. For example, a
                // stored port of 0 is loaded as an empty field, and "" differs from "0", so
                // turning SMTP on for such a config always requires a test.
                if (smtp_port.Text != appSettings.SmtpPort.ToString())
                {
                    NeedNewCheckSmtpData = true;
                }

                // Empty text, or text that TryGetNumber turns into 0, is invalid.
                if (smtp_port.Text == "" || Internal.TryGetNumber(smtp_port.Text) == 0)
                    SetWarning(smtp_port);
                else
                    SetSuccess(smtp_port);
            }
            else
                SetSuccess(smtp_port);
        }

        private void smtp_sender_TextChanged(object sender, EventArgs e)
        {
            if (smtp_ac.Checked)
            {
                if (smtp_sender.Text != appSettings.SmtpSender)
                {
                    NeedNewCheckSmtpData = true;
                }
                // Unlike SetUIConfig's initial check, an empty sender is invalid here while SMTP
                // is on.
                if (NavValidate.EMAIL(smtp_sender.Text))
                    SetSuccess(smtp_sender);
                else
                    SetWarning(smtp_sender);
            }
            else
                SetSuccess(smtp_sender);
        }

        private void smtp_pw1_TextChanged(object sender, EventArgs e)
        {
            ChangePassSMTP();
        }

        private void smtp_pw2_TextChanged(object sender, EventArgs e)
        {
            ChangePassSMTP();
        }

        /// <summary>
        /// With a stored password, leaving both fields empty keeps it and counts as valid; typing
        /// in either field requires both to match and demands a new test. Without a stored password
        /// both fields must be filled and equal. In that case NeedNewCheckSmtpData is set on every
        /// call while SMTP is on, so a first-time setup always needs a successful test.
        /// </summary>
        private void ChangePassSMTP()
        {
            if (smtp_ac.Checked)
            {
                if (appSettings.SmtpPassword != "")
                {
                    if (smtp_pw1.Text != "" || smtp_pw2.Text != "")
                    {
                        NeedNewCheckSmtpData = true;
                        if (smtp_pw1.Text != smtp_pw2.Text)
                        {
                            SetWarning(smtp_pw1);
                            SetWarning(smtp_pw2);
                        }
                        else
                        {
                            SetSuccess(smtp_pw1);
                            SetSuccess(smtp_pw2);
                        }
                    }
                    else
                    {
                        if (smtp_pw1.Text == "" && smtp_pw2.Text == "")
                        {
                            SetSuccess(smtp_pw1);
                            SetSuccess(smtp_pw2);
                        }
                    }
                }
                else
                {
                    NeedNewCheckSmtpData = true;
                    if (smtp_pw1.Text == "" || smtp_pw2.Text == "")
                    {
                        SetWarning(smtp_pw1);
                        SetWarning(smtp_pw2);
                    }
                    else
                    {
                        if (smtp_pw1.Text == smtp_pw2.Text)
                        {
                            SetSuccess(smtp_pw1);
                            SetSuccess(smtp_pw2);
                        }
                        else
                        {
                            SetWarning(smtp_pw1);
                            SetWarning(smtp_pw2);
                        }
                    }
                }
            }
            else
            {
                SetSuccess(smtp_pw1);
                SetSuccess(smtp_pw2);
            }
        }

        /// <summary>
        /// Overall result of the last finished email test. t_chstate_Tick consumes it and resets it
        /// to false when it clears a pending check.
        /// </summary>
        bool mSmtpTestState = false;
        private void smtp_usr_TextChanged(object sender, EventArgs e)
        {
            if (smtp_ac.Checked)
            {
                if (smtp_usr.Text != appSettings.SmtpUsername)
                {
                    NeedNewCheckSmtpData = true;
                }
                // A non-empty user name is the only requirement.
                if (smtp_usr.Text != "")
                    SetSuccess(smtp_usr);
                else
                    SetWarning(smtp_usr);
            }else
                SetSuccess(smtp_usr);
        }


        private void smtp_replicant_TextChanged(object sender, EventArgs e)
        {
            if (smtp_ac.Checked)
            {
                if (smtp_replicant.Text != appSettings.SmtpRecipients)
                {
                    NeedNewCheckSmtpData = true;
                }
                if (smtp_replicant.Text != "")
                {
                    l_smtpreperror.Text = "";
                    char delim = ';';
                    if (smtp_replicant.Text.Contains(";"))
                        delim = ';';
                    else if (smtp_replicant.Text.Contains(","))
                        delim = ',';
                    else if (smtp_replicant.Text.Contains("|")) delim = '|';
                    List<string> strx = new List<string>();
                    foreach (var item in smtp_replicant.Text.Split(delim))
                    {
                        if (!NavValidate.EMAIL(item.Trim()) && item.Trim() != "")
                            l_smtpreperror.Text += (l_smtpreperror.Text != "" ? ";" : "") + item.Trim();
                        else if (item.Trim() != "")
                        {
                            if (!strx.Contains(item.Trim()))
                                strx.Add(item.Trim());
                            else
                                l_smtpreperror.Text += (l_smtpreperror.Text != "" ? ";" : "") + item.Trim() + " " + T._("(mehrfach vorhanden)");
                        }
                    }
                    if (l_smtpreperror.Text == "")
                        SetSuccess(smtp_replicant);
                    else
                        SetWarning(smtp_replicant);
                }
                else
                {
                    // An empty recipient list is invalid while SMTP is on.
                    l_smtpreperror.Text = "";
                    SetWarning(smtp_replicant);
                }
            }
            else
            {
                SetSuccess(smtp_replicant);
                l_smtpreperror.Text = "";
            }
        }

        private void smtp_ac_CheckedChanged(object sender, EventArgs e)
        {
            PendingSMTPState(smtp_ac.Checked);
        }

        private void smtp_host_TextChanged(object sender, EventArgs e)
        {
            if (smtp_ac.Checked)
            {
                if (smtp_host.Text != appSettings.SmtpHost)
                {
                    NeedNewCheckSmtpData = true;
                }
                // A non-empty host is the only requirement; its format is not checked.
                if (smtp_host.Text != "")
                    SetSuccess(smtp_host);
                else
                    SetWarning(smtp_host);
            }
            else
                SetSuccess(smtp_host);

        }

        #endregion

        /// <summary>
        /// Removes the restart-service handler added in the constructor, stops further toasts and
        /// reports Cancel unless b_save_Click already stored a successful save.
        /// </summary>
        private void ExitApplication()
        {
            if (RemAppInstanz) ClientInternal.ClientInterpretor.OnRequestRestartService -= OnRequestRestartService;

            mAppExit = true;

            if (!ResultSet) DialogResult = System.Windows.Forms.DialogResult.Cancel;

        }

        private void BasicConfigurationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The tab extender is disposed before ExitApplication runs.
            _tabExtender?.Dispose();
            ExitApplication();
        }

        private void b_delcfgprofil_Click(object sender, EventArgs e)
        {
            // SelectedCells counts cells, not rows (GetCellCount of the selected cells gives 0 under
            // Mono). With full row selection each row contributes
            // one cell per column, so the pid list is de-duplicated with Contains.
            var gv_rows = gv_instanzes.SelectedCells.Count;
            // Rebuilt on each click. It holds the distinct pids of the selected rows whose profile
            // is still known.
            SelInstanzesForDelete = new List<string>();
            string deletes = "";
            if (gv_rows > 0)
            {
                for (int j = 0; j < gv_rows; j++)
                {
                    // SelectedCells[j] supplies only the row; the pid is always read from that
                    // row's UID column.
                    string pid = (string)gv_instanzes[gv_instanzes.Columns["UID"].Index, gv_instanzes.SelectedCells[j].RowIndex].Value;
                    if (pid != null && appInstanzes.ContainsKey(pid) && !SelInstanzesForDelete.Contains(pid))
                    {
                        SelInstanzesForDelete.Add(pid);
                        deletes += "\r\n- " + appInstanzes[pid].name;
                    }
                }
            }
            if (SelInstanzesForDelete.Count > 0)
            {
                // The confirmation text is singular or plural according to the count and ends with
                // the profile names collected above.
                if (MessageBox.Show(T._n("Soll das ausgewählte Profil wirklich gelöscht werden?", "Sollen die ausgewählten Profile wirklich gelöscht werden?", SelInstanzesForDelete.Count)
                    + "\r\n" + T._("Diese Aktion kann nicht rückgängig gemacht werden.") + deletes, b_delcfgprofil.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    foreach (var item in SelInstanzesForDelete)
                    {
                        // Each pid is removed remotely with type "removeprofile" or locally. The
                        // local tables change only for pids whose removal returned true, so a
                        // failed one stays listed.
                        if (RemAppInstanz ? ClientInternal.ClientInterpretor.PostConfigItem(new MivevioConfig() { type = "removeprofile", index = item }, ConnectionIndex) :
                            Internal.CfgMan.RemoveInstanz(item))
                        {
                            if (appInstanzes.ContainsKey(item)) appInstanzes.Remove(item);
                            // The profile's grid row is deleted, readers pointing at it fall back
                            // to no profile, and its combo choice keeps its pid but loses its
                            // name.
                            DataRow[] rows = avinstanztable.Select("UID = '" + item + "'");
                            if (rows.Length == 1)
                            {
                                rows[0].Delete();
                            }
                            rows = readertable.Select("uid = '" + item + "'");
                            if (rows.Length > 0)
                                for (int i1 = 0; i1 < rows.Length; i1++)
                                    rows[i1]["uid"] = "";
                            rows = avinstanztableforreader.Select("uid = '" + item + "'");
                            if (rows.Length == 1)
                                rows[0]["instanz"] = "";
                        }
                    }
                    // The no-profiles warning is recomputed the same way as in the constructor.
                    if (CfgWarnList.ContainsKey("cfgprofiles")) CfgWarnList.Remove("cfgprofiles");
                    if (appInstanzes.Count == 0)
                        CfgWarnList["cfgprofiles"] = T._("Es sind noch keine Konfigurationsprofile eingerichtet!");
                }
            }
        }

        /// <summary>
        /// Snapshot of this form's current, possibly unsaved, values for a profile dialog: SMTP
        /// active flag and recipients, notification slots, after-archive action and the any-reader
        /// option.
        /// </summary>
        private BasicInstanzConfiguration.BasicParentInfo GenBasicParrentInfo(string ignore_pid)
        {
            var bpi = new BasicInstanzConfiguration.BasicParentInfo()
            {
                smtp_ac = this.smtp_ac.Checked,
                smtp_replicant = this.smtp_replicant.Text,
                SmtpWarnings = GenerateEmailWarnings(),
                t2wafac = cb_afterfileac.SelectedIndex,
                anyreader = inst_otions.Contains("anyreader")
            };
            // Only with the anyreader option: the connection's readers, and the fcc_hash of every
            // other profile so the dialog can tell which cards are taken. ignore_pid keeps the
            // edited profile's own card out. For example, with profiles A (h1), B (h1) and C
            // (none), editing A gives [h1] from B, and a new profile ("") also gets [h1].
            if (bpi.anyreader)
            {
                bpi.Readers = new Dictionary<string, ReaderStateEvent>();
                if (ClientInternal.ClientInterpretor.ConReaders.ContainsKey(ConnectionIndex))
                    bpi.Readers = ClientInternal.ClientInterpretor.ConReaders[ConnectionIndex];
                bpi.alocated_cards = new List<string>();
                foreach (var item in appInstanzes.Values)
                {
                    if (item.pid != ignore_pid && !string.IsNullOrWhiteSpace(item.fcc_hash) && !bpi.alocated_cards.Contains(item.fcc_hash))
                        bpi.alocated_cards.Add(item.fcc_hash);
                }
            }

            return bpi;
        }

        private void b_newcfgprofil_Click(object sender, EventArgs e)
        {

            // A null config opens the dialog for a new profile; it arrives in bif_OnPresaveConfig
            // with an empty pid.
            BasicInstanzConfiguration bif = new BasicInstanzConfiguration(null, GenBasicParrentInfo(""));


            bif.OnCheckAllowUser += bif_OnCheckAllowUser;
            bif.OnPresaveConfig += bif_OnPresaveConfig;
            bif.OnCheckTextField += bif_OnCheckTextField;
            if(bif.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                bif.Close();
        }

        /// <summary>
        /// Only the "name" key is checked: it must differ from every other profile's name under
        /// exact string comparison. Any other key is accepted.
        /// </summary>
        private bool bif_OnCheckTextField(string pid, string key, string val)
        {
            foreach (var item in appInstanzes.Values)
            {
                if (item.pid != pid && key == "name" && item.name == val)
                    return false;
            }
            return true;
        }

        private string bif_OnPresaveConfig(InstanzConfig item)
        {
            // Invoked on the UI thread when called from elsewhere, because it changes bound
            // DataTables.
            if (this.InvokeRequired) { return this.Invoke(new BasicInstanzConfiguration.OnPresaveConfigDelegate(bif_OnPresaveConfig), item) as string; }
            // A new profile arrives with an empty pid and gets a GUID that is not yet in
            // appInstanzes.
            if (item.pid == "") item.pid = GetNewFreeGuid();

            var cr = new ComparisonResult();
            if (RemAppInstanz ? ClientInternal.ClientInterpretor.PostConfigItem(Internal.CfgMan.ToInterComDataItem(item), ConnectionIndex) :
                Internal.CfgMan.WriteConfigProfile(item, ref cr))
            {
                // The no-profiles warning is dropped, and the label refreshed, as soon as one
                // profile has been written.
                if (CfgWarnList.ContainsKey("cfgprofiles"))
                {
                    CfgWarnList.Remove("cfgprofiles");
                    UpdateCfgWarnungs();
                }
                this.appInstanzes[item.pid] = item;
                DataRow[] rows = avinstanztable.Select("UID = '" + item.pid + "'");
                // For an existing profile, its row is updated through the stored column indexes.
                // For a new profile, a row is appended with the pid in UID.
                if (rows.Length == 1)
                {
                    rows[0][colum_index_avinstanztable_name] = item.name;
                    rows[0][colum_index_avinstanztable_active] = !item.Inactive;
                    rows[0][colum_index_avinstanztable_logon] = (!string.IsNullOrEmpty(item.login_usr) && !string.IsNullOrEmpty(item.login_mno)) ? item.login_usr + "@" + item.login_mno : "";
                    rows[0][colum_index_avinstanztable_edit_from] = item.set_u + "@" + item.set_m;
                    rows[0][colum_index_avinstanztable_edit_at] = item.set_date;
                }
                else
                    avinstanztable.Rows.Add(item.name, !item.Inactive,
                    (!string.IsNullOrEmpty(item.login_usr) && !string.IsNullOrEmpty(item.login_mno)) ? item.login_usr + "@" + item.login_mno : "",
                    item.set_u + "@" + item.set_m,
                    item.set_date,
                    item.pid);
                // The reader combo choices follow the same update-or-append rule, so a renamed
                // profile shows its new name in the reader grid.
                rows = avinstanztableforreader.Select("uid = '" + item.pid + "'");
                if (rows.Length == 1)
                    rows[0]["instanz"] = item.name;
                else
                    avinstanztableforreader.Rows.Add(item.name, item.pid);

                // Returns "OK" on a successful write; any other string is the error text.
                return "OK";
            }
            return T._("Fehler beim Schreiben der Konfiguration");
        }

        /// <summary>
        /// Draws GUIDs until one is not already a profile key.
        /// </summary>
        private string GetNewFreeGuid()
        {
            string rng;
            rng = Guid.NewGuid().ToString();
            if (appInstanzes.ContainsKey(rng)) do
                {
                    rng = Guid.NewGuid().ToString();
                    System.Threading.Thread.Sleep(1);
                } while (appInstanzes.ContainsKey(rng));

            return rng;
        }

        /// <summary>
        /// A user and mno login pair may belong to only one profile. pid excludes the profile being
        /// edited, so saving it with its own login passes.
        /// </summary>
        private bool bif_OnCheckAllowUser(string pid, string Usr, string Mno)
        {
            foreach (var item in appInstanzes.Values)
            {
                if (item.pid != pid && item.login_usr == Usr && item.login_mno == Mno)
                    return false;
            }
            return true;
        }

        private void BasicConfigurationForm_Resize(object sender, EventArgs e)
        {
            return;

        }

        private void BasicConfigurationForm_ResizeEnd(object sender, EventArgs e)
        {
            return;

        }


        /// <summary>
        /// Internal function  called from OnResize event of
        /// DataGrid or forms that have DataGrids. This function
        /// will resize all columns of a form proportionally.
        /// </summary>
        /// <param name="dataGrid">
        /// DataGrid object that is on the form which we are resizing.
        /// </param>
        /// <param name="prevWidth">
        /// The last registered width of the datagrid (and most probably
        /// the width of the form). We will deduce this from the new width
        /// to find out the proportion by which we need to resize the columns.
        ///
        /// The next time this function is called, prevWidth will be updated
        /// by this method with the current width of the datagrid.
        /// </param>
        public void ResizeGrid(DataGridView dataGrid, ref int prevWidth)
        {
            // The first call with prevWidth 0 only records the width, and the equality check below
            // then returns.
            if (prevWidth == 0)
            { // Not initialized yet
                prevWidth = dataGrid.Width;
            }

            if (prevWidth == dataGrid.Width)
            {
                return; // no resizing is needed
            }

            // RowHeadersWidth, VerticalScrollBar.Width + 2 are constant overheads
            // (Ideally this should come from dataGrid.Width directly,
            //  but we the reported width includes these pixels even when
            //  the DataGrid is Anchored to prevent resizing of the grid)
            int constantWidth = SystemInformation.VerticalScrollBarWidth + dataGrid.RowHeadersWidth + 2;

            // Finding out the multiplication factor by which the columns should be expanded
            int multfactor = (100 * (dataGrid.Width - constantWidth)) / (prevWidth - constantWidth);
            // multfactor is the new-to-old ratio of usable width in percent, truncated. For
            // example, a scrollbar of 17 and row headers of 41 give a constant of 60. Growing from
            // 500 to 600 gives 100*540/440 = 122, so a 100-pixel column becomes (100*122+50)/100 =
            // 122.
            int newWidth;
            int totalAssigned = 0;
            DataGridViewColumn adjCol = null;
            for (int i = 0; i < dataGrid.ColumnCount; i++)
            {
                if (dataGrid.Columns[i].Visible == true)
                {
                    // Adding 50 before dividing by 100 rounds to the nearest pixel; MinimumWidth
                    // is the lower bound.
                    newWidth = (dataGrid.Columns[i].Width * multfactor + 50) / 100;
                    dataGrid.Columns[i].Width = Math.Max(newWidth, dataGrid.Columns[i].MinimumWidth);
                    totalAssigned += dataGrid.Columns[i].Width;
                    adjCol = dataGrid.Columns[i];
                }
            }
            /* Check for remaining space to which the columns can be expanded
             * if so, add them to the last column that is visible */
            if (adjCol == null) return;
            // The last visible column absorbs the rounding remainder, so the visible columns plus
            // the overhead fill the grid, unless that column's MinimumWidth stops it from
            // shrinking.
            newWidth = dataGrid.Width - totalAssigned + adjCol.Width - constantWidth;
            adjCol.Width = Math.Max(newWidth, adjCol.MinimumWidth);

            // Setting the PrevWidth variable to the current width of datagrid
            prevWidth = dataGrid.Width;
        }

        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
        }

        /// <summary>
        /// Runs only if every tracked smtp_ control except the button itself is valid; otherwise a
        /// toast is shown. The button stays disabled until EmailTest reports ExitState.
        /// </summary>
        private void smtp_test_Click(object sender, EventArgs e)
        {
            bool ControlCheck = true;
            foreach (var item in ControlToState.Keys)
            {
                if (item.Name.StartsWith("smtp_") && item.Name != "smtp_test" && !ControlToState[item])
                    ControlCheck = false;
            }


            if (ControlCheck)
            {
                smtp_test.Enabled = false;
                cEmailTest.Reset();
                cEmailTest.Port = (int)Internal.TryGetNumber(smtp_port.Text);
                cEmailTest.Host = smtp_host.Text;
                cEmailTest.SSL = smtp_ssl.Checked;
                cEmailTest.User = smtp_usr.Text;
                // Empty password fields mean the stored password is tested, which matches
                // ChangePassSMTP's keep-existing rule.
                cEmailTest.Pass = (smtp_pw1.Text != "") ? smtp_pw1.Text : this.appSettings.SmtpPassword;
                cEmailTest.Sender = smtp_sender.Text;
                cEmailTest.Replicants = smtp_replicant.Text;
                cEmailTest.Test("Testmeldung von " + Program.APPNAME, "Dies ist eine Testmeldung von der Anwendung " + Program.APPNAME + ".");
            }
            else
                Notify("Email Test", "Email Test kann leider nicht ausgeführt werden.");
        }

        /// <summary>
        /// Each state change is shown as a toast. On the final change the overall result is kept in
        /// mSmtpTestState for the timer, and the button is enabled again.
        /// </summary>
        private void EmailTest_OnStateChange(int CurrentStateCode, bool CurrentStateCodeResult, bool ExitState, bool OverallState, string Message)
        {
            if (this.InvokeRequired) { this.Invoke(new EmailTest.OnStateChangeDelegate(EmailTest_OnStateChange), CurrentStateCode, CurrentStateCodeResult, ExitState, OverallState, Message); return; }
            Notify("Email Test", Message);
            if (ExitState)
            {
                mSmtpTestState = OverallState;
                smtp_test.Enabled = true;
            }



        }

        /// <summary>
        /// Number of controls currently marked invalid, maintained by SetWarning and SetSuccess.
        /// </summary>
        int mWarnCount = 0;
        /// <summary>
        /// Set by a successful save so that ExitApplication does not overwrite DialogResult.OK with
        /// Cancel.
        /// </summary>
        bool ResultSet = false;
        /// <summary>
        /// Raised by any SMTP field edit that differs from the stored value, and always while no
        /// password is stored. Only t_chstate_Tick clears it, after a successful test.
        /// </summary>
        bool NeedNewCheckSmtpData = false;
        /// <summary>
        /// Set in ExitApplication; Notify checks it and shows nothing afterwards.
        /// </summary>
        bool mAppExit = false;
        #endregion

        /// <summary>
        /// Polls once per second. Save is blocked while any control is invalid or an SMTP change
        /// awaits a successful test. The caption shows the invalid count, for example "(2)", and is
        /// rewritten only when the count differs from mLastFCount. When nothing blocks, the plain
        /// caption and green styling come back.
        /// </summary>
        private void t_chstate_Tick(object sender, EventArgs e)
        {
            if (mWarnCount > 0 || mWarnCount == -1 || (NeedNewCheckSmtpData && smtp_ac.Checked))
            {
                if (mWarnCount != -1 && mLastFCount != mWarnCount)
                {
                    b_save.Text = b_save_text + " (" + mWarnCount.ToString() + ")";
                    mLastFCount = mWarnCount;
                }
                if (b_save.Enabled)
                {
                    b_save.ForeColor = Color.Red;
                    b_save.FlatAppearance.BorderColor = Color.Red;
                    b_save.Enabled = false;
                }
            }
            else
            {
                if (!b_save.Enabled)
                {
                    b_save.Text = b_save_text;
                    b_save.Enabled = true;
                    b_save.FlatAppearance.BorderColor = Color.Green;
                    b_save.ForeColor = Color.Green;
                }
            }

            // A pending SMTP change marks smtp_test invalid, which itself counts in mWarnCount.
            // The tick that sees a successful test clears the flag and the mark, and save unlocks
            // on the following tick.
            if (NeedNewCheckSmtpData && smtp_ac.Checked)
            {
                SetWarning(smtp_test);
                if (mSmtpTestState)
                {
                    NeedNewCheckSmtpData = false;
                    mSmtpTestState = false;
                    SetSuccess(smtp_test);
                }
            }
        }

        /// <summary>
        /// Count last written into the save caption, used to skip redundant caption updates.
        /// </summary>
        int mLastFCount = 0;

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            return;
        }

        /// <summary>
        /// An empty folder is invalid only while logging is on. Any other text goes through
        /// CheckDir on every change, which writes a test file each time the path exists.
        /// </summary>
        private void t_logdir_TextChanged(object sender, EventArgs e)
        {
            if (t_logdir.Text == "")
            {
                if (cb_enlog.Checked)
                    SetWarning(t_logdir);
                else
                    SetSuccess(t_logdir);
            }else
            CheckDir(t_logdir.Text, t_logdir);

        }

        /// <summary>
        /// The folder dialog starts at the current text. Assigning the chosen folder triggers
        /// t_logdir_TextChanged and with it the writability check.
        /// </summary>
        private void b_seldirL_Click(object sender, EventArgs e)
        {
            fb1.RootFolder = Environment.SpecialFolder.Desktop;
            fb1.SelectedPath = t_logdir.Text;
            if (fb1.ShowDialog() == DialogResult.OK)
            {
                t_logdir.Text = fb1.SelectedPath;
            }
        }

        private void cb_loglevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cb_enlog.Checked)
            {
                // Index 0, "---", is invalid while logging is on.
                if (cb_loglevel.SelectedIndex > 0)
                    SetSuccess(cb_loglevel);
                else
                    SetWarning(cb_loglevel);
            }
            else
                SetSuccess(cb_loglevel);

        }

        /// <summary>
        /// Copies every control into appSettings, then posts it. Local-only fields (listener IPs
        /// and ports, data and log folders, logging) are written only for "LOCAL", so a remote save
        /// keeps the values that came with the config.
        /// </summary>
        private void b_save_Click(object sender, EventArgs e)
        {
            // Save UI State in configuration structure
            appSettings.t2wscannall = cb_scanall.Checked;
            appSettings.use_any_reader = cb_useanyreader.Checked;
            appSettings.extconfig = ch_extsettings.Checked;
            appSettings.t2wafac = cb_afterfileac.SelectedIndex;
            if (ConnectionIndex == "LOCAL")
            {
                // The all-interfaces caption is stored as "*"; a listed address is stored as it
                // is.
                appSettings.rem_listen_ip = (string)cb_srvinterface.SelectedItem == txt_anyinterfaces ? "*" : (string)cb_srvinterface.SelectedItem;
                appSettings.rem_listen = cb_remac.Checked;
                appSettings.rem_listen_port = (int)Internal.TryGetNumber(t_srvport.Text);
                appSettings.rem_listen_auth = cb_rmwauth.Checked;
                appSettings.remreadersip = (string)cb_exrsrvinterface.SelectedItem == txt_anyinterfaces ? "*" : (string)cb_exrsrvinterface.SelectedItem;
                appSettings.remreaders = cb_remreaders.Checked;
                appSettings.remreadersport = (int)Internal.TryGetNumber(t_exr_srvport.Text);
            }
            
            // appSettings.readers is rebuilt from readertable rows only. Stored readers without a
            // row, such as rows removed by b_delunusedreader or unreachable readers with no live
            // profile, disappear from the config.
            appSettings.readers = new Dictionary<string, ReaderConfig>();
            foreach (DataRow r in readertable.Rows)
            {
                string newinstanz = (string)r["uid"];
                // Mono's combo cell stores the profile name it shows, not the pid behind it.
                if (!appInstanzes.ContainsKey(newinstanz)) newinstanz = appInstanzes.Keys.FirstOrDefault(k => appInstanzes[k].name == newinstanz) ?? "";
                // Both idx and ep_index take the row's readeridx, which is also the dictionary key
                // below. The readerbn column supplies the plain name, without the unreachable
                // suffix.
                ReaderConfig rc = new ReaderConfig()
                {
                    name = (string)r["readerbn"],
                    serial = (string)r["readersn"],
                    ver = (string)r["readerv"],
                    vendor = (string)r["readervend"],
                    idx = (string)r["readeridx"],
                    ep_index = (string)r["readeridx"],
                    type = (string)r["readertype"],
                    contactless = (bool)r["contactles"],
                    ep_instance = (string)r["epinstance"],
                    instanz = newinstanz
                };
                appSettings.readers[rc.idx] = rc;
            }

            if (ConnectionIndex == "LOCAL")
            {
                appSettings.datadir = t_datadir.Text;
                appSettings.LOGPATH = t_logdir.Text;

                appSettings.ENABLELOG = cb_enlog.Checked;
                appSettings.LOGLEVEL = cb_loglevel.SelectedIndex;
                appSettings.MAXLOGDAYS = (int)n_protdel.Value;
            }

            appSettings.SmtpActiv = smtp_ac.Checked;
            appSettings.SmtpPort = (int)Internal.TryGetNumber(smtp_port.Text);
            appSettings.SmtpUsername = smtp_usr.Text;
            appSettings.SmtpUseSSL = smtp_ssl.Checked;
            appSettings.SmtpSender = smtp_sender.Text;
            appSettings.SmtpHost = smtp_host.Text;
            // The password is overwritten only when a new one was typed; empty fields keep the
            // stored one.
            if (smtp_pw1.Text != "")
                appSettings.SmtpPassword = smtp_pw1.Text;

            char delim = ';';
            if (smtp_replicant.Text.Contains(";"))
                delim = ';';
            else if (smtp_replicant.Text.Contains(",")) delim = ',';
            else if (smtp_replicant.Text.Contains("|")) delim = '|';

            string replicants = "";
            List<string> repliced = new List<string>();
            foreach (var item in smtp_replicant.Text.Split(delim))
            {
                if (NavValidate.EMAIL(item.Trim()) && !repliced.Contains(item.Trim()))
                {
                    replicants += (replicants != "" ? ";" : "") + item.Trim();
                    repliced.Add(item.Trim());
                }
            }
            

            appSettings.SmtpRecipients = replicants;
            // The notification slots are regenerated from the check boxes into the same array
            // instance when one exists.
            appSettings.SmtpWarnings = GenerateEmailWarnings();

            // Edit stamp of version, UTC time, user and machine, which SetUIConfig later shows in
            // the last-edit line.
            appSettings.set_v = Application.ProductVersion;
            appSettings.set_date = DateTime.Now.ToUniversalTime();
            appSettings.set_u = System.Environment.UserName;
            appSettings.set_m = System.Environment.MachineName;

            // Save
            string errormsg = T._("Allgemeiner Fehler");
            
            var cr = new ComparisonResult();
            // On success DialogResult becomes OK, which closes the form when it was opened with
            // ShowDialog. On failure only the generic error toast appears, and the form stays open
            // with appSettings already changed.
            if (RemAppInstanz ? ClientInternal.ClientInterpretor.PostConfigItem(Internal.CfgMan.ToInterComDataItem(appSettings), ConnectionIndex) : Internal.CfgMan.WriteBasicConfig(appSettings, ref cr))
            {
                ResultSet = true;
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Notify(T._("Konfiguration"), T._("gespeichert."));
            }
            else
                Notify(T._("Fehler"), errormsg);

        }

        private void p_isl_Click(object sender, EventArgs e)
        {
            // Hands the click on with its sender and arguments to Program.ActionNavSupportClick.
            Program.ActionNavSupportClick(sender, e);
        }

        private void link_web_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.vendor.example");
        }

        private void link_mail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("mailto:info@vendor.example");

        }

        private void b_close_Click(object sender, EventArgs e)
        {
            // Closing raises BasicConfigurationForm_FormClosing, which sets DialogResult to Cancel
            // unless a save succeeded.
            Close();
        }

        private void b_about_Click(object sender, EventArgs e)
        {
            // Reloads every control from appSettings and drops unsaved field edits. appSettings
            // values already written by GenerateEmailWarnings or by SetUIConfig's remote-reader
            // defaults stay.
            SetUIConfig();
        }

        /// <summary>
        /// Works in two passes. The confirmation lists unreachable readers that still have a live
        /// profile; if the user agrees, rows are removed for every stored reader that is not
        /// connected. Only readertable changes here; the config follows on the next save.
        /// </summary>
        private void b_delunusedreader_Click(object sender, EventArgs e)
        {
            string cwl_msg = "";
            if (appSettings.readers != null && appSettings.readers.Count > 0)
                foreach (var item in appSettings.readers.Keys)
                    if (!HandleReaders.Contains(item) && appInstanzes.ContainsKey(appSettings.readers[item].instanz))
                    {
                        cwl_msg += "\r\n" + appSettings.readers[item].name + (appInstanzes.ContainsKey(appSettings.readers[item].instanz) ? ", " + T._("Profil") + ": " + appInstanzes[appSettings.readers[item].instanz].name : "");
                    }

            // Nothing to list means no prompt and no removal.
            if (cwl_msg == "") return;
            if (MessageBox.Show(cwl_msg, b_delunusedreader.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;

            if (appSettings.readers != null && appSettings.readers.Count > 0)
                foreach (var item in appSettings.readers.Keys)
                    if (!HandleReaders.Contains(item))
                    {
                        // Rows are matched by readeridx, and a row is removed only when exactly
                        // one matches.
                        DataRow[] rows = readertable.Select("readeridx = '" + item + "'");
                        if (rows.Length == 1)
                        {
                            readertable.Rows.Remove(rows[0]);
                        }
                    }
        }

        private void DebugReaders()
        {
        }

        private void b_recheckcardreader_Click(object sender, EventArgs e)
        {
            // Re-queries the readers and rebuilds readertable and the "readers" warning exactly as
            // the constructor does, then refreshes the label. Profile picks made in the grid but
            // not saved are replaced by the stored ones.
            AvCardReaders = (RemAppInstanz ? ClientInternal.ClientReaderFinder.GetConReaders(ConnectionIndex) : Internal.ReaderFinder.AvReaderList);

            HandleReaders = new List<string>();
            DebugReaders();
            readertable.Rows.Clear();
            if (CfgWarnList.ContainsKey("readers")) CfgWarnList.Remove("readers");
            string cwl_msg = "";

            if (AvCardReaders != null && AvCardReaders.Count > 0)
            {
                foreach (var item in AvCardReaders)
                {
                    if (appSettings.readers != null && appSettings.readers.ContainsKey(item.virtual_index))
                    {
                        if (!HandleReaders.Contains(item.virtual_index)) HandleReaders.Add(item.virtual_index);
                        readertable.Rows.Add(item.name, item.virtual_index, item.name, item.type, true, item.vendor,
                        !string.IsNullOrWhiteSpace(item.instance_handler) ? item.instance_handler : "", item.serial, item.ver,
                            appSettings.readers[item.virtual_index].contactless, appInstanzes.ContainsKey(appSettings.readers[item.virtual_index].instanz) ? appSettings.readers[item.virtual_index].instanz : "");

                    }
                    else
                    {
                        readertable.Rows.Add(item.name, item.virtual_index, item.name, item.type, true, item.vendor,
                        !string.IsNullOrWhiteSpace(item.instance_handler) ? item.instance_handler : "", item.serial, item.ver,
                            item.contactless, "");
                    }

                }
            }

            if (appSettings.readers!=null && appSettings.readers.Count > 0)
                foreach (var item in appSettings.readers.Keys)
                    if (!HandleReaders.Contains(item) && appInstanzes.ContainsKey(appSettings.readers[item].instanz))
                    {
                        cwl_msg += "- " + T._("Kartenleser für das Profil {0} ist nicht erreichbar!", appInstanzes[appSettings.readers[item].instanz].name) + "\r\n";
                        readertable.Rows.Add(T._("{0} (NICHT ERREICHBAR)", appSettings.readers[item].name), item, appSettings.readers[item].name, appSettings.readers[item].type, false, appSettings.readers[item].vendor,
                        !string.IsNullOrWhiteSpace(appSettings.readers[item].ep_instance) ? appSettings.readers[item].ep_instance : "", appSettings.readers[item].serial, appSettings.readers[item].ver,
                        appSettings.readers[item].contactless, appInstanzes.ContainsKey(appSettings.readers[item].instanz) ? appSettings.readers[item].instanz : "");
                    }
            if (cwl_msg != "") CfgWarnList["readers"] = cwl_msg;
            UpdateCfgWarnungs();
        }
        /// <summary>
        /// Keyed warnings ("cfgprofiles", "readers") that can be replaced or removed one by one.
        /// GenericCfgWarnList holds the fixed notes for remote connections.
        /// </summary>
        private Dictionary<string, string> CfgWarnList = new Dictionary<string, string>();
        List<string> GenericCfgWarnList = new List<string>();
        /// <summary>
        /// Joins both lists into l_cfgwarnings. Entries that already start with "- " are taken
        /// verbatim, since the reader warnings carry their own prefix and line breaks; others get
        /// "- " and a line break. Title and text are hidden when the result is empty.
        /// </summary>
        private void UpdateCfgWarnungs()
        {
            if (this.InvokeRequired) { this.Invoke(new EmptyDelegate(UpdateCfgWarnungs)); return; }
            l_cfgwarnings.Text = "";
            foreach (var item in this.GenericCfgWarnList)
            {
                l_cfgwarnings.Text += (item.StartsWith("- ") ? item : "- " + item + "\r\n");
            }

            foreach (var item in CfgWarnList.Values)
            {
                l_cfgwarnings.Text += (item.StartsWith("- ") ? item : "- " + item + "\r\n");
            }
            if (l_cfgwarnings.Text == "")
            {
                l_cfgwarnings.Visible = false;
                l_cfgwarningstitle.Visible = false;
            }
            else
            {
                l_cfgwarnings.Visible = true;
                l_cfgwarningstitle.Visible = true;
            }
        }

        List<string> SelInstanzesForDelete = new List<string>();
        /// <summary>
        /// One tester for the form's lifetime; smtp_test_Click resets it before each run.
        /// </summary>
        EmailTest cEmailTest = new EmailTest();

        /// <summary>
        /// Copies the remote-reader auth key from local_data. Clipboard exceptions, for example
        /// when another process holds the clipboard, are swallowed.
        /// </summary>
        private void b_openextauth_Click(object sender, EventArgs e)
        {
            if (local_data != null && local_data.ContainsKey("remreadersauth"))
            {
                try
                {
                    Clipboard.SetText(local_data["remreadersauth"] ?? "");
                }
                catch
                {

                }
            }
        }

        private void cb_extreader_CheckedChanged(object sender, EventArgs e)
        {
            PendingREMReadersState(cb_remreaders.Checked);
        }

        /// <summary>
        /// Enabling reruns the reader-port check. Disabling clears its mark and reruns the
        /// management-port check, so a collision warning set while both were enabled goes away.
        /// </summary>
        private void PendingREMReadersState(bool OnOff)
        {
            panel_remcardreaders.Enabled = OnOff;
            if (OnOff)
                t_exrsrvport_TextChanged(null, null);
            else
            {
                SetSuccess(t_exr_srvport);
                t_srvport_TextChanged(null, null);
            }

        }

        /// <summary>
        /// The port is valid when it is non-zero and, if remote management is also on, different
        /// from t_srvport. For example, both at 15000 with both boxes checked marks both fields
        /// invalid. Changing one to 15001 marks it valid and also marks the other valid unless its
        /// number is 0.
        /// </summary>
        private void t_exrsrvport_TextChanged(object sender, EventArgs e)
        {
            if (cb_remreaders.Checked)
            {

                if (t_exr_srvport.Text == "" || Internal.TryGetNumber(t_exr_srvport.Text) == 0)
                    SetWarning(t_exr_srvport);
                else
                {
                    if (cb_remac.Checked)
                    {
                        uint srvport = Internal.TryGetNumber(t_srvport.Text);
                        uint rmdport = Internal.TryGetNumber(t_exr_srvport.Text);
                        if (srvport != rmdport)
                        {
                            SetSuccess(t_exr_srvport);
                            if (srvport != 0) SetSuccess(t_srvport);
                        }
                        else
                        {
                            SetWarning(t_srvport);
                            SetWarning(t_exr_srvport);
                        }
                    }
                    else
                        SetSuccess(t_exr_srvport);
                }
            }
            else
                SetSuccess(t_exr_srvport);
        }

        private void cb_rmwauth_CheckedChanged(object sender, EventArgs e)
        {
            PendingREMAUTHState(cb_rmwauth.Checked);
        }

        /// <summary>
        /// Copies the management auth key from local_data; clipboard exceptions are swallowed as in
        /// b_openextauth_Click.
        /// </summary>
        private void b_openextmanageauth_Click(object sender, EventArgs e)
        {
            if (local_data != null && local_data.ContainsKey("remmanageauth"))
            {
                try
                {
                    Clipboard.SetText(local_data["remmanageauth"] ?? "");
                }
                catch
                {

                }
            }
        }

        private void PendingREMAUTHState(bool OnOff)
        {
            b_openextmanageauth.Enabled = OnOff;
        }

        private void cb_remac_CheckedChanged(object sender, EventArgs e)
        {
            PendingREMMANState(cb_remac.Checked);
        }

        private void b_seldirE_Click(object sender, EventArgs e)
        {
            fb1.RootFolder = Environment.SpecialFolder.Desktop;
            fb1.SelectedPath = t_datadir.Text;
            if (fb1.ShowDialog() == DialogResult.OK)
            {
                t_datadir.Text = fb1.SelectedPath;
            }
        }

        /// <summary>
        /// Mirror of PendingREMReadersState for the management listener.
        /// </summary>
        private void PendingREMMANState(bool OnOff)
        {
            panel_remmanag.Enabled = OnOff;
            
            if (OnOff)
                t_srvport_TextChanged(null, null);
            else
            {
                SetSuccess(t_srvport);
                t_exrsrvport_TextChanged(null, null);
            }
                
        }

        /// <summary>
        /// Mirror of t_exrsrvport_TextChanged with the roles of the two ports swapped.
        /// </summary>
        private void t_srvport_TextChanged(object sender, EventArgs e)
        {
            if (cb_remac.Checked)
            {
                
                if (t_srvport.Text == "" || Internal.TryGetNumber(t_srvport.Text) == 0)
                    SetWarning(t_srvport);
                else
                {
                    if (cb_remreaders.Checked)
                    {
                        uint srvport = Internal.TryGetNumber(t_srvport.Text);
                        uint rmdport = Internal.TryGetNumber(t_exr_srvport.Text);
                        if (srvport != rmdport)
                        {
                            SetSuccess(t_srvport);
                            if (rmdport != 0) SetSuccess(t_exr_srvport);
                        }
                        else
                        {
                            SetWarning(t_srvport);
                            SetWarning(t_exr_srvport);
                        }
                    }
                    else
                        SetSuccess(t_srvport);
                }
            }
            else
                SetSuccess(t_srvport);
        }

        private void ch_extsettings_CheckedChanged(object sender, EventArgs e)
        {
            UpdateExtSettings(ch_extsettings.Checked);
        }

        /// <summary>
        /// Shows or hides tabs by removing and re-adding TabPages, and the presence of tab_service
        /// tells which state is current. Turning on re-adds protokolltab and tab_service before
        /// tabInfo so that tabInfo stays last. No branch adds emailtab or emailwarntab back, and
        /// each branch that runs removes them if present.
        /// </summary>
        private void UpdateExtSettings(bool OnOff)
        {
            if (!OnOff)
            {
                if (tabControl1.TabPages.Contains(tab_service))
                {
                    tabControl1.TabPages.Remove(emailtab);
                    tabControl1.TabPages.Remove(emailwarntab);
                    tabControl1.TabPages.Remove(protokolltab);
                    tabControl1.TabPages.Remove(tab_service);
                }
            }else
            {
                if (!tabControl1.TabPages.Contains(tab_service))
                {
                    tabControl1.TabPages.Remove(tabInfo);
                    tabControl1.TabPages.Remove(emailtab);
                    tabControl1.TabPages.Remove(emailwarntab);
                    tabControl1.TabPages.Add(protokolltab);
                    tabControl1.TabPages.Add(tab_service);
                    tabControl1.TabPages.Add(tabInfo);
                }else
                if (tabControl1.TabPages.Contains(emailtab))
                {
                    tabControl1.TabPages.Remove(emailtab);
                    tabControl1.TabPages.Remove(emailwarntab);
                }
            }
        }

        /// <summary>
        /// Delegate types for Invoke marshalling; NotifyDelegate and EmptyDelegate serve Notify and
        /// UpdateCfgWarnungs.
        /// </summary>
        private delegate void BoolDelegate(bool p);
        private delegate void EmptyDelegate();
        private delegate void NotifyDelegate(string Title, string Body);
        private delegate void TxtDelegate(string txt);
    }
}
#pragma warning restore 1591
