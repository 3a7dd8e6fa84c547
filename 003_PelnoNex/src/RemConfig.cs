/*
 * Lists the saved remote connections, lets the user create or edit one through
 * BasicRemConfiguration, and deletes selected ones after a confirmation. Each key of
 * ClientInternal.myUserSettings.ConIndexer becomes a row of a DataTable, and that table is bound
 * to a read-only grid. The new button and the grid's edit-button column both open the same dialog
 * and attach bif_OnPresaveConfig and bif_OnCheckTextField, so saving and name checks run back in
 * this form. A successful save updates or adds the table row with the same UID, and both saving
 * and deleting end in UpdateRemConfig. The UID column is the key shared by the table and the
 * settings dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace PelnoNex
{
    public class RemConfig : Form
    {
        /// <summary>
        /// These index the DataTable's columns, not the grid's, and follow the Add order in the
        /// constructor (Name 0 through Bearbeitet am 4, UID 5). The edit button column at grid
        /// index 0 does not shift them. The name index is 0 by default.
        /// </summary>
        private int colum_index_avinstanztable_name;
        private int colum_index_avinstanztable_active = 1;
        private int colum_index_avinstanztable_hostport = 2;
        private int colum_index_avinstanztable_edit_from = 3;
        private int colum_index_avinstanztable_edit_at = 4;
        /// <summary>
        /// Holds one row per connection, and its UID column links each row to its settings entry.
        /// </summary>
        private DataTable avinstanztable;

        private IContainer components;
        private SplitContainer splitContainer2;
        private Button b_delcfgprofil;
        private Button b_newcfgprofil;
        private DataGridView gv_instanzes;

        public RemConfig()
        {
            InitializeComponent();
            b_newcfgprofil.Text = T._("Neue Verbindung");
            b_delcfgprofil.Text = T._("Ausgewählte Verbindung(en) löschen");
            Text = Program.DSPSERVICE_NAME;
            Text += " - " + T._("Verbindungen verwalten");
            this.Icon = Program.DefaultAppIcon;

            // The column order must match the index fields above and the argument order of every
            // Rows.Add call.
            this.avinstanztable = new DataTable("instanz");
            this.avinstanztable.Columns.Add(T._("Name"), typeof(string));
            this.avinstanztable.Columns.Add(T._("Aktiv"), typeof(bool));
            this.avinstanztable.Columns.Add(T._("Host:Port"), typeof(string));
            this.avinstanztable.Columns.Add(T._("Bearbeitet von"), typeof(string));
            this.avinstanztable.Columns.Add(T._("Bearbeitet am"), typeof(DateTime));
            // This header is the literal "UID" because CellClick, the delete handler and the
            // Select filters all find the column by that name.
            this.avinstanztable.Columns.Add("UID", typeof(string));

            if (ClientInternal.myUserSettings.ConIndexer.Count > 0)
            {
                foreach (string cKey in ClientInternal.myUserSettings.ConIndexer.Keys)
                {
                    // Each row is built from the RemConInfo loaded by PhaseByUID. For example,
                    // Host "srv" and Port 8080 give "srv:8080", and the editor column shows
                    // SaveUser@SaveMachine.
                    RemConInfo item = new RemConInfo();
                    item.PhaseByUID(cKey);
                    this.avinstanztable.Rows.Add(
                        item.Name,
                        item.Active,
                        item.Host + ":" + item.Port.ToString(),
                        item.SaveUser + "@" + item.SaveMachine,
                        item.SaveDate,
                        cKey
                        );
                }
            }

            // After each binding, columns size to their content, the last column fills the
            // remaining width, and the selection is cleared so no row starts selected.
            this.gv_instanzes.DataBindingComplete += (o, _) => {
                var dgv = o as DataGridView;
                if (dgv != null)
                {
                    dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                    dgv.Columns[dgv.ColumnCount - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    dgv.ClearSelection();
                }
            };

            var spalteEditRAIF = new DataGridViewButtonColumn();
            {
                spalteEditRAIF.HeaderText = "";
                spalteEditRAIF.Name = "edit";
                spalteEditRAIF.Text = T._("Bearbeiten");
                // The button text comes from the column, so every row shows the same label.
                spalteEditRAIF.UseColumnTextForButtonValue = true;
                spalteEditRAIF.FlatStyle = FlatStyle.Flat;
                spalteEditRAIF.CellTemplate.Style.BackColor = System.Drawing.Color.White;
            }
            // The column is inserted before DataSource is set, so it stays at index 0 and the
            // bound columns come after it. CellClick recognises it by its Name "edit".
            this.gv_instanzes.Columns.Insert(0, spalteEditRAIF);
            this.gv_instanzes.DataSource = this.avinstanztable;

            this.gv_instanzes.CellClick += gv_instanzes_CellClick;
        }

        private void gv_instanzes_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click on a column header gives row index -1, which has no row to read.
            if (e.RowIndex < 0)
                return;

            if (e.ColumnIndex == gv_instanzes.Columns["edit"].Index)
            {
                // The UID is read from the row's bound UID cell. A UID that is no longer in
                // ConIndexer opens nothing.
                Object GUID = gv_instanzes.Rows[e.RowIndex].Cells["UID"].Value;
                if (GUID != null)
                {
                    if (ClientInternal.myUserSettings.ConIndexer.ContainsKey((string)GUID))
                    {
                        BasicRemConfiguration frm_ConInfo = new BasicRemConfiguration((string)GUID);
                        frm_ConInfo.OnPresaveConfig += bif_OnPresaveConfig;
                        frm_ConInfo.OnCheckTextField += bif_OnCheckTextField;
                        // Saving happens through the OnPresaveConfig callback while the dialog is
                        // open. Here the dialog is only closed on OK, and any other result falls
                        // through.
                        if (frm_ConInfo.ShowDialog() == DialogResult.OK)
                        {
                            frm_ConInfo.Close();
                            return;
                        }
                    }
                }
            }
        }

        private void b_newcfgprofil_Click(object sender, EventArgs e)
        {
            // This follows the same path as editing, but no UID is passed.
            BasicRemConfiguration frm_ConInfo = new BasicRemConfiguration(null);
            frm_ConInfo.OnPresaveConfig += bif_OnPresaveConfig;
            frm_ConInfo.OnCheckTextField += bif_OnCheckTextField;
            if (frm_ConInfo.ShowDialog() == DialogResult.OK)
            {
                frm_ConInfo.Close();
                return;
            }
        }

        /// <summary>
        /// Returns "OK" after a successful save, or an error text when item.Save() fails.
        /// </summary>
        private string bif_OnPresaveConfig(RemConInfo item)
        {
            // When called off the UI thread, the method runs itself again on that thread through
            // Invoke and returns its string, because it changes the bound DataTable.
            if (this.InvokeRequired)
            {
                return (string)this.Invoke(new BasicRemConfiguration.OnPresaveConfigDelegate(bif_OnPresaveConfig), new object[] { item });
            }
            // An empty UID gets a fresh GUID before the save, so a new connection always has a
            // key.
            if (item.UID == "")
                item.UID = GetNewFreeGuid();
            if (item.Save())
            {
                // One matching row is updated in place through the column indexes. With no match,
                // for example a new GUID, a row is added instead.
                var rs = avinstanztable.Select("UID = '" + item.UID + "'");
                if (rs.Length == 1)
                {
                    rs[0][colum_index_avinstanztable_name] = item.Name;
                    rs[0][colum_index_avinstanztable_active] = item.Active;
                    rs[0][colum_index_avinstanztable_hostport] = item.Host + ":" + item.Port.ToString();
                    rs[0][colum_index_avinstanztable_edit_from] = item.SaveUser + "@" + item.SaveMachine;
                    rs[0][colum_index_avinstanztable_edit_at] = item.SaveDate;
                }
                else
                {
                    this.avinstanztable.Rows.Add(
                        item.Name,
                        item.Active,
                        item.Host + ":" + item.Port.ToString(),
                        item.SaveUser + "@" + item.SaveMachine,
                        item.SaveDate,
                        item.UID
                        );
                }
                UpdateRemConfig();
                return "OK";
            }
            return T._("Fehler beim Schreiben der Konfiguration");
        }

        /// <summary>
        /// Draws GUIDs until one is not yet a key in ConIndexer. The loop runs only when the first
        /// GUID collides.
        /// </summary>
        private string GetNewFreeGuid()
        {
            string uid = Guid.NewGuid().ToString();
            if(ClientInternal.myUserSettings.ConIndexer.ContainsKey(uid)){
                do
                {
                    uid = Guid.NewGuid().ToString();
                    Thread.Sleep(1);
                }
                while (ClientInternal.myUserSettings.ConIndexer.ContainsKey(uid));
            }
            return uid;
        }

        /// <summary>
        /// Only the "name" key is checked; every other key passes. The value is compared to
        /// ConIndexer entries under other UIDs. Example: with pid "A" and val "Office", a
        /// ConIndexer["B"] of "Office" gives false, while a match only under "A" gives true because
        /// the connection's own entry is skipped.
        /// </summary>
        private bool bif_OnCheckTextField(string pid,string key, string val)
        {
            foreach (string cKey in ClientInternal.myUserSettings.ConIndexer.Keys)
            {
                if (cKey != pid && key == "name")
                {
                    if (ClientInternal.myUserSettings.ConIndexer[cKey] == val)
                        return false;
                }
            }
            return true;
        }

        private void b_delcfgprofil_Click(object sender, EventArgs e)
        {
            // With full-row selection, each selected row contributes one cell per column, so the
            // same UID comes up several times and Contains keeps only one. fin_names lists the
            // ConIndexer values in the confirmation text.
            int cnthell = gv_instanzes.SelectedCells.Count;
            SelInstanzesForDelete = new List<string>();
            string fin_names = "";
            if (cnthell > 0)
            {
                for (int i = 0; i < cnthell; i++)
                {
                    string itUID = (string)gv_instanzes[gv_instanzes.Columns["UID"].Index, gv_instanzes.SelectedCells[i].RowIndex].Value;
                    if (itUID != null)
                    {
                        if (ClientInternal.myUserSettings.ConIndexer.ContainsKey(itUID) && !SelInstanzesForDelete.Contains(itUID))
                        {
                            SelInstanzesForDelete.Add(itUID);
                            fin_names += "\r\n- " + ClientInternal.myUserSettings.ConIndexer[itUID];
                        }
                    }
                }
            }
            // If no selected row has a known UID, no dialog is shown.
            if (SelInstanzesForDelete.Count > 0)
            {
                if (MessageBox.Show(T._n("Soll die ausgewählte Verbindung wirklich gelöscht werden?", "Sollen die ausgewählten Verbindungen wirklich gelöscht werden?", SelInstanzesForDelete.Count)
                    + "\r\n" + T._("Diese Aktion kann nicht rückgängig gemacht werden.") + fin_names,
                    b_delcfgprofil.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // A UID is removed from all six settings dictionaries, its auth key too.
                    foreach (string cKey in SelInstanzesForDelete)
                    {
                        ClientInternal.myUserSettings.ConIndexer.Remove(cKey);
                        ClientInternal.myUserSettings.ConIndexerAuth.Remove(cKey);
                        ClientInternal.myUserSettings.ConIndexerHosts.Remove(cKey);
                        ClientInternal.myUserSettings.ConIndexerDesc.Remove(cKey);
                        ClientInternal.myUserSettings.ConIndexerLastSave.Remove(cKey);
                        ClientInternal.myUserSettings.ConIndexerLastSaveDate.Remove(cKey);

                        // Deleting the matching row removes it from the grid as well.
                        var rs = avinstanztable.Select("UID = '" + cKey + "'");
                        if (rs.Length == 1)
                        {
                            rs[0].Delete();
                        }
                    }
                    // Settings are written once after all removals, and then listeners are
                    // notified.
                    ClientInternal.SaveUserSettings();
                    UpdateRemConfig();
                }
            }
        }

        private void UpdateRemConfig()
        {
            ClientInternal.OnClientConfigUpdate();
        }

        /// <summary>
        /// Holds the UIDs gathered by the last delete click. Each click replaces the list.
        /// </summary>
        public List<string> SelInstanzesForDelete { get; set; }

        /// <summary>
        /// A minimised window is shown and restored to normal before it is brought to the front.
        /// </summary>
        internal void ActivateMe()
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                Show();
                this.WindowState = FormWindowState.Normal;
            }

            this.Activate();
            this.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is read-only, with full-row selection and no user adding or deleting of rows,
        /// so changes come only through the buttons and the dialog. The constructor sets the button
        /// texts again after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.b_delcfgprofil = new System.Windows.Forms.Button();
            this.b_newcfgprofil = new System.Windows.Forms.Button();
            this.gv_instanzes = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gv_instanzes)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer2
            // 
            this.splitContainer2.BackColor = System.Drawing.Color.White;
            this.splitContainer2.Location = new System.Drawing.Point(6, 5);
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
            this.splitContainer2.Size = new System.Drawing.Size(759, 305);
            this.splitContainer2.SplitterDistance = 37;
            this.splitContainer2.TabIndex = 59;
            // 
            // b_delcfgprofil
            // 
            this.b_delcfgprofil.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.b_delcfgprofil.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_delcfgprofil.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_delcfgprofil.Location = new System.Drawing.Point(498, 3);
            this.b_delcfgprofil.Name = "b_delcfgprofil";
            this.b_delcfgprofil.Size = new System.Drawing.Size(258, 30);
            this.b_delcfgprofil.TabIndex = 105;
            this.b_delcfgprofil.Text = T._("Ausgewählte Verbindung(en) löschen");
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
            this.b_newcfgprofil.Text = T._("Neue Verbindung");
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
            this.gv_instanzes.Size = new System.Drawing.Size(759, 264);
            this.gv_instanzes.TabIndex = 58;
            this.gv_instanzes.TabStop = false;
            // 
            // RemConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(773, 318);
            this.Controls.Add(this.splitContainer2);
            this.Name = "RemConfig";
            this.Text = "RemConfig";
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gv_instanzes)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
