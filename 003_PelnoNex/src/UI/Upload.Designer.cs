using System;
using System.Windows.Forms;

namespace PelnoNex.UI
{
    partial class Upload
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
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
        private nav.listv.OLVColumn sNumber;
        private nav.listv.OLVColumn sFile;
        private nav.listv.OLVColumn sUSTATE;
        private nav.listv.OLVColumn sReadoutTime;
        private nav.listv.OLVColumn sNexCalibTime;
        private nav.listv.OLVColumn sFirstData;
        private nav.listv.OLVColumn sName;
	    private nav.listv.OLVColumn ReadName;
        private nav.listv.OLVColumn ReadNumber;
        private nav.listv.OLVColumn AcCount;
	    private nav.listv.OLVColumn ReadNameState;
        private nav.listv.OLVColumn ErwReadName;
        private nav.listv.OLVColumn ErwReadNumber;
        private nav.listv.OLVColumn sType;
        private nav.listv.OLVColumn sFirstName;
        private nav.listv.OLVColumn sSurname;
        private nav.listv.OLVColumn sMessage;
	    private nav.listv.OLVColumn sLastData;
        private nav.listv.OLVColumn sSTATE;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button bFolder;
        private System.Windows.Forms.Button bFile;
        private System.Windows.Forms.Button bClear;
        private System.Windows.Forms.Button bSend;
        private System.Windows.Forms.ContextMenuStrip ListStrip;
        private ToolStripMenuItem lDELITEM;
        private ToolStripSeparator qmb_srcdata_tren;
        private ToolStripMenuItem qmb_srcdata;
        private ToolStripMenuItem datenanzeigeToolStripMenuItem;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PluginListPanel = new System.Windows.Forms.Panel();
            this.bSend = new System.Windows.Forms.Button();
            this.bClear = new System.Windows.Forms.Button();
            this.bFolder = new System.Windows.Forms.Button();
            this.bFile = new System.Windows.Forms.Button();
            this.comboBox10 = new System.Windows.Forms.ComboBox();
            this.checkBox20 = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox16 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxFilterData = new System.Windows.Forms.TextBox();
            this.PluginTabsPanel = new System.Windows.Forms.Panel();
            this.fastList = new nav.listv.FastObjectListView();
            this.sSTATE = new nav.listv.OLVColumn();
            this.sUSTATE = new nav.listv.OLVColumn();
            this.sNumber = new nav.listv.OLVColumn();
            this.sFile = new nav.listv.OLVColumn();
            this.sReadoutTime = new nav.listv.OLVColumn();
            this.sNexCalibTime = new nav.listv.OLVColumn();
            this.sFirstData = new nav.listv.OLVColumn();
            this.sMessage = new nav.listv.OLVColumn();
            this.sType = new nav.listv.OLVColumn();
            this.sName = new nav.listv.OLVColumn();
            this.sFirstName = new nav.listv.OLVColumn();
            this.sSurname = new nav.listv.OLVColumn();
            this.sLastData = new nav.listv.OLVColumn();
            this.ReadNameState = new nav.listv.OLVColumn();
            this.ReadName = new nav.listv.OLVColumn();
            this.ReadNumber = new nav.listv.OLVColumn();
            this.ErwReadName = new nav.listv.OLVColumn();
            this.ErwReadNumber = new nav.listv.OLVColumn();
            this.AcCount = new nav.listv.OLVColumn();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.collapsibleSplitter1 = new PelnoNex.UI.CollapsibleSplitter();
            this.ListStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.lDELITEM = new System.Windows.Forms.ToolStripMenuItem();
            this.qmb_srcdata_tren = new System.Windows.Forms.ToolStripSeparator();
            this.qmb_srcdata = new System.Windows.Forms.ToolStripMenuItem();
            this.datenanzeigeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PluginListPanel.SuspendLayout();
            this.PluginTabsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fastList)).BeginInit();
            this.ListStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // PluginListPanel
            // 
            this.PluginListPanel.AutoScroll = true;
            this.PluginListPanel.BackColor = System.Drawing.Color.White;
            this.PluginListPanel.Controls.Add(this.bSend);
            this.PluginListPanel.Controls.Add(this.bClear);
            this.PluginListPanel.Controls.Add(this.bFolder);
            this.PluginListPanel.Controls.Add(this.bFile);
            this.PluginListPanel.Controls.Add(this.comboBox10);
            this.PluginListPanel.Controls.Add(this.checkBox20);
            this.PluginListPanel.Controls.Add(this.label2);
            this.PluginListPanel.Controls.Add(this.comboBox16);
            this.PluginListPanel.Controls.Add(this.label1);
            this.PluginListPanel.Controls.Add(this.textBoxFilterData);
            this.PluginListPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.PluginListPanel.Location = new System.Drawing.Point(0, 0);
            this.PluginListPanel.Name = "PluginListPanel";
            this.PluginListPanel.Size = new System.Drawing.Size(1207, 30);
            this.PluginListPanel.TabIndex = 3;
            this.PluginListPanel.Margin = new Padding(0);
            // 
            // bSend
            // 
            this.bSend.BackColor = System.Drawing.Color.White;
            this.bSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bSend.ForeColor = System.Drawing.Color.Green;
            this.bSend.Location = new System.Drawing.Point(763, 3);
            this.bSend.Name = "bSend";
            this.bSend.Size = new System.Drawing.Size(93, 23);
            this.bSend.TabIndex = 29;
            this.bSend.Text = T._("Absenden");
            this.bSend.UseVisualStyleBackColor = true;
            this.bSend.Click += new System.EventHandler(this.bSend_Click);
            // 
            // bClear
            // 
            this.bClear.BackColor = System.Drawing.Color.White;
            this.bClear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bClear.ForeColor = System.Drawing.Color.Red;
            this.bClear.Location = new System.Drawing.Point(664, 3);
            this.bClear.Name = "bClear";
            this.bClear.Size = new System.Drawing.Size(93, 23);
            this.bClear.TabIndex = 28;
            this.bClear.Text = T._("Zurücksetzen");
            this.bClear.UseVisualStyleBackColor = true;
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            // 
            // bFolder
            // 
            this.bFolder.BackColor = System.Drawing.Color.White;
            this.bFolder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bFolder.Location = new System.Drawing.Point(573, 3);
            this.bFolder.Name = "bFolder";
            this.bFolder.Size = new System.Drawing.Size(75, 23);
            this.bFolder.TabIndex = 27;
            this.bFolder.Text = T._("+ Ordner");
            this.bFolder.UseVisualStyleBackColor = true;
            this.bFolder.Click += new System.EventHandler(this.bFolder_Click);
            // 
            // bFile
            // 
            this.bFile.BackColor = System.Drawing.Color.White;
            this.bFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bFile.Location = new System.Drawing.Point(492, 3);
            this.bFile.Name = "bFile";
            this.bFile.Size = new System.Drawing.Size(75, 23);
            this.bFile.TabIndex = 26;
            this.bFile.Text = T._("+ Datei(en)");
            this.bFile.UseVisualStyleBackColor = true;
            this.bFile.Click += new System.EventHandler(this.bFile_Click);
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
            this.comboBox10.Location = new System.Drawing.Point(1015, 3);
            this.comboBox10.Name = "comboBox10";
            this.comboBox10.Size = new System.Drawing.Size(83, 21);
            this.comboBox10.TabIndex = 21;
            this.comboBox10.Visible = false;
            this.comboBox10.SelectedIndexChanged += new System.EventHandler(this.comboBox10_SelectedIndexChanged);
            // 
            // checkBox20
            // 
            this.checkBox20.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox20.Location = new System.Drawing.Point(1116, 2);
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
            this.label2.Location = new System.Drawing.Point(1075, 7);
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
            T._("Regex (Fortgeschrittene Benutzer)")
            });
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
            this.fastList.AllColumns.Add(this.sSTATE);
            this.fastList.AllColumns.Add(this.sUSTATE);
            this.fastList.AllColumns.Add(this.sNumber);
            this.fastList.AllColumns.Add(this.sFile);
            this.fastList.AllColumns.Add(this.sReadoutTime);
            this.fastList.AllColumns.Add(this.sFirstData);
            this.fastList.AllColumns.Add(this.sMessage);
            this.fastList.AllColumns.Add(this.sType);
            this.fastList.AllColumns.Add(this.sName);
            this.fastList.AllColumns.Add(this.sFirstName);
            this.fastList.AllColumns.Add(this.sSurname);
            this.fastList.AllColumns.Add(this.sLastData);
            this.fastList.AllColumns.Add(this.ReadNameState);
            this.fastList.AllColumns.Add(this.ReadName);
            this.fastList.AllColumns.Add(this.ReadNumber);
            this.fastList.AllColumns.Add(this.ErwReadName);
            this.fastList.AllColumns.Add(this.ErwReadNumber);
            this.fastList.AllColumns.Add(this.AcCount);
            this.fastList.AllColumns.Add(this.sNexCalibTime);
            this.fastList.AllowColumnReorder = true;
            this.fastList.AllowDrop = true;
            this.fastList.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(238)))), ((int)(((byte)(238)))));
            this.fastList.BackgroundImageTiled = true;
            this.fastList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.fastList.CellEditEnterChangesRows = true;
            this.fastList.CellEditTabChangesRows = true;
            this.fastList.CheckBoxes = false;
            this.fastList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.sSTATE,
            this.sUSTATE,
            this.sFile,
            this.sType,
            this.sMessage,
            this.sNumber,
            this.sName,
            this.sFirstName,
            this.sSurname,
            this.sReadoutTime,
            this.sFirstData,
            this.sLastData,
            this.ReadNameState,
            this.ReadName,
            this.ReadNumber,
            this.ErwReadName,
            this.ErwReadNumber,
            this.AcCount,
            this.sNexCalibTime});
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
            // sSTATE
            // 
            this.sSTATE.AspectName = "";
            this.sSTATE.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sSTATE.IsEditable = false;
            this.sSTATE.Text = T._("Status");
            this.sSTATE.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sSTATE.UseInitialLetterForGroup = true;
            this.sSTATE.Width = 42;
            // 
            // sUSTATE
            // 
            this.sUSTATE.AspectName = "";
            this.sUSTATE.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sUSTATE.IsEditable = false;
            this.sUSTATE.Text = "";
            this.sUSTATE.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sUSTATE.Width = 42;
            // 
            // sNumber
            // 
            this.sNumber.AspectName = "Number";
            this.sNumber.Text = T._("Nummer");
            this.sNumber.UseInitialLetterForGroup = true;
            this.sNumber.Width = 172;
            // 
            // sFile
            // 
            this.sFile.AspectName = "File";
            this.sFile.Text = T._("Datei");
            this.sFile.Width = 190;
            // 
            // sReadoutTime
            // 
            this.sReadoutTime.AspectName = "ReadoutTime";
            this.sReadoutTime.AspectToStringFormat = "{0:d}";
            this.sReadoutTime.Text = T._("Ausgelesen");
            this.sReadoutTime.Width = 75;
            // 
            // sNexCalibTime
            // 
            this.sNexCalibTime.AspectName = "NextCalibration";
            this.sNexCalibTime.AspectToStringFormat = "{0:d}";
            this.sNexCalibTime.Text = T._("Nächste Kalibrierung");
            this.sNexCalibTime.Width = 75;
            // 
            // sFirstData
            // 
            this.sFirstData.AspectName = "FirstData";
            this.sFirstData.AspectToStringFormat = "{0:d}";
            this.sFirstData.Text = T._("Erste Daten");
            this.sFirstData.Width = 75;
            // 
            // sMessage
            // 
            this.sMessage.AspectName = "PhaseMessage";
            this.sMessage.Text = T._("Meldung");
            this.sMessage.Width = 140;
            // 
            // sType
            // 
            this.sType.AspectName = "Type";
            this.sType.Text = T._("Art");
            this.sType.Width = 96;
            // 
            // sName
            // 
            this.sName.AspectName = "Name";
            this.sName.Text = T._("Name");
            this.sName.Width = 140;
            // 
            // sFirstName
            // 
            this.sFirstName.AspectName = "FirstName";
            this.sFirstName.Text = T._("Vorname");
            this.sFirstName.Width = 140;
            // 
            // sSurname
            // 
            this.sSurname.AspectName = "Surname";
            this.sSurname.Text = T._("Nachname");
            this.sSurname.Width = 140;
            // 
            // sLastData
            // 
            this.sLastData.AspectName = "LastData";
            this.sLastData.AspectToStringFormat = "{0:d}";
            this.sLastData.Text = T._("Letzte Daten");
            this.sLastData.Width = 75;
            // 
            // ReadNameState
            // 
            this.ReadNameState.AspectName = "";
            this.ReadNameState.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ReadNameState.IsEditable = false;
            this.ReadNameState.Text = T._("Ausgelesen");
            this.ReadNameState.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ReadNameState.Width = 42;
            // 
            // ReadName
            // 
            this.ReadName.AspectName = "ReadName";
            this.ReadName.Text = T._("Ausgelesen von (Name)");
            this.ReadName.Width = 96;
            // 
            // ReadNumber
            // 
            this.ReadNumber.AspectName = "ReadNumber";
            this.ReadNumber.Text = T._("Ausgelesen von (Nummer)");
            this.ReadNumber.Width = 96;
            // 
            // ErwReadName
            // 
            this.ErwReadName.AspectName = "ErwReadName";
            this.ErwReadName.Text = T._("Freigegebene Unternehmenskarte (Name)");
            this.ErwReadName.Width = 96;
            // 
            // ErwReadNumber
            // 
            this.ErwReadNumber.AspectName = "ErwReadNumber";
            this.ErwReadNumber.Text = T._("Freigegebene Unternehmenskarte (Nummer)");
            this.ErwReadNumber.Width = 96;
            // 
            // AcCount
            // 
            this.AcCount.AspectName = "AcCount";
            this.AcCount.Text = T._("Aktivitäten");
            this.AcCount.Width = 96;
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.Description = T._("Ordner mit Tachodaten");
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Multiselect = true;
            this.openFileDialog1.Title = T._("Tachodaten");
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
            this.collapsibleSplitter1.VisualStyle = PelnoNex.UI.VisualStyles.DoubleDots;
            // 
            // ListStrip
            // 
            this.ListStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lDELITEM,
            this.qmb_srcdata_tren,
            this.datenanzeigeToolStripMenuItem,
            this.qmb_srcdata});
            this.ListStrip.Name = "ListStrip";
            this.ListStrip.Size = new System.Drawing.Size(167, 98);
            //
            // lDELITEM
            //
            this.lDELITEM.Name = "lDELITEM";
            this.lDELITEM.Size = new System.Drawing.Size(166, 22);
            this.lDELITEM.Text = T._("Auswahl Löschen");
            this.lDELITEM.Click += new System.EventHandler(this.lDELITEM_Click);
            //
            // qmb_srcdata_tren
            //
            this.qmb_srcdata_tren.Name = "qmb_srcdata_tren";
            this.qmb_srcdata_tren.Size = new System.Drawing.Size(163, 6);
            // 
            // qmb_srcdata
            // 
            this.qmb_srcdata.Name = "qmb_srcdata";
            this.qmb_srcdata.Size = new System.Drawing.Size(166, 22);
            this.qmb_srcdata.Text = T._("Quelldaten");
            this.qmb_srcdata.Click += new System.EventHandler(this.qmb_srcdata_Click);
            // 
            // datenanzeigeToolStripMenuItem
            // 
            this.datenanzeigeToolStripMenuItem.Name = "datenanzeigeToolStripMenuItem";
            this.datenanzeigeToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
            this.datenanzeigeToolStripMenuItem.Text = T._("Datenanzeige");
            this.datenanzeigeToolStripMenuItem.Click += new System.EventHandler(this.datenanzeigeToolStripMenuItem_Click);
            // 
            // Upload
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PluginTabsPanel);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.PluginListPanel);
            this.Name = T._("Upload");
            this.Size = new System.Drawing.Size(1207, 532);
            this.PluginListPanel.ResumeLayout(false);
            this.PluginListPanel.PerformLayout();
            this.PluginTabsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fastList)).EndInit();
            this.ListStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
