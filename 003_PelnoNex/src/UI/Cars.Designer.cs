namespace PelnoNex.UI
{
    partial class Cars
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PluginListPanel = new System.Windows.Forms.Panel();
            this.comboBox10 = new System.Windows.Forms.ComboBox();
            this.checkBox20 = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox16 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxFilterData = new System.Windows.Forms.TextBox();
            this.PluginTabsPanel = new System.Windows.Forms.Panel();
            this.fastList = new nav.listv.FastObjectListView();
            this.sNAME = new nav.listv.OLVColumn();
            this.sCHASSISNUMBER = new nav.listv.OLVColumn();
            this.sONLINETACHO = new nav.listv.OLVColumn();
            this.sLASTREAD = new nav.listv.OLVColumn();
            this.sIGN = new nav.listv.OLVColumn();
            this.sDRI = new nav.listv.OLVColumn();
            this.sCDRI = new nav.listv.OLVColumn();
            this.sNEXTREAD = new nav.listv.OLVColumn();
            this.sID = new nav.listv.OLVColumn();
            this.sTACHO = new nav.listv.OLVColumn();
            this.sTACHODOWN = new nav.listv.OLVColumn();
            this.ListStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.iReadoutCar = new System.Windows.Forms.ToolStripMenuItem();
            this.fahrzeugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_vehicle = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_vehicle_driver = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_vehicle_dricodriver = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_vehicle_spd_driver = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_vehicle_spd_dricodriver = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_vehicle_codriver = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_vehicle_spd_codriver = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_vehicle_spd = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_driver = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_codriver = new System.Windows.Forms.ToolStripMenuItem();
            this.rrout_dricodriver = new System.Windows.Forms.ToolStripMenuItem();
            this.DDL_Test = new System.Windows.Forms.ToolStripMenuItem();
            this.qmb_srcdata_tren = new System.Windows.Forms.ToolStripSeparator();
            this.qmb_srcdata = new System.Windows.Forms.ToolStripMenuItem();
            this.collapsibleSplitter1 = new CollapsibleSplitter();
            this.PluginListPanel.SuspendLayout();
            this.PluginTabsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fastList)).BeginInit();
            this.ListStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // PluginListPanel
            // 
            this.PluginListPanel.AutoScroll = true;
            this.PluginListPanel.Controls.Add(this.comboBox10);
            this.PluginListPanel.Controls.Add(this.checkBox20);
            this.PluginListPanel.Controls.Add(this.label2);
            this.PluginListPanel.Controls.Add(this.comboBox16);
            this.PluginListPanel.Controls.Add(this.label1);
            this.PluginListPanel.Controls.Add(this.textBoxFilterData);
            this.PluginListPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.PluginListPanel.Location = new System.Drawing.Point(0, 0);
            this.PluginListPanel.Margin = new System.Windows.Forms.Padding(0);
            this.PluginListPanel.Name = "PluginListPanel";
            this.PluginListPanel.Size = new System.Drawing.Size(1207, 30);
            this.PluginListPanel.TabIndex = 3;
            // 
            // comboBox10
            // 
            this.comboBox10.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox10.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox10.FormattingEnabled = true;
            this.comboBox10.Items.AddRange(new object[] {
            T._("Kleine Symbole"),
            T._("Große Symbole"),
            T._("Liste"),
            T._("Tilel"),
            T._("Details")});
            this.comboBox10.Location = new System.Drawing.Point(559, 5);
            this.comboBox10.Name = "comboBox10";
            this.comboBox10.Size = new System.Drawing.Size(83, 21);
            this.comboBox10.TabIndex = 21;
            this.comboBox10.Visible = false;
            this.comboBox10.SelectedIndexChanged += new System.EventHandler(this.comboBox10_SelectedIndexChanged);
            // 
            // checkBox20
            // 
            this.checkBox20.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox20.Location = new System.Drawing.Point(489, 5);
            this.checkBox20.Name = "checkBox20";
            this.checkBox20.Size = new System.Drawing.Size(69, 21);
            this.checkBox20.TabIndex = 22;
            this.checkBox20.Text = "&" + T._("Gruppen");
            this.checkBox20.UseVisualStyleBackColor = true;
            this.checkBox20.Visible = false;
            this.checkBox20.CheckedChanged += new System.EventHandler(this.checkBox20_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(505, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 25;
            this.label2.Text = T._("Anzeige:");
            this.label2.Visible = false;
            // 
            // comboBox16
            // 
            this.comboBox16.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox16.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox16.FormattingEnabled = true;
            this.comboBox16.Items.AddRange(new object[] {
            T._("Jeder Text (Alles durchsuchen)"),
            T._("Prefix (Fängt an mit)"),
            T._("Regex (Fortgeschrittene Benutzer)")});
            this.comboBox16.Location = new System.Drawing.Point(293, 5);
            this.comboBox16.Name = "comboBox16";
            this.comboBox16.Size = new System.Drawing.Size(190, 21);
            this.comboBox16.TabIndex = 2;
            this.comboBox16.SelectedIndexChanged += new System.EventHandler(this.comboBox16_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 24;
            this.label1.Text = T._("Filter:");
            // 
            // textBoxFilterData
            // 
            this.textBoxFilterData.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxFilterData.Location = new System.Drawing.Point(41, 5);
            this.textBoxFilterData.Name = "textBoxFilterData";
            this.textBoxFilterData.Size = new System.Drawing.Size(246, 20);
            this.textBoxFilterData.TabIndex = 0;
            this.textBoxFilterData.TextChanged += new System.EventHandler(this.textBoxFilterData_TextChanged);
            // 
            // PluginTabsPanel
            // 
            this.PluginTabsPanel.AutoScroll = true;
            this.PluginTabsPanel.Controls.Add(this.fastList);
            this.PluginTabsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PluginTabsPanel.Location = new System.Drawing.Point(0, 38);
            this.PluginTabsPanel.Name = "PluginTabsPanel";
            this.PluginTabsPanel.Size = new System.Drawing.Size(1207, 494);
            this.PluginTabsPanel.TabIndex = 5;
            // 
            // fastList
            // 
            this.fastList.AllColumns.Add(this.sNAME);
            this.fastList.AllColumns.Add(this.sCHASSISNUMBER);
            this.fastList.AllColumns.Add(this.sONLINETACHO);
            this.fastList.AllColumns.Add(this.sLASTREAD);
            this.fastList.AllColumns.Add(this.sIGN);
            this.fastList.AllColumns.Add(this.sDRI);
            this.fastList.AllColumns.Add(this.sCDRI);
            this.fastList.AllColumns.Add(this.sNEXTREAD);
            this.fastList.AllColumns.Add(this.sID);
            this.fastList.AllColumns.Add(this.sTACHO);
            this.fastList.AllColumns.Add(this.sTACHODOWN);
            this.fastList.AllowColumnReorder = true;
            this.fastList.AllowDrop = true;
            this.fastList.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.fastList.BackgroundImageTiled = true;
            this.fastList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.fastList.CellEditEnterChangesRows = true;
            this.fastList.CellEditTabChangesRows = true;
            this.fastList.CheckBoxes = false;
            this.fastList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.sID,
            this.sNAME,
            this.sCHASSISNUMBER,
            this.sONLINETACHO,
            this.sIGN,
            this.sDRI,
            this.sCDRI,
            this.sLASTREAD,
            this.sNEXTREAD,
            this.sTACHO,
            this.sTACHODOWN});
            this.fastList.Cursor = System.Windows.Forms.Cursors.Default;
            this.fastList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
            this.fastList.FullRowSelect = true;
            this.fastList.GridLines = true;
            this.fastList.HideSelection = false;
            this.fastList.Location = new System.Drawing.Point(0, 0);
            this.fastList.Name = "fastList";
            this.fastList.OwnerDraw = true;
            this.fastList.SelectedColumnTint = System.Drawing.Color.FromArgb(((int)(((byte)(35)))), ((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
            this.fastList.ShowCommandMenuOnRightClick = true;
            this.fastList.ShowGroups = false;
            this.fastList.Size = new System.Drawing.Size(1207, 494);
            this.fastList.TabIndex = 1;
            this.fastList.UseAlternatingBackColors = true;
            this.fastList.UseCompatibleStateImageBehavior = false;
            this.fastList.UseFiltering = true;
            this.fastList.UseHotItem = true;
            this.fastList.View = System.Windows.Forms.View.Details;
            this.fastList.VirtualMode = true;
            this.fastList.CellRightClick += new System.EventHandler<nav.listv.CellRightClickEventArgs>(this.fastList_CellRightClick);
            // 
            // sNAME
            // 
            this.sNAME.AspectName = "Name";
            this.sNAME.Text = T._("Kennzeichen");
            this.sNAME.Width = 200;
            // 
            // sCHASSISNUMBER
            // 
            this.sCHASSISNUMBER.AspectName = "Number";
            this.sCHASSISNUMBER.Text = T._("Fahrgestell Nr.");
            this.sCHASSISNUMBER.Width = 140;
            // 
            // sONLINETACHO
            // 
            this.sONLINETACHO.AspectName = "";
            this.sONLINETACHO.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sONLINETACHO.IsEditable = false;
            this.sONLINETACHO.Text = T._("Tacho Online");
            this.sONLINETACHO.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sONLINETACHO.Width = 79;
            // 
            // sLASTREAD
            // 
            this.sLASTREAD.AspectName = "LastRead";
            this.sLASTREAD.AspectToStringFormat = "{0:d}";
            this.sLASTREAD.Text = T._("Letzte Archvierung");
            this.sLASTREAD.Width = 121;
            // 
            // sIGN
            // 
            this.sIGN.AspectName = "";
            this.sIGN.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sIGN.IsEditable = false;
            this.sIGN.Text = T._("Zündung");
            this.sIGN.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sIGN.Width = 79;
            // 
            // sDRI
            // 
            this.sDRI.AspectName = "DriverNumber";
            this.sDRI.Text = T._("Fahrer");
            this.sDRI.Width = 140;
            // 
            // sCDRI
            // 
            this.sCDRI.AspectName = "CoDriverNumber";
            this.sCDRI.Text = T._("Beifahrer");
            this.sCDRI.Width = 140;
            // 
            // sNEXTREAD
            // 
            this.sNEXTREAD.AspectName = "NextRead";
            this.sNEXTREAD.AspectToStringFormat = "{0:d}";
            this.sNEXTREAD.Text = T._("Nächste Archvierung");
            this.sNEXTREAD.Width = 133;
            // 
            // sID
            // 
            this.sID.AspectName = "Id";
            this.sID.Text = "ID";
            this.sID.UseInitialLetterForGroup = true;
            this.sID.Width = 66;
            // 
            // sTACHO
            // 
            this.sTACHO.AspectName = "TachoAuth";
            this.sTACHO.Text = T._("Letzte Tachoanmeldung");
            this.sTACHO.Width = 121;
            // 
            // sTACHODOWN
            // 
            this.sTACHODOWN.AspectName = "TachoDown";
            this.sTACHODOWN.Text = T._("Letzter Tachodownload");
            this.sTACHODOWN.Width = 121;
            // 
            // ListStrip
            // 
            this.ListStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.iReadoutCar,
            this.qmb_srcdata_tren,
            this.qmb_srcdata});
            this.ListStrip.Name = "ListStrip";
            this.ListStrip.Size = new System.Drawing.Size(133, 54);
            // 
            // iReadoutCar
            // 
            this.iReadoutCar.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fahrzeugToolStripMenuItem,
            this.rrout_driver,
            this.rrout_codriver,
            this.rrout_dricodriver,
            this.DDL_Test});
            this.iReadoutCar.Name = "iReadoutCar";
            this.iReadoutCar.Size = new System.Drawing.Size(132, 22);
            this.iReadoutCar.Text = T._("Auslesen");
            // 
            // fahrzeugToolStripMenuItem
            // 
            this.fahrzeugToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rrout_vehicle,
            this.rrout_vehicle_driver,
            this.rrout_vehicle_dricodriver,
            this.rrout_vehicle_spd_driver,
            this.rrout_vehicle_spd_dricodriver,
            this.rrout_vehicle_codriver,
            this.rrout_vehicle_spd_codriver,
            this.rrout_vehicle_spd});
            this.fahrzeugToolStripMenuItem.Name = "fahrzeugToolStripMenuItem";
            this.fahrzeugToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.fahrzeugToolStripMenuItem.Text = T._("Fahrzeug");
            // 
            // rrout_vehicle
            // 
            this.rrout_vehicle.Name = "rrout_vehicle";
            this.rrout_vehicle.Size = new System.Drawing.Size(315, 22);
            this.rrout_vehicle.Text = T._("nur Fahrzeug");
            this.rrout_vehicle.Click += new System.EventHandler(this.rrout_vehicle_Click);
            // 
            // rrout_vehicle_driver
            // 
            this.rrout_vehicle_driver.Name = "rrout_vehicle_driver";
            this.rrout_vehicle_driver.Size = new System.Drawing.Size(315, 22);
            this.rrout_vehicle_driver.Text = T._("+ Fahrer");
            this.rrout_vehicle_driver.Click += new System.EventHandler(this.rrout_vehicle_driver_Click);
            // 
            // rrout_vehicle_dricodriver
            // 
            this.rrout_vehicle_dricodriver.Name = "rrout_vehicle_dricodriver";
            this.rrout_vehicle_dricodriver.Size = new System.Drawing.Size(315, 22);
            this.rrout_vehicle_dricodriver.Text = T._("+ Fahrer + Beifahrer");
            this.rrout_vehicle_dricodriver.Click += new System.EventHandler(this.rrout_vehicle_dricodriver_Click);
            // 
            // rrout_vehicle_spd_driver
            // 
            this.rrout_vehicle_spd_driver.Name = "rrout_vehicle_spd_driver";
            this.rrout_vehicle_spd_driver.Size = new System.Drawing.Size(315, 22);
            this.rrout_vehicle_spd_driver.Text = T._("+ Fahrer + Geschwindigkeitsdaten");
            this.rrout_vehicle_spd_driver.Click += new System.EventHandler(this.rrout_vehicle_spd_driver_Click);
            // 
            // rrout_vehicle_spd_dricodriver
            // 
            this.rrout_vehicle_spd_dricodriver.Name = "rrout_vehicle_spd_dricodriver";
            this.rrout_vehicle_spd_dricodriver.Size = new System.Drawing.Size(315, 22);
            this.rrout_vehicle_spd_dricodriver.Text = T._("+ Fahrer + Beifahrer + Geschwindigkeitsdaten");
            this.rrout_vehicle_spd_dricodriver.Click += new System.EventHandler(this.rrout_vehicle_spd_dricodriver_Click);
            // 
            // rrout_vehicle_codriver
            // 
            this.rrout_vehicle_codriver.Name = "rrout_vehicle_codriver";
            this.rrout_vehicle_codriver.Size = new System.Drawing.Size(315, 22);
            this.rrout_vehicle_codriver.Text = T._("+ Beifahrer");
            this.rrout_vehicle_codriver.Click += new System.EventHandler(this.rrout_vehicle_codriver_Click);
            // 
            // rrout_vehicle_spd_codriver
            // 
            this.rrout_vehicle_spd_codriver.Name = "rrout_vehicle_spd_codriver";
            this.rrout_vehicle_spd_codriver.Size = new System.Drawing.Size(315, 22);
            this.rrout_vehicle_spd_codriver.Text = T._("+ Beifahrer + Geschwindigkeitsdaten");
            this.rrout_vehicle_spd_codriver.Click += new System.EventHandler(this.rrout_vehicle_spd_codriver_Click);
            // 
            // rrout_vehicle_spd
            // 
            this.rrout_vehicle_spd.Name = "rrout_vehicle_spd";
            this.rrout_vehicle_spd.Size = new System.Drawing.Size(315, 22);
            this.rrout_vehicle_spd.Text = T._("+ Geschwindigkeitsdaten");
            this.rrout_vehicle_spd.Click += new System.EventHandler(this.rrout_vehicle_spd_Click);
            // 
            // rrout_driver
            // 
            this.rrout_driver.Name = "rrout_driver";
            this.rrout_driver.Size = new System.Drawing.Size(168, 22);
            this.rrout_driver.Text = T._("Fahrer");
            this.rrout_driver.Click += new System.EventHandler(this.rrout_driver_Click);
            // 
            // rrout_codriver
            // 
            this.rrout_codriver.Name = "rrout_codriver";
            this.rrout_codriver.Size = new System.Drawing.Size(168, 22);
            this.rrout_codriver.Text = T._("Beifahrer");
            this.rrout_codriver.Click += new System.EventHandler(this.rrout_codriver_Click);
            // 
            // rrout_dricodriver
            // 
            this.rrout_dricodriver.Name = "rrout_dricodriver";
            this.rrout_dricodriver.Size = new System.Drawing.Size(168, 22);
            this.rrout_dricodriver.Text = T._("Fahrer + Beifahrer");
            this.rrout_dricodriver.Click += new System.EventHandler(this.rrout_dricodriver_Click);
            // 
            // DDL_Test
            // 
            this.DDL_Test.Name = "DDL_Test";
            this.DDL_Test.Size = new System.Drawing.Size(168, 22);
            this.DDL_Test.Text = "DDL_Test";
            this.DDL_Test.Click += new System.EventHandler(this.DDL_Test_Click);
            // 
            // qmb_srcdata_tren
            // 
            this.qmb_srcdata_tren.Name = "qmb_srcdata_tren";
            this.qmb_srcdata_tren.Size = new System.Drawing.Size(129, 6);
            // 
            // qmb_srcdata
            // 
            this.qmb_srcdata.Name = "qmb_srcdata";
            this.qmb_srcdata.Size = new System.Drawing.Size(132, 22);
            this.qmb_srcdata.Text = T._("Quelldaten");
            this.qmb_srcdata.Click += new System.EventHandler(this.qmb_srcdata_Click);
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Etched;
            this.collapsibleSplitter1.ControlToHide = this.PluginListPanel;
            this.collapsibleSplitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(0, 30);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.Size = new System.Drawing.Size(1207, 8);
            this.collapsibleSplitter1.TabIndex = 3;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = true;
            this.collapsibleSplitter1.VisualStyle = VisualStyles.DoubleDots;
            // 
            // Cars
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PluginTabsPanel);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.PluginListPanel);
            this.Name = "Cars";
            this.Size = new System.Drawing.Size(1207, 532);
            this.PluginListPanel.ResumeLayout(false);
            this.PluginListPanel.PerformLayout();
            this.PluginTabsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fastList)).EndInit();
            this.ListStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CollapsibleSplitter collapsibleSplitter1;
        private System.Windows.Forms.Panel PluginListPanel;
        private System.Windows.Forms.ComboBox comboBox10;
        private System.Windows.Forms.CheckBox checkBox20;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox16;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxFilterData;
        private System.Windows.Forms.Panel PluginTabsPanel;
        private nav.listv.FastObjectListView fastList;
        private nav.listv.OLVColumn sNAME;
        private nav.listv.OLVColumn sCHASSISNUMBER;
        private nav.listv.OLVColumn sONLINETACHO;
        private nav.listv.OLVColumn sLASTREAD;
        private nav.listv.OLVColumn sTACHODOWN;
        private nav.listv.OLVColumn sNEXTREAD;
        private nav.listv.OLVColumn sTACHO;
        private nav.listv.OLVColumn sID;
        private nav.listv.OLVColumn sDRI;
        private nav.listv.OLVColumn sCDRI;
        private nav.listv.OLVColumn sIGN;
        private System.Windows.Forms.ContextMenuStrip ListStrip;
        private System.Windows.Forms.ToolStripMenuItem iReadoutCar;
        private System.Windows.Forms.ToolStripSeparator qmb_srcdata_tren;
        private System.Windows.Forms.ToolStripMenuItem qmb_srcdata;
        private System.Windows.Forms.ToolStripMenuItem fahrzeugToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rrout_vehicle_spd;
        private System.Windows.Forms.ToolStripMenuItem rrout_vehicle_driver;
        private System.Windows.Forms.ToolStripMenuItem rrout_vehicle_spd_driver;
        private System.Windows.Forms.ToolStripMenuItem rrout_vehicle_codriver;
        private System.Windows.Forms.ToolStripMenuItem rrout_vehicle_spd_codriver;
        private System.Windows.Forms.ToolStripMenuItem rrout_vehicle_dricodriver;
        private System.Windows.Forms.ToolStripMenuItem rrout_vehicle_spd_dricodriver;
        private System.Windows.Forms.ToolStripMenuItem rrout_driver;
        private System.Windows.Forms.ToolStripMenuItem rrout_codriver;
        private System.Windows.Forms.ToolStripMenuItem rrout_dricodriver;
        private System.Windows.Forms.ToolStripMenuItem rrout_vehicle;
        private System.Windows.Forms.ToolStripMenuItem DDL_Test;
    }
}
