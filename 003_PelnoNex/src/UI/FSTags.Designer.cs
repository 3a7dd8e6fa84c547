namespace PelnoNex.UI {
	public partial class FSTags
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        private nav.listv.OLVColumn sLASTREAD;
        private nav.listv.OLVColumn sNEXTREAD;
        private nav.listv.OLVColumn sID;
        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            this.PluginListPanel = new System.Windows.Forms.Panel();
            this.comboBox10 = new System.Windows.Forms.ComboBox();
            this.checkBox20 = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox16 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxFilterData = new System.Windows.Forms.TextBox();
            this.PluginTabsPanel = new System.Windows.Forms.Panel();
            this.fastList = new nav.listv.FastObjectListView();
            this.sNAME = ((nav.listv.OLVColumn)(new nav.listv.OLVColumn()));
            this.sCHASSISNUMBER = ((nav.listv.OLVColumn)(new nav.listv.OLVColumn()));
            this.sLASTREAD = ((nav.listv.OLVColumn)(new nav.listv.OLVColumn()));
            this.sNEXTREAD = ((nav.listv.OLVColumn)(new nav.listv.OLVColumn()));
            this.sID = ((nav.listv.OLVColumn)(new nav.listv.OLVColumn()));
            this.collapsibleSplitter1 = new PelnoNex.UI.CollapsibleSplitter();
            this.PluginListPanel.SuspendLayout();
            this.PluginTabsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fastList)).BeginInit();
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
            "Kleine Symbole",
            "Große Symbole",
            "Liste",
            "Tilel",
            "Details"});
            this.comboBox10.Location = new System.Drawing.Point(463, 5);
            this.comboBox10.Name = "comboBox10";
            this.comboBox10.Size = new System.Drawing.Size(83, 21);
            this.comboBox10.TabIndex = 21;
            this.comboBox10.Visible = false;
            this.comboBox10.SelectedIndexChanged += new System.EventHandler(this.comboBox10_SelectedIndexChanged);
            // 
            // checkBox20
            // 
            this.checkBox20.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox20.Location = new System.Drawing.Point(393, 5);
            this.checkBox20.Name = "checkBox20";
            this.checkBox20.Size = new System.Drawing.Size(69, 21);
            this.checkBox20.TabIndex = 22;
            this.checkBox20.Text = "&Gruppen";
            this.checkBox20.UseVisualStyleBackColor = true;
            this.checkBox20.CheckedChanged += new System.EventHandler(this.checkBox20_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(409, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 25;
            this.label2.Text = "Anzeige:";
            this.label2.Visible = false;
            // 
            // comboBox16
            // 
            this.comboBox16.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox16.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox16.FormattingEnabled = true;
            this.comboBox16.Items.AddRange(new object[] {
            "Jeder Text (Alles durchsuchen)",
            "Prefix (Fängt an mit)",
            "Regex (Fortgeschrittene Benutzer)"});
            this.comboBox16.Location = new System.Drawing.Point(293, 5);
            this.comboBox16.Name = "comboBox16";
            this.comboBox16.Size = new System.Drawing.Size(94, 21);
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
            this.label1.Text = "Filter:";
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
            this.fastList.AllColumns.Add(this.sLASTREAD);
            this.fastList.AllColumns.Add(this.sNEXTREAD);
            this.fastList.AllColumns.Add(this.sID);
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
            this.sLASTREAD,
            this.sNEXTREAD});
            this.fastList.Cursor = System.Windows.Forms.Cursors.Default;
            this.fastList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fastList.EmptyListMsg = "Es wurden leider keine Daten gefunden.";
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
            // 
            // sNAME
            // 
            this.sNAME.AspectName = "Name";
            this.sNAME.Text = "Name";
            this.sNAME.UseInitialLetterForGroup = true;
            this.sNAME.Width = 200;
            // 
            // sCHASSISNUMBER
            // 
            this.sCHASSISNUMBER.AspectName = "Number";
            this.sCHASSISNUMBER.Text = "Fahrerkarte";
            this.sCHASSISNUMBER.Width = 140;
            // 
            // sLASTREAD
            // 
            this.sLASTREAD.AspectName = "LastRead";
            this.sLASTREAD.AspectToStringFormat = "{0:d}";
            this.sLASTREAD.Text = "Letzte Archvierung";
            this.sLASTREAD.Width = 121;
            // 
            // sNEXTREAD
            // 
            this.sNEXTREAD.AspectName = "NextRead";
            this.sNEXTREAD.AspectToStringFormat = "{0:d}";
            this.sNEXTREAD.Text = "Nächste Archvierung";
            this.sNEXTREAD.Width = 133;
            // 
            // sID
            // 
            this.sID.AspectName = "Id";
            this.sID.Text = "ID";
            this.sID.UseInitialLetterForGroup = true;
            this.sID.Width = 66;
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
            // Ass
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PluginTabsPanel);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.PluginListPanel);
            this.Name = "Ass";
            this.Size = new System.Drawing.Size(1207, 532);
            this.PluginListPanel.ResumeLayout(false);
            this.PluginListPanel.PerformLayout();
            this.PluginTabsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fastList)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

	    }
}
