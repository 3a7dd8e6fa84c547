#pragma warning disable 1591

namespace PelnoNex
{
    partial class BasicConfigurationForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ch_extsettings = new System.Windows.Forms.CheckBox();
            this.l_cfgwarnings = new System.Windows.Forms.Label();
            this.l_cfgwarningstitle = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cb_afterfileac = new System.Windows.Forms.ComboBox();
            this.cb_scanall = new System.Windows.Forms.CheckBox();
            this.b_seldirE = new System.Windows.Forms.Button();
            this.t_datadir = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.b_delunusedreader = new System.Windows.Forms.Button();
            this.b_recheckcardreader = new System.Windows.Forms.Button();
            this.cfg_readers = new System.Windows.Forms.DataGridView();
            this.lcuruser = new System.Windows.Forms.Label();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.b_delcfgprofil = new System.Windows.Forms.Button();
            this.b_newcfgprofil = new System.Windows.Forms.Button();
            this.gv_instanzes = new System.Windows.Forms.DataGridView();
            this.emailtab = new System.Windows.Forms.TabPage();
            this.smtp_ac = new System.Windows.Forms.CheckBox();
            this.smtp_test = new System.Windows.Forms.Button();
            this.smtp_replicant = new System.Windows.Forms.TextBox();
            this.smtp_sender = new System.Windows.Forms.TextBox();
            this.smtp_usr = new System.Windows.Forms.TextBox();
            this.smtp_ssl = new System.Windows.Forms.CheckBox();
            this.smtp_pw2 = new System.Windows.Forms.TextBox();
            this.smtp_pw1 = new System.Windows.Forms.TextBox();
            this.smtp_port = new System.Windows.Forms.TextBox();
            this.smtp_host = new System.Windows.Forms.TextBox();
            this.l_smtpreperror = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.emailwarntab = new System.Windows.Forms.TabPage();
            this.p_emailwarn = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.emw_2 = new System.Windows.Forms.CheckBox();
            this.emw_3 = new System.Windows.Forms.CheckBox();
            this.emw_6 = new System.Windows.Forms.CheckBox();
            this.emw_1 = new System.Windows.Forms.CheckBox();
            this.emw_5 = new System.Windows.Forms.CheckBox();
            this.emw_4 = new System.Windows.Forms.CheckBox();
            this.protokolltab = new System.Windows.Forms.TabPage();
            this.n_protdel = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.cb_enlog = new System.Windows.Forms.CheckBox();
            this.b_seldirL = new System.Windows.Forms.Button();
            this.t_logdir = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.cb_loglevel = new System.Windows.Forms.ComboBox();
            this.tab_service = new System.Windows.Forms.TabPage();
            this.panel_serviceopt = new System.Windows.Forms.Panel();
            this.panel_remmanag = new System.Windows.Forms.Panel();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.cb_srvinterface = new System.Windows.Forms.ComboBox();
            this.t_srvport = new System.Windows.Forms.TextBox();
            this.cb_rmwauth = new System.Windows.Forms.CheckBox();
            this.b_openextmanageauth = new System.Windows.Forms.Button();
            this.panel_remcardreaders = new System.Windows.Forms.Panel();
            this.exr_label22 = new System.Windows.Forms.Label();
            this.exr_label23 = new System.Windows.Forms.Label();
            this.b_openextauth = new System.Windows.Forms.Button();
            this.cb_exrsrvinterface = new System.Windows.Forms.ComboBox();
            this.t_exr_srvport = new System.Windows.Forms.TextBox();
            this.cb_remac = new System.Windows.Forms.CheckBox();
            this.cb_remreaders = new System.Windows.Forms.CheckBox();
            this.tabInfo = new System.Windows.Forms.TabPage();
            this.link_mail = new System.Windows.Forms.LinkLabel();
            this.link_web = new System.Windows.Forms.LinkLabel();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.p_isl = new System.Windows.Forms.PictureBox();
            this.l_curmachine = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.l_curuser = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.l_softver = new System.Windows.Forms.Label();
            this.l_lastedit = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.b_close = new System.Windows.Forms.Button();
            this.b_about = new System.Windows.Forms.Button();
            this.b_save = new System.Windows.Forms.Button();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.t_chstate = new System.Windows.Forms.Timer(this.components);
            this.fb1 = new System.Windows.Forms.FolderBrowserDialog();
            this.cb_useanyreader = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cfg_readers)).BeginInit();
            this.tabPage6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gv_instanzes)).BeginInit();
            this.emailtab.SuspendLayout();
            this.emailwarntab.SuspendLayout();
            this.p_emailwarn.SuspendLayout();
            this.protokolltab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.n_protdel)).BeginInit();
            this.tab_service.SuspendLayout();
            this.panel_remmanag.SuspendLayout();
            this.panel_remcardreaders.SuspendLayout();
            this.tabInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.p_isl)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage6);
            this.tabControl1.Controls.Add(this.emailtab);
            this.tabControl1.Controls.Add(this.emailwarntab);
            this.tabControl1.Controls.Add(this.protokolltab);
            this.tabControl1.Controls.Add(this.tab_service);
            this.tabControl1.Controls.Add(this.tabInfo);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(8, 10);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(994, 449);
            this.tabControl1.TabIndex = 18;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.cb_useanyreader);
            this.tabPage1.Controls.Add(this.ch_extsettings);
            this.tabPage1.Controls.Add(this.l_cfgwarnings);
            this.tabPage1.Controls.Add(this.l_cfgwarningstitle);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.cb_afterfileac);
            this.tabPage1.Controls.Add(this.cb_scanall);
            this.tabPage1.Controls.Add(this.b_seldirE);
            this.tabPage1.Controls.Add(this.t_datadir);
            this.tabPage1.Controls.Add(this.label7);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(986, 420);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Allgemeine Einstellungen";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // ch_extsettings
            // 
            this.ch_extsettings.AutoSize = true;
            this.ch_extsettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ch_extsettings.Location = new System.Drawing.Point(720, 9);
            this.ch_extsettings.Name = "ch_extsettings";
            this.ch_extsettings.Size = new System.Drawing.Size(259, 20);
            this.ch_extsettings.TabIndex = 57;
            this.ch_extsettings.Text = "Erweiterte Einstellungen anzeigen";
            this.ch_extsettings.UseVisualStyleBackColor = true;
            this.ch_extsettings.CheckedChanged += new System.EventHandler(this.ch_extsettings_CheckedChanged);
            // 
            // l_cfgwarnings
            // 
            this.l_cfgwarnings.AutoSize = true;
            this.l_cfgwarnings.Location = new System.Drawing.Point(92, 173);
            this.l_cfgwarnings.Name = "l_cfgwarnings";
            this.l_cfgwarnings.Size = new System.Drawing.Size(11, 16);
            this.l_cfgwarnings.TabIndex = 56;
            this.l_cfgwarnings.Text = "-";
            // 
            // l_cfgwarningstitle
            // 
            this.l_cfgwarningstitle.AutoSize = true;
            this.l_cfgwarningstitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.l_cfgwarningstitle.ForeColor = System.Drawing.Color.Red;
            this.l_cfgwarningstitle.Location = new System.Drawing.Point(6, 173);
            this.l_cfgwarningstitle.Name = "l_cfgwarningstitle";
            this.l_cfgwarningstitle.Size = new System.Drawing.Size(89, 16);
            this.l_cfgwarningstitle.TabIndex = 55;
            this.l_cfgwarningstitle.Text = "Warnungen:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 144);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(296, 16);
            this.label1.TabIndex = 54;
            this.label1.Text = "Dateien nach dem Archivieren vom USB Dongle ";
            // 
            // cb_afterfileac
            // 
            this.cb_afterfileac.FormattingEnabled = true;
            this.cb_afterfileac.Items.AddRange(new object[] {
            "löschen",
            "archivieren"});
            this.cb_afterfileac.Location = new System.Drawing.Point(309, 141);
            this.cb_afterfileac.Name = "cb_afterfileac";
            this.cb_afterfileac.Size = new System.Drawing.Size(267, 24);
            this.cb_afterfileac.TabIndex = 10;
            // 
            // cb_scanall
            // 
            this.cb_scanall.AutoSize = true;
            this.cb_scanall.Location = new System.Drawing.Point(9, 56);
            this.cb_scanall.Margin = new System.Windows.Forms.Padding(7, 3, 3, 3);
            this.cb_scanall.Name = "cb_scanall";
            this.cb_scanall.Size = new System.Drawing.Size(566, 36);
            this.cb_scanall.TabIndex = 9;
            this.cb_scanall.Text = "Alle Laufwerke nach Dongle durchsuchen (Festplatten, Netzlaufwerke, Wechseldatentr" +
    "äger)\nBitte beachten Sie, dass diese Einstellung die Suchgeschwindigkeit beeintr" +
    "ächtigen kann.";
            this.cb_scanall.UseVisualStyleBackColor = true;
            // 
            // b_seldirE
            // 
            this.b_seldirE.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_seldirE.Location = new System.Drawing.Point(383, 27);
            this.b_seldirE.Name = "b_seldirE";
            this.b_seldirE.Size = new System.Drawing.Size(34, 23);
            this.b_seldirE.TabIndex = 7;
            this.b_seldirE.Text = "...";
            this.b_seldirE.UseVisualStyleBackColor = true;
            this.b_seldirE.Click += new System.EventHandler(this.b_seldirE_Click);
            // 
            // t_datadir
            // 
            this.t_datadir.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_datadir.Location = new System.Drawing.Point(9, 28);
            this.t_datadir.Name = "t_datadir";
            this.t_datadir.Size = new System.Drawing.Size(368, 22);
            this.t_datadir.TabIndex = 20;
            this.t_datadir.TabStop = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 9);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(113, 16);
            this.label7.TabIndex = 19;
            this.label7.Text = "Datenverzeichnis:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.splitContainer1);
            this.tabPage2.Controls.Add(this.lcuruser);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(986, 420);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Kartenleser";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.b_delunusedreader);
            this.splitContainer1.Panel1.Controls.Add(this.b_recheckcardreader);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.cfg_readers);
            this.splitContainer1.Size = new System.Drawing.Size(980, 414);
            this.splitContainer1.SplitterDistance = 36;
            this.splitContainer1.TabIndex = 58;
            // 
            // b_delunusedreader
            // 
            this.b_delunusedreader.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.b_delunusedreader.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_delunusedreader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_delunusedreader.Location = new System.Drawing.Point(713, 3);
            this.b_delunusedreader.Name = "b_delunusedreader";
            this.b_delunusedreader.Size = new System.Drawing.Size(264, 30);
            this.b_delunusedreader.TabIndex = 107;
            this.b_delunusedreader.Text = "Nicht erreichbare Kartenleser entfernen";
            this.b_delunusedreader.UseVisualStyleBackColor = true;
            this.b_delunusedreader.Click += new System.EventHandler(this.b_delunusedreader_Click);
            // 
            // b_recheckcardreader
            // 
            this.b_recheckcardreader.FlatAppearance.BorderColor = System.Drawing.Color.Green;
            this.b_recheckcardreader.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_recheckcardreader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_recheckcardreader.Location = new System.Drawing.Point(3, 3);
            this.b_recheckcardreader.Name = "b_recheckcardreader";
            this.b_recheckcardreader.Size = new System.Drawing.Size(196, 30);
            this.b_recheckcardreader.TabIndex = 106;
            this.b_recheckcardreader.Text = "Kartenleser erneut prüfen";
            this.b_recheckcardreader.UseVisualStyleBackColor = true;
            this.b_recheckcardreader.Click += new System.EventHandler(this.b_recheckcardreader_Click);
            // 
            // cfg_readers
            // 
            this.cfg_readers.AllowUserToAddRows = false;
            this.cfg_readers.AllowUserToDeleteRows = false;
            this.cfg_readers.AllowUserToOrderColumns = true;
            this.cfg_readers.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.cfg_readers.BackgroundColor = System.Drawing.Color.White;
            this.cfg_readers.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.cfg_readers.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.cfg_readers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cfg_readers.Location = new System.Drawing.Point(0, 0);
            this.cfg_readers.Name = "cfg_readers";
            this.cfg_readers.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.cfg_readers.RowHeadersVisible = false;
            this.cfg_readers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.cfg_readers.Size = new System.Drawing.Size(980, 374);
            this.cfg_readers.TabIndex = 57;
            this.cfg_readers.TabStop = false;
            // 
            // lcuruser
            // 
            this.lcuruser.AutoSize = true;
            this.lcuruser.Location = new System.Drawing.Point(17, 221);
            this.lcuruser.Name = "lcuruser";
            this.lcuruser.Size = new System.Drawing.Size(0, 16);
            this.lcuruser.TabIndex = 56;
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.splitContainer2);
            this.tabPage6.Location = new System.Drawing.Point(4, 25);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage6.Size = new System.Drawing.Size(986, 420);
            this.tabPage6.TabIndex = 5;
            this.tabPage6.Text = "Konfigurationsprofile";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.BackColor = System.Drawing.Color.White;
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(3, 3);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.b_delcfgprofil);
            this.splitContainer2.Panel1.Controls.Add(this.b_newcfgprofil);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.gv_instanzes);
            this.splitContainer2.Size = new System.Drawing.Size(980, 414);
            this.splitContainer2.SplitterDistance = 36;
            this.splitContainer2.TabIndex = 59;
            // 
            // b_delcfgprofil
            // 
            this.b_delcfgprofil.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.b_delcfgprofil.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_delcfgprofil.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_delcfgprofil.Location = new System.Drawing.Point(740, 3);
            this.b_delcfgprofil.Name = "b_delcfgprofil";
            this.b_delcfgprofil.Size = new System.Drawing.Size(237, 30);
            this.b_delcfgprofil.TabIndex = 105;
            this.b_delcfgprofil.Text = "Ausgewählte Profile löschen";
            this.b_delcfgprofil.UseVisualStyleBackColor = true;
            this.b_delcfgprofil.Click += new System.EventHandler(this.b_delcfgprofil_Click);
            // 
            // b_newcfgprofil
            // 
            this.b_newcfgprofil.FlatAppearance.BorderColor = System.Drawing.Color.Green;
            this.b_newcfgprofil.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_newcfgprofil.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_newcfgprofil.Location = new System.Drawing.Point(3, 3);
            this.b_newcfgprofil.Name = "b_newcfgprofil";
            this.b_newcfgprofil.Size = new System.Drawing.Size(196, 30);
            this.b_newcfgprofil.TabIndex = 104;
            this.b_newcfgprofil.Text = "Neues Konfigurationsprofil";
            this.b_newcfgprofil.UseVisualStyleBackColor = true;
            this.b_newcfgprofil.Click += new System.EventHandler(this.b_newcfgprofil_Click);
            // 
            // gv_instanzes
            // 
            this.gv_instanzes.AllowUserToAddRows = false;
            this.gv_instanzes.AllowUserToDeleteRows = false;
            this.gv_instanzes.AllowUserToOrderColumns = true;
            this.gv_instanzes.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.gv_instanzes.BackgroundColor = System.Drawing.Color.White;
            this.gv_instanzes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gv_instanzes.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.gv_instanzes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gv_instanzes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gv_instanzes.Location = new System.Drawing.Point(0, 0);
            this.gv_instanzes.Name = "gv_instanzes";
            this.gv_instanzes.ReadOnly = true;
            this.gv_instanzes.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.gv_instanzes.RowHeadersVisible = false;
            this.gv_instanzes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gv_instanzes.Size = new System.Drawing.Size(980, 374);
            this.gv_instanzes.TabIndex = 58;
            this.gv_instanzes.TabStop = false;
            // 
            // emailtab
            // 
            this.emailtab.Controls.Add(this.smtp_ac);
            this.emailtab.Controls.Add(this.smtp_test);
            this.emailtab.Controls.Add(this.smtp_replicant);
            this.emailtab.Controls.Add(this.smtp_sender);
            this.emailtab.Controls.Add(this.smtp_usr);
            this.emailtab.Controls.Add(this.smtp_ssl);
            this.emailtab.Controls.Add(this.smtp_pw2);
            this.emailtab.Controls.Add(this.smtp_pw1);
            this.emailtab.Controls.Add(this.smtp_port);
            this.emailtab.Controls.Add(this.smtp_host);
            this.emailtab.Controls.Add(this.l_smtpreperror);
            this.emailtab.Controls.Add(this.label19);
            this.emailtab.Controls.Add(this.label18);
            this.emailtab.Controls.Add(this.label17);
            this.emailtab.Controls.Add(this.label2);
            this.emailtab.Controls.Add(this.label3);
            this.emailtab.Controls.Add(this.label15);
            this.emailtab.Controls.Add(this.label16);
            this.emailtab.Location = new System.Drawing.Point(4, 25);
            this.emailtab.Name = "emailtab";
            this.emailtab.Padding = new System.Windows.Forms.Padding(3);
            this.emailtab.Size = new System.Drawing.Size(986, 420);
            this.emailtab.TabIndex = 3;
            this.emailtab.Text = "Email (SMTP)";
            this.emailtab.UseVisualStyleBackColor = true;
            // 
            // smtp_ac
            // 
            this.smtp_ac.AutoSize = true;
            this.smtp_ac.Location = new System.Drawing.Point(11, 9);
            this.smtp_ac.Name = "smtp_ac";
            this.smtp_ac.Size = new System.Drawing.Size(208, 20);
            this.smtp_ac.TabIndex = 31;
            this.smtp_ac.Text = "Emailbenachrichtigungen aktiv";
            this.smtp_ac.UseVisualStyleBackColor = true;
            this.smtp_ac.CheckedChanged += new System.EventHandler(this.smtp_ac_CheckedChanged);
            // 
            // smtp_test
            // 
            this.smtp_test.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.smtp_test.Location = new System.Drawing.Point(10, 369);
            this.smtp_test.Name = "smtp_test";
            this.smtp_test.Size = new System.Drawing.Size(407, 28);
            this.smtp_test.TabIndex = 40;
            this.smtp_test.Text = "Überprüfen";
            this.smtp_test.UseVisualStyleBackColor = true;
            this.smtp_test.Click += new System.EventHandler(this.smtp_test_Click);
            // 
            // smtp_replicant
            // 
            this.smtp_replicant.BackColor = System.Drawing.Color.White;
            this.smtp_replicant.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smtp_replicant.ForeColor = System.Drawing.Color.Black;
            this.smtp_replicant.Location = new System.Drawing.Point(10, 341);
            this.smtp_replicant.Name = "smtp_replicant";
            this.smtp_replicant.Size = new System.Drawing.Size(408, 22);
            this.smtp_replicant.TabIndex = 39;
            this.smtp_replicant.TextChanged += new System.EventHandler(this.smtp_replicant_TextChanged);
            // 
            // smtp_sender
            // 
            this.smtp_sender.BackColor = System.Drawing.Color.White;
            this.smtp_sender.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smtp_sender.ForeColor = System.Drawing.Color.Black;
            this.smtp_sender.Location = new System.Drawing.Point(10, 297);
            this.smtp_sender.Name = "smtp_sender";
            this.smtp_sender.Size = new System.Drawing.Size(408, 22);
            this.smtp_sender.TabIndex = 38;
            this.smtp_sender.TextChanged += new System.EventHandler(this.smtp_sender_TextChanged);
            // 
            // smtp_usr
            // 
            this.smtp_usr.BackColor = System.Drawing.Color.White;
            this.smtp_usr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smtp_usr.ForeColor = System.Drawing.Color.Black;
            this.smtp_usr.Location = new System.Drawing.Point(10, 165);
            this.smtp_usr.Name = "smtp_usr";
            this.smtp_usr.Size = new System.Drawing.Size(408, 22);
            this.smtp_usr.TabIndex = 35;
            this.smtp_usr.TextChanged += new System.EventHandler(this.smtp_usr_TextChanged);
            // 
            // smtp_ssl
            // 
            this.smtp_ssl.AutoSize = true;
            this.smtp_ssl.Location = new System.Drawing.Point(10, 123);
            this.smtp_ssl.Name = "smtp_ssl";
            this.smtp_ssl.Size = new System.Drawing.Size(472, 20);
            this.smtp_ssl.TabIndex = 34;
            this.smtp_ssl.Text = "Secure Sockets Layer (SSL) zum Verschlüsseln der Verbindung verwenden";
            this.smtp_ssl.UseVisualStyleBackColor = true;
            // 
            // smtp_pw2
            // 
            this.smtp_pw2.BackColor = System.Drawing.Color.White;
            this.smtp_pw2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smtp_pw2.ForeColor = System.Drawing.Color.Black;
            this.smtp_pw2.Location = new System.Drawing.Point(10, 253);
            this.smtp_pw2.Name = "smtp_pw2";
            this.smtp_pw2.Size = new System.Drawing.Size(408, 22);
            this.smtp_pw2.TabIndex = 37;
            this.smtp_pw2.UseSystemPasswordChar = true;
            this.smtp_pw2.TextChanged += new System.EventHandler(this.smtp_pw2_TextChanged);
            // 
            // smtp_pw1
            // 
            this.smtp_pw1.BackColor = System.Drawing.Color.White;
            this.smtp_pw1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smtp_pw1.ForeColor = System.Drawing.Color.Black;
            this.smtp_pw1.Location = new System.Drawing.Point(10, 209);
            this.smtp_pw1.Name = "smtp_pw1";
            this.smtp_pw1.Size = new System.Drawing.Size(408, 22);
            this.smtp_pw1.TabIndex = 36;
            this.smtp_pw1.UseSystemPasswordChar = true;
            this.smtp_pw1.TextChanged += new System.EventHandler(this.smtp_pw1_TextChanged);
            // 
            // smtp_port
            // 
            this.smtp_port.BackColor = System.Drawing.Color.White;
            this.smtp_port.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smtp_port.ForeColor = System.Drawing.Color.Black;
            this.smtp_port.Location = new System.Drawing.Point(10, 95);
            this.smtp_port.Name = "smtp_port";
            this.smtp_port.Size = new System.Drawing.Size(118, 22);
            this.smtp_port.TabIndex = 33;
            this.smtp_port.TextChanged += new System.EventHandler(this.smtp_port_TextChanged);
            // 
            // smtp_host
            // 
            this.smtp_host.BackColor = System.Drawing.Color.White;
            this.smtp_host.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smtp_host.ForeColor = System.Drawing.Color.Black;
            this.smtp_host.Location = new System.Drawing.Point(10, 51);
            this.smtp_host.Name = "smtp_host";
            this.smtp_host.Size = new System.Drawing.Size(408, 22);
            this.smtp_host.TabIndex = 32;
            this.smtp_host.TextChanged += new System.EventHandler(this.smtp_host_TextChanged);
            // 
            // l_smtpreperror
            // 
            this.l_smtpreperror.AutoSize = true;
            this.l_smtpreperror.ForeColor = System.Drawing.Color.Red;
            this.l_smtpreperror.Location = new System.Drawing.Point(424, 343);
            this.l_smtpreperror.Name = "l_smtpreperror";
            this.l_smtpreperror.Size = new System.Drawing.Size(0, 16);
            this.l_smtpreperror.TabIndex = 73;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(8, 322);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(318, 16);
            this.label19.TabIndex = 70;
            this.label19.Text = "Standardempfänger (Mehrfachauswahl mit ; möglich)";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(8, 278);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(66, 16);
            this.label18.TabIndex = 68;
            this.label18.Text = "Absender";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(8, 146);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(93, 16);
            this.label17.TabIndex = 66;
            this.label17.Text = "Benutzername";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 234);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(146, 16);
            this.label2.TabIndex = 63;
            this.label2.Text = "Passwort (wiederholen)";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 190);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 16);
            this.label3.TabIndex = 62;
            this.label3.Text = "Passwort";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(8, 76);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(179, 16);
            this.label15.TabIndex = 61;
            this.label15.Text = "Port für SMTP-Transaktionen";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(8, 32);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(386, 16);
            this.label16.TabIndex = 60;
            this.label16.Text = "Namen oder die IP-Adresse des Hosts für SMTP-Transaktionen";
            // 
            // emailwarntab
            // 
            this.emailwarntab.Controls.Add(this.p_emailwarn);
            this.emailwarntab.Location = new System.Drawing.Point(4, 25);
            this.emailwarntab.Name = "emailwarntab";
            this.emailwarntab.Padding = new System.Windows.Forms.Padding(3);
            this.emailwarntab.Size = new System.Drawing.Size(986, 420);
            this.emailwarntab.TabIndex = 4;
            this.emailwarntab.Text = "Emailbenachrichtigungen";
            this.emailwarntab.UseVisualStyleBackColor = true;
            // 
            // p_emailwarn
            // 
            this.p_emailwarn.Controls.Add(this.label5);
            this.p_emailwarn.Controls.Add(this.emw_2);
            this.p_emailwarn.Controls.Add(this.emw_3);
            this.p_emailwarn.Controls.Add(this.emw_6);
            this.p_emailwarn.Controls.Add(this.emw_1);
            this.p_emailwarn.Controls.Add(this.emw_5);
            this.p_emailwarn.Controls.Add(this.emw_4);
            this.p_emailwarn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.p_emailwarn.Location = new System.Drawing.Point(3, 3);
            this.p_emailwarn.Name = "p_emailwarn";
            this.p_emailwarn.Size = new System.Drawing.Size(980, 414);
            this.p_emailwarn.TabIndex = 38;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(268, 261);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(275, 16);
            this.label5.TabIndex = 38;
            this.label5.Text = "Standard Emailbenachrichtigungen (Vorlage)";
            this.label5.Visible = false;
            // 
            // emw_2
            // 
            this.emw_2.AutoSize = true;
            this.emw_2.Location = new System.Drawing.Point(9, 35);
            this.emw_2.Name = "emw_2";
            this.emw_2.Size = new System.Drawing.Size(179, 20);
            this.emw_2.TabIndex = 37;
            this.emw_2.Text = "Anmeldedaten nicht gültig";
            this.emw_2.UseVisualStyleBackColor = true;
            // 
            // emw_3
            // 
            this.emw_3.AutoSize = true;
            this.emw_3.Location = new System.Drawing.Point(9, 61);
            this.emw_3.Name = "emw_3";
            this.emw_3.Size = new System.Drawing.Size(224, 20);
            this.emw_3.TabIndex = 36;
            this.emw_3.Text = "Kartenleser nicht mehr verbunden";
            this.emw_3.UseVisualStyleBackColor = true;
            // 
            // emw_6
            // 
            this.emw_6.AutoSize = true;
            this.emw_6.Location = new System.Drawing.Point(9, 139);
            this.emw_6.Name = "emw_6";
            this.emw_6.Size = new System.Drawing.Size(298, 20);
            this.emw_6.TabIndex = 35;
            this.emw_6.Text = "Authentifizierung am Fahrzeug fehlgeschlagen";
            this.emw_6.UseVisualStyleBackColor = true;
            // 
            // emw_1
            // 
            this.emw_1.AutoSize = true;
            this.emw_1.Location = new System.Drawing.Point(9, 9);
            this.emw_1.Name = "emw_1";
            this.emw_1.Size = new System.Drawing.Size(226, 20);
            this.emw_1.TabIndex = 32;
            this.emw_1.Text = "Fehlermeldungen (systemkritisch)";
            this.emw_1.UseVisualStyleBackColor = true;
            // 
            // emw_5
            // 
            this.emw_5.AutoSize = true;
            this.emw_5.Location = new System.Drawing.Point(9, 113);
            this.emw_5.Name = "emw_5";
            this.emw_5.Size = new System.Drawing.Size(269, 20);
            this.emw_5.TabIndex = 34;
            this.emw_5.Text = "Authentifizierung am Fahrzeug erfolgreich";
            this.emw_5.UseVisualStyleBackColor = true;
            // 
            // emw_4
            // 
            this.emw_4.AutoSize = true;
            this.emw_4.Location = new System.Drawing.Point(9, 87);
            this.emw_4.Name = "emw_4";
            this.emw_4.Size = new System.Drawing.Size(396, 20);
            this.emw_4.TabIndex = 33;
            this.emw_4.Text = "Löschvorgang bei inkompatiblen Daten (Upload/Auslesestick)";
            this.emw_4.UseVisualStyleBackColor = true;
            // 
            // protokolltab
            // 
            this.protokolltab.Controls.Add(this.n_protdel);
            this.protokolltab.Controls.Add(this.label9);
            this.protokolltab.Controls.Add(this.cb_enlog);
            this.protokolltab.Controls.Add(this.b_seldirL);
            this.protokolltab.Controls.Add(this.t_logdir);
            this.protokolltab.Controls.Add(this.label8);
            this.protokolltab.Controls.Add(this.label10);
            this.protokolltab.Controls.Add(this.cb_loglevel);
            this.protokolltab.Location = new System.Drawing.Point(4, 25);
            this.protokolltab.Name = "protokolltab";
            this.protokolltab.Size = new System.Drawing.Size(986, 420);
            this.protokolltab.TabIndex = 2;
            this.protokolltab.Text = "Protokoll";
            this.protokolltab.UseVisualStyleBackColor = true;
            // 
            // n_protdel
            // 
            this.n_protdel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.n_protdel.Location = new System.Drawing.Point(10, 141);
            this.n_protdel.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.n_protdel.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.n_protdel.Name = "n_protdel";
            this.n_protdel.Size = new System.Drawing.Size(79, 22);
            this.n_protdel.TabIndex = 55;
            this.n_protdel.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(9, 122);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(244, 16);
            this.label9.TabIndex = 48;
            this.label9.Text = "Protokolldateien nach X Tagen löschen:";
            // 
            // cb_enlog
            // 
            this.cb_enlog.AutoSize = true;
            this.cb_enlog.Location = new System.Drawing.Point(10, 9);
            this.cb_enlog.Name = "cb_enlog";
            this.cb_enlog.Size = new System.Drawing.Size(140, 20);
            this.cb_enlog.TabIndex = 51;
            this.cb_enlog.Text = "Protokoll aktivieren";
            this.cb_enlog.UseVisualStyleBackColor = true;
            this.cb_enlog.CheckedChanged += new System.EventHandler(this.cb_enlog_CheckedChanged);
            // 
            // b_seldirL
            // 
            this.b_seldirL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_seldirL.Location = new System.Drawing.Point(384, 50);
            this.b_seldirL.Name = "b_seldirL";
            this.b_seldirL.Size = new System.Drawing.Size(34, 23);
            this.b_seldirL.TabIndex = 53;
            this.b_seldirL.Text = "...";
            this.b_seldirL.UseVisualStyleBackColor = true;
            this.b_seldirL.Click += new System.EventHandler(this.b_seldirL_Click);
            // 
            // t_logdir
            // 
            this.t_logdir.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_logdir.Location = new System.Drawing.Point(10, 51);
            this.t_logdir.Name = "t_logdir";
            this.t_logdir.Size = new System.Drawing.Size(368, 22);
            this.t_logdir.TabIndex = 52;
            this.t_logdir.TabStop = false;
            this.t_logdir.TextChanged += new System.EventHandler(this.t_logdir_TextChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(197, 16);
            this.label8.TabIndex = 44;
            this.label8.Text = "Verzeichnis für Protokolldateien:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(9, 76);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(100, 16);
            this.label10.TabIndex = 43;
            this.label10.Text = "Protokoll-Level:";
            // 
            // cb_loglevel
            // 
            this.cb_loglevel.Location = new System.Drawing.Point(10, 95);
            this.cb_loglevel.Name = "cb_loglevel";
            this.cb_loglevel.Size = new System.Drawing.Size(368, 24);
            this.cb_loglevel.TabIndex = 54;
            this.cb_loglevel.SelectedIndexChanged += new System.EventHandler(this.cb_loglevel_SelectedIndexChanged);
            // 
            // tab_service
            // 
            this.tab_service.Controls.Add(this.panel_serviceopt);
            this.tab_service.Controls.Add(this.panel_remmanag);
            this.tab_service.Controls.Add(this.panel_remcardreaders);
            this.tab_service.Controls.Add(this.cb_remac);
            this.tab_service.Controls.Add(this.cb_remreaders);
            this.tab_service.Location = new System.Drawing.Point(4, 25);
            this.tab_service.Name = "tab_service";
            this.tab_service.Padding = new System.Windows.Forms.Padding(3);
            this.tab_service.Size = new System.Drawing.Size(986, 420);
            this.tab_service.TabIndex = 7;
            this.tab_service.Text = "Dienst";
            this.tab_service.UseVisualStyleBackColor = true;
            // 
            // panel_serviceopt
            // 
            this.panel_serviceopt.Location = new System.Drawing.Point(9, 365);
            this.panel_serviceopt.Name = "panel_serviceopt";
            this.panel_serviceopt.Size = new System.Drawing.Size(971, 49);
            this.panel_serviceopt.TabIndex = 69;
            // 
            // panel_remmanag
            // 
            this.panel_remmanag.Controls.Add(this.label22);
            this.panel_remmanag.Controls.Add(this.label23);
            this.panel_remmanag.Controls.Add(this.cb_srvinterface);
            this.panel_remmanag.Controls.Add(this.t_srvport);
            this.panel_remmanag.Controls.Add(this.cb_rmwauth);
            this.panel_remmanag.Controls.Add(this.b_openextmanageauth);
            this.panel_remmanag.Location = new System.Drawing.Point(9, 35);
            this.panel_remmanag.Name = "panel_remmanag";
            this.panel_remmanag.Size = new System.Drawing.Size(279, 200);
            this.panel_remmanag.TabIndex = 68;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(0, 0);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(78, 16);
            this.label22.TabIndex = 63;
            this.label22.Text = "Schnittstelle";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(0, 44);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(31, 16);
            this.label23.TabIndex = 65;
            this.label23.Text = "Port";
            // 
            // cb_srvinterface
            // 
            this.cb_srvinterface.FormattingEnabled = true;
            this.cb_srvinterface.Location = new System.Drawing.Point(2, 19);
            this.cb_srvinterface.Name = "cb_srvinterface";
            this.cb_srvinterface.Size = new System.Drawing.Size(267, 24);
            this.cb_srvinterface.TabIndex = 66;
            // 
            // t_srvport
            // 
            this.t_srvport.BackColor = System.Drawing.Color.White;
            this.t_srvport.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_srvport.ForeColor = System.Drawing.Color.Black;
            this.t_srvport.Location = new System.Drawing.Point(3, 63);
            this.t_srvport.Name = "t_srvport";
            this.t_srvport.Size = new System.Drawing.Size(118, 22);
            this.t_srvport.TabIndex = 64;
            this.t_srvport.TextChanged += new System.EventHandler(this.t_srvport_TextChanged);
            // 
            // cb_rmwauth
            // 
            this.cb_rmwauth.AutoSize = true;
            this.cb_rmwauth.Location = new System.Drawing.Point(3, 90);
            this.cb_rmwauth.Name = "cb_rmwauth";
            this.cb_rmwauth.Size = new System.Drawing.Size(181, 20);
            this.cb_rmwauth.TabIndex = 67;
            this.cb_rmwauth.Text = "Authorisierung erforderlich";
            this.cb_rmwauth.UseVisualStyleBackColor = true;
            this.cb_rmwauth.CheckedChanged += new System.EventHandler(this.cb_rmwauth_CheckedChanged);
            // 
            // b_openextmanageauth
            // 
            this.b_openextmanageauth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_openextmanageauth.Location = new System.Drawing.Point(3, 112);
            this.b_openextmanageauth.Name = "b_openextmanageauth";
            this.b_openextmanageauth.Size = new System.Drawing.Size(267, 50);
            this.b_openextmanageauth.TabIndex = 7;
            this.b_openextmanageauth.Text = "Autorisierungsschlüssel in Zwischenablage kopieren";
            this.b_openextmanageauth.UseVisualStyleBackColor = true;
            this.b_openextmanageauth.Click += new System.EventHandler(this.b_openextmanageauth_Click);
            // 
            // panel_remcardreaders
            // 
            this.panel_remcardreaders.Controls.Add(this.exr_label22);
            this.panel_remcardreaders.Controls.Add(this.exr_label23);
            this.panel_remcardreaders.Controls.Add(this.b_openextauth);
            this.panel_remcardreaders.Controls.Add(this.cb_exrsrvinterface);
            this.panel_remcardreaders.Controls.Add(this.t_exr_srvport);
            this.panel_remcardreaders.Location = new System.Drawing.Point(300, 35);
            this.panel_remcardreaders.Name = "panel_remcardreaders";
            this.panel_remcardreaders.Size = new System.Drawing.Size(279, 150);
            this.panel_remcardreaders.TabIndex = 68;
            // 
            // exr_label22
            // 
            this.exr_label22.AutoSize = true;
            this.exr_label22.Location = new System.Drawing.Point(0, 0);
            this.exr_label22.Name = "exr_label22";
            this.exr_label22.Size = new System.Drawing.Size(78, 16);
            this.exr_label22.TabIndex = 63;
            this.exr_label22.Text = "Schnittstelle";
            // 
            // exr_label23
            // 
            this.exr_label23.AutoSize = true;
            this.exr_label23.Location = new System.Drawing.Point(0, 44);
            this.exr_label23.Name = "exr_label23";
            this.exr_label23.Size = new System.Drawing.Size(31, 16);
            this.exr_label23.TabIndex = 65;
            this.exr_label23.Text = "Port";
            // 
            // b_openextauth
            // 
            this.b_openextauth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_openextauth.Location = new System.Drawing.Point(3, 90);
            this.b_openextauth.Name = "b_openextauth";
            this.b_openextauth.Size = new System.Drawing.Size(267, 50);
            this.b_openextauth.TabIndex = 7;
            this.b_openextauth.Text = "Autorisierungsschlüssel in Zwischenablage kopieren";
            this.b_openextauth.UseVisualStyleBackColor = true;
            this.b_openextauth.Click += new System.EventHandler(this.b_openextauth_Click);
            // 
            // cb_exrsrvinterface
            // 
            this.cb_exrsrvinterface.FormattingEnabled = true;
            this.cb_exrsrvinterface.Location = new System.Drawing.Point(2, 19);
            this.cb_exrsrvinterface.Name = "cb_exrsrvinterface";
            this.cb_exrsrvinterface.Size = new System.Drawing.Size(267, 24);
            this.cb_exrsrvinterface.TabIndex = 66;
            // 
            // t_exr_srvport
            // 
            this.t_exr_srvport.BackColor = System.Drawing.Color.White;
            this.t_exr_srvport.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_exr_srvport.ForeColor = System.Drawing.Color.Black;
            this.t_exr_srvport.Location = new System.Drawing.Point(3, 63);
            this.t_exr_srvport.Name = "t_exr_srvport";
            this.t_exr_srvport.Size = new System.Drawing.Size(118, 22);
            this.t_exr_srvport.TabIndex = 64;
            this.t_exr_srvport.TextChanged += new System.EventHandler(this.t_exrsrvport_TextChanged);
            // 
            // cb_remac
            // 
            this.cb_remac.AutoSize = true;
            this.cb_remac.Location = new System.Drawing.Point(9, 9);
            this.cb_remac.Name = "cb_remac";
            this.cb_remac.Size = new System.Drawing.Size(171, 20);
            this.cb_remac.TabIndex = 67;
            this.cb_remac.Text = "Externe Verwaltung aktiv";
            this.cb_remac.UseVisualStyleBackColor = true;
            this.cb_remac.CheckedChanged += new System.EventHandler(this.cb_remac_CheckedChanged);
            // 
            // cb_remreaders
            // 
            this.cb_remreaders.AutoSize = true;
            this.cb_remreaders.Location = new System.Drawing.Point(300, 9);
            this.cb_remreaders.Name = "cb_remreaders";
            this.cb_remreaders.Size = new System.Drawing.Size(174, 20);
            this.cb_remreaders.TabIndex = 67;
            this.cb_remreaders.Text = "Externe Kartenleser Aktiv";
            this.cb_remreaders.UseVisualStyleBackColor = true;
            this.cb_remreaders.CheckedChanged += new System.EventHandler(this.cb_extreader_CheckedChanged);
            // 
            // tabInfo
            // 
            this.tabInfo.Controls.Add(this.link_mail);
            this.tabInfo.Controls.Add(this.link_web);
            this.tabInfo.Controls.Add(this.label13);
            this.tabInfo.Controls.Add(this.label14);
            this.tabInfo.Controls.Add(this.label20);
            this.tabInfo.Controls.Add(this.label21);
            this.tabInfo.Controls.Add(this.label11);
            this.tabInfo.Controls.Add(this.p_isl);
            this.tabInfo.Controls.Add(this.l_curmachine);
            this.tabInfo.Controls.Add(this.label12);
            this.tabInfo.Controls.Add(this.l_curuser);
            this.tabInfo.Controls.Add(this.label6);
            this.tabInfo.Controls.Add(this.l_softver);
            this.tabInfo.Controls.Add(this.l_lastedit);
            this.tabInfo.Controls.Add(this.label4);
            this.tabInfo.Location = new System.Drawing.Point(4, 25);
            this.tabInfo.Name = "tabInfo";
            this.tabInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabInfo.Size = new System.Drawing.Size(986, 420);
            this.tabInfo.TabIndex = 6;
            this.tabInfo.Text = "Informationen";
            this.tabInfo.UseVisualStyleBackColor = true;
            // 
            // link_mail
            // 
            this.link_mail.AutoSize = true;
            this.link_mail.Cursor = System.Windows.Forms.Cursors.Hand;
            this.link_mail.Location = new System.Drawing.Point(329, 247);
            this.link_mail.Name = "link_mail";
            this.link_mail.Size = new System.Drawing.Size(139, 16);
            this.link_mail.TabIndex = 82;
            this.link_mail.TabStop = true;
            this.link_mail.Text = "info@vendor.example";
            this.link_mail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_mail_LinkClicked);
            // 
            // link_web
            // 
            this.link_web.AutoSize = true;
            this.link_web.Cursor = System.Windows.Forms.Cursors.Hand;
            this.link_web.Location = new System.Drawing.Point(329, 231);
            this.link_web.Name = "link_web";
            this.link_web.Size = new System.Drawing.Size(121, 16);
            this.link_web.TabIndex = 81;
            this.link_web.TabStop = true;
            this.link_web.Text = "www.vendor.example";
            this.link_web.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_web_LinkClicked);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(329, 206);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(55, 16);
            this.label13.TabIndex = 80;
            this.label13.Text = "Telefax:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(329, 190);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(56, 16);
            this.label14.TabIndex = 79;
            this.label14.Text = "Telefon:";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(435, 190);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(113, 16);
            this.label20.TabIndex = 78;
            this.label20.Text = "+49.000.000.000.0";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(435, 206);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(117, 16);
            this.label21.TabIndex = 77;
            this.label21.Text = "+49.000.000.000.20";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(329, 137);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(181, 48);
            this.label11.TabIndex = 76;
            this.label11.Text = "Vendor GmbH\r\nMusterstraße 1\r\nD-00000 Musterstadt";
            // 
            // p_isl
            // 
            this.p_isl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.p_isl.Image = global::PelnoNex.res.Teamviewer;
            this.p_isl.Location = new System.Drawing.Point(613, 137);
            this.p_isl.Name = "p_isl";
            this.p_isl.Size = new System.Drawing.Size(170, 86);
            this.p_isl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.p_isl.TabIndex = 75;
            this.p_isl.TabStop = false;
            this.p_isl.Click += new System.EventHandler(this.p_isl_Click);
            // 
            // l_curmachine
            // 
            this.l_curmachine.AutoSize = true;
            this.l_curmachine.Location = new System.Drawing.Point(165, 41);
            this.l_curmachine.Name = "l_curmachine";
            this.l_curmachine.Size = new System.Drawing.Size(11, 16);
            this.l_curmachine.TabIndex = 72;
            this.l_curmachine.Text = "-";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(9, 41);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(105, 16);
            this.label12.TabIndex = 71;
            this.label12.Text = "Computername: ";
            // 
            // l_curuser
            // 
            this.l_curuser.AutoSize = true;
            this.l_curuser.Location = new System.Drawing.Point(165, 25);
            this.l_curuser.Name = "l_curuser";
            this.l_curuser.Size = new System.Drawing.Size(11, 16);
            this.l_curuser.TabIndex = 70;
            this.l_curuser.Text = "-";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 25);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(153, 16);
            this.label6.TabIndex = 69;
            this.label6.Text = "Angemeldeter Benutzer: ";
            // 
            // l_softver
            // 
            this.l_softver.AutoSize = true;
            this.l_softver.Location = new System.Drawing.Point(165, 9);
            this.l_softver.Name = "l_softver";
            this.l_softver.Size = new System.Drawing.Size(11, 16);
            this.l_softver.TabIndex = 68;
            this.l_softver.Text = "-";
            // 
            // l_lastedit
            // 
            this.l_lastedit.AutoSize = true;
            this.l_lastedit.Location = new System.Drawing.Point(9, 57);
            this.l_lastedit.Name = "l_lastedit";
            this.l_lastedit.Size = new System.Drawing.Size(0, 16);
            this.l_lastedit.TabIndex = 67;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(109, 16);
            this.label4.TabIndex = 66;
            this.label4.Text = "Softwareversion: ";
            // 
            // b_close
            // 
            this.b_close.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.b_close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_close.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_close.Location = new System.Drawing.Point(891, 458);
            this.b_close.Name = "b_close";
            this.b_close.Size = new System.Drawing.Size(109, 30);
            this.b_close.TabIndex = 105;
            this.b_close.Text = "X";
            this.b_close.UseVisualStyleBackColor = true;
            this.b_close.Click += new System.EventHandler(this.b_close_Click);
            // 
            // b_about
            // 
            this.b_about.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.b_about.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_about.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_about.Location = new System.Drawing.Point(591, 458);
            this.b_about.Name = "b_about";
            this.b_about.Size = new System.Drawing.Size(294, 30);
            this.b_about.TabIndex = 104;
            this.b_about.Text = "Zurücksetzen";
            this.b_about.UseVisualStyleBackColor = true;
            this.b_about.Click += new System.EventHandler(this.b_about_Click);
            // 
            // b_save
            // 
            this.b_save.FlatAppearance.BorderColor = System.Drawing.Color.Green;
            this.b_save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_save.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_save.Location = new System.Drawing.Point(8, 458);
            this.b_save.Name = "b_save";
            this.b_save.Size = new System.Drawing.Size(577, 30);
            this.b_save.TabIndex = 103;
            this.b_save.Text = "Speichern";
            this.b_save.UseVisualStyleBackColor = true;
            this.b_save.Click += new System.EventHandler(this.b_save_Click);
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // t_chstate
            // 
            this.t_chstate.Interval = 1000; // Aller 1 Sekunden
            this.t_chstate.Tick += new System.EventHandler(this.t_chstate_Tick);
            // 
            // cb_useanyreader
            // 
            this.cb_useanyreader.AutoSize = true;
            this.cb_useanyreader.Location = new System.Drawing.Point(9, 98);
            this.cb_useanyreader.Margin = new System.Windows.Forms.Padding(7, 3, 3, 3);
            this.cb_useanyreader.Name = "cb_useanyreader";
            this.cb_useanyreader.Size = new System.Drawing.Size(337, 20);
            this.cb_useanyreader.TabIndex = 58;
            this.cb_useanyreader.Text = "Use any smartcard reader to identify company cards";
            this.cb_useanyreader.UseVisualStyleBackColor = true;
            // 
            // BasicConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1008, 497);
            this.Controls.Add(this.b_close);
            this.Controls.Add(this.b_about);
            this.Controls.Add(this.b_save);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1024, 536);
            this.MinimumSize = new System.Drawing.Size(1024, 536);
            this.Name = "BasicConfigurationForm";
            this.Text = "BasicConfigurationForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BasicConfigurationForm_FormClosing);
            this.Load += new System.EventHandler(this.BasicConfigurationForm_Load);
            this.ResizeEnd += new System.EventHandler(this.BasicConfigurationForm_ResizeEnd);
            this.Resize += new System.EventHandler(this.BasicConfigurationForm_Resize);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cfg_readers)).EndInit();
            this.tabPage6.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gv_instanzes)).EndInit();
            this.emailtab.ResumeLayout(false);
            this.emailtab.PerformLayout();
            this.emailwarntab.ResumeLayout(false);
            this.p_emailwarn.ResumeLayout(false);
            this.p_emailwarn.PerformLayout();
            this.protokolltab.ResumeLayout(false);
            this.protokolltab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.n_protdel)).EndInit();
            this.tab_service.ResumeLayout(false);
            this.tab_service.PerformLayout();
            this.panel_remmanag.ResumeLayout(false);
            this.panel_remmanag.PerformLayout();
            this.panel_remcardreaders.ResumeLayout(false);
            this.panel_remcardreaders.PerformLayout();
            this.tabInfo.ResumeLayout(false);
            this.tabInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.p_isl)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cb_afterfileac;
        private System.Windows.Forms.CheckBox cb_scanall;
        private System.Windows.Forms.Button b_seldirE;
        private System.Windows.Forms.TextBox t_datadir;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridView cfg_readers;
        private System.Windows.Forms.Label lcuruser;
        private System.Windows.Forms.TabPage emailtab;
        private System.Windows.Forms.CheckBox smtp_ac;
        private System.Windows.Forms.Button smtp_test;
        private System.Windows.Forms.TextBox smtp_replicant;
        private System.Windows.Forms.TextBox smtp_sender;
        private System.Windows.Forms.TextBox smtp_usr;
        private System.Windows.Forms.CheckBox smtp_ssl;
        private System.Windows.Forms.TextBox smtp_pw2;
        private System.Windows.Forms.TextBox smtp_pw1;
        private System.Windows.Forms.TextBox smtp_port;
        private System.Windows.Forms.TextBox smtp_host;
        private System.Windows.Forms.Label l_smtpreperror;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TabPage emailwarntab;
        private System.Windows.Forms.CheckBox emw_2;
        private System.Windows.Forms.CheckBox emw_3;
        private System.Windows.Forms.CheckBox emw_6;
        private System.Windows.Forms.CheckBox emw_5;
        private System.Windows.Forms.CheckBox emw_4;
        private System.Windows.Forms.CheckBox emw_1;
        private System.Windows.Forms.TabPage protokolltab;
        private System.Windows.Forms.NumericUpDown n_protdel;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox cb_enlog;
        private System.Windows.Forms.Button b_seldirL;
        private System.Windows.Forms.TextBox t_logdir;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox cb_loglevel;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Button b_close;
        private System.Windows.Forms.Button b_about;
        private System.Windows.Forms.Button b_save;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Button b_newcfgprofil;
        private System.Windows.Forms.Button b_delcfgprofil;
        private System.Windows.Forms.DataGridView gv_instanzes;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private System.Windows.Forms.TabPage tabInfo;
        private System.Windows.Forms.Label l_softver;
        private System.Windows.Forms.Label l_lastedit;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label l_curmachine;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label l_curuser;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Timer t_chstate;
        private System.Windows.Forms.FolderBrowserDialog fb1;
        private System.Windows.Forms.Panel p_emailwarn;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox p_isl;
        private System.Windows.Forms.LinkLabel link_mail;
        private System.Windows.Forms.LinkLabel link_web;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button b_delunusedreader;
        private System.Windows.Forms.Button b_recheckcardreader;
        private System.Windows.Forms.Label l_cfgwarnings;
        private System.Windows.Forms.Label l_cfgwarningstitle;

        private System.Windows.Forms.TabPage tab_service;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label exr_label22;
        private System.Windows.Forms.ComboBox cb_srvinterface;
        private System.Windows.Forms.ComboBox cb_exrsrvinterface;
        private System.Windows.Forms.TextBox t_srvport;
        private System.Windows.Forms.TextBox t_exr_srvport;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label exr_label23;
        private System.Windows.Forms.CheckBox cb_remac;
        private System.Windows.Forms.CheckBox cb_remreaders;
        private System.Windows.Forms.CheckBox cb_rmwauth;
        private System.Windows.Forms.Panel panel_remmanag;
        private System.Windows.Forms.Panel panel_remcardreaders;
        private System.Windows.Forms.Panel panel_serviceopt;
        private System.Windows.Forms.CheckBox ch_extsettings;
        private System.Windows.Forms.Button b_openextauth;
        private System.Windows.Forms.Button b_openextmanageauth;
        private System.Windows.Forms.CheckBox cb_useanyreader;
    }
}
