/*
 * Shows log messages in a fast virtual object list, with a filter bar above it and a right-click
 * menu on the rows. AddItem, ChangeItem and DelItem marshal onto the UI thread when needed and
 * match existing rows by iUniqueMessageIdentify. Once the control has loaded, a one-minute timer
 * drops messages older than five days, at most once per UTC day. The column layout is serialized
 * as "index=visible:displayIndex:width;" entries and captured at construction for
 * ResetUIToDefault. It is also stored in and read from ClientInternal.myUserSettings.StyleColums
 * under the control's full type name.
 */
namespace PelnoNex.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Forms;

    using global::nav.listv;
    using static PelnoNex.Service.InterCom.InterStructcs.JsonData;

    public class Log : UserControl
    {
        /// <summary>
        /// Set in OnLoad; SetPerformSet returns without saving anything until this is true.
        /// </summary>
        private bool IsLoaded;

        private IContainer components;

        private OLVColumn sInstance;

        private OLVColumn sIdent;

        private OLVColumn sFunction;

        private OLVColumn sLevel;

        private OLVColumn sMessage;

        private OLVColumn sTs;

        private ContextMenuStrip ListStrip;

        private ToolStripMenuItem qmb_srcdata;

        private ToolStripMenuItem qmb_copyident;

        private CollapsibleSplitter collapsibleSplitter1;

        private Panel PluginListPanel;

        private ComboBox comboBox10;

        private CheckBox checkBox20;

        private Label label2;

        private ComboBox comboBox16;

        private Label label1;

        private TextBox textBoxFilterData;

        private Panel PluginTabsPanel;

        private FastObjectListView fastList;

        private Timer tCleaner;
        /// <summary>
        /// UTC date of the last cleaning pass. MinValue means no pass has run, so the first timer
        /// tick always cleans.
        /// </summary>
        private DateTime lastCleaner = DateTime.MinValue;

        /// <summary>
        /// InitializeComponent must run first because it creates every control the later lines
        /// retitle and configure.
        /// </summary>
        public Log()
        {
            this.InitializeComponent();
            ListHelper.InitListViewSelect(this.comboBox10);
            ListHelper.InitListSearchFilterSelect(this.comboBox16);
            this.checkBox20.Text = ("&" + T._("Gruppen"));
            this.label2.Text = (T._("Anzeige:"));
            this.label1.Text = (T._("Filter:"));
            this.fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
            this.sInstance.Text = (T._("Profil"));
            this.sLevel.Text = (T._("Level"));
            this.sFunction.Text = (T._("Funktion"));
            this.sIdent.Text = (T._("Ident"));
            this.sMessage.Text = (T._("Meldung"));
            this.sTs.Text = (T._("Zeitstempel"));
            this.qmb_srcdata.Text = (T._("Quelldaten"));
            this.qmb_copyident.Text = (T._("Ident kopieren"));
            this.Name = (T._("Log"));
            ListHelper.InitLanguage(this.fastList);
            this.fastList.SmallImageList = ListHelper.glob_imglist_small;
            this.fastList.LargeImageList = ListHelper.glob_imglist_large;
            this.fastList.UseHotItem = false;

            // Grouping is only offered on Vista or later; on older systems the checkbox is hidden.
            if (!ObjectListView.IsVistaOrLater && !ObjectListView.IsWin7OrLater)
            {
                this.checkBox20.Visible = false;
            }

            // Selects the "contains" match mode. If this changes the index,
            // comboBox16_SelectedIndexChanged re-runs the filter with the still empty text, which
            // clears any filter.
            this.comboBox16.SelectedIndex = 0;

            // Runs after the designer columns exist, so the stored default carries their designer
            // widths 50, 50, 175, 175, 253 and 110.
            this.SaveInitUIStr();
        }

        private void qmb_copyident_Click(object sender, EventArgs e)
        {
            // Only a single selection is copied; a null Ident is copied as an empty string.
            if (this.fastList.SelectedObjects.Count == 1)
            {
                foreach (LogMessage logMessage in this.fastList.SelectedObjects)
                {
                    try
                    {
                        // Exceptions from the clipboard call are swallowed, so a failed copy gives
                        // no feedback.
                        Clipboard.SetText(logMessage.Ident ?? "");
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void qmb_srcdata_Click(object sender, EventArgs e)
        {
            // Opens one separate source-data window for every selected row.
            if (this.fastList.SelectedObjects.Count > 0)
            {
                foreach (object item in this.fastList.SelectedObjects)
                {
                    // The cast requires every selected row to be a LogMessage; any other object
                    // throws InvalidCastException.
                    LogMessage logMessage = (LogMessage)item;
                    frm_srcdata show = new frm_srcdata("[LOG]", item, null, true, false);
                    show.Show();
                    show.Focus();
                }
            }
        }

        private void fastList_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            // A row or column index of -1 means the click was not on a cell, and then no menu is
            // assigned.
            if (e.RowIndex != -1 & e.ColumnIndex != -1)
            {
                if (this.fastList.SelectedObjects.Count > 0)
                {
                    this.qmb_srcdata.Visible = true;
                }
                else
                {
                    this.qmb_srcdata.Visible = false;
                }

                // Copying the ident needs exactly one row, matching the check in
                // qmb_copyident_Click.
                if (this.fastList.SelectedObjects.Count == 1)
                {
                    this.qmb_copyident.Visible = true;
                }
                else
                {
                    this.qmb_copyident.Visible = false;
                }

                e.MenuStrip = this.ListStrip;
            }
        }

        private void runCleaner()
        {
            // With lastCleaner at 09:00 UTC today, every later tick today skips the pass; the
            // first tick after midnight UTC runs it again.
            if (this.lastCleaner == DateTime.MinValue || this.lastCleaner.Date != DateTime.UtcNow.Date)
            {
                // The date is recorded before scanning, so a pass that throws is not retried until
                // the next UTC day.
                this.lastCleaner = DateTime.UtcNow.Date;

                // Cutoff is exactly five days before now. At 12:00 UTC on the 10th, messages dated
                // before 12:00 on the 5th are removed.
                DateTime stable = DateTime.UtcNow.AddDays(-5);
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // Matches are collected first and removed in one call, because removing during
                    // the foreach would change the collection being enumerated.
                    List<LogMessage> removedObjects = new List<LogMessage>();

                    foreach (LogMessage logmsg in this.fastList.Objects)
                    {
                        if (logmsg.Date < stable)
                        {
                            removedObjects.Add(logmsg);
                        }
                    }

                    this.fastList.RemoveObjects(removedObjects);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // IsLoaded is set before base.OnLoad, so Load handlers can already save the layout.
            // The cleaner timer only starts here.
            this.IsLoaded = true;
            base.OnLoad(e);

            this.tCleaner.Enabled = true;
        }

        internal void SetPerformSet()
        {
            if (!this.IsLoaded)
            {
                return;
            }

            // The full type name is the settings key; PerformSet() reads from the same key.
            string type = this.GetType().FullName;

            int i = 0;
            string cfgstr = "";
            foreach (OLVColumn col in this.fastList.AllColumns)
            {
                // Indices are positions in AllColumns, not display positions. For example,
                // "3=0:2:175;" means the Ident column is hidden, shown at display position 2, and
                // 175 pixels wide.
                cfgstr = cfgstr + i.ToString() + "=" + (col.IsVisible ? "1" : "0") + ":" + col.LastDisplayIndex.ToString() + ":" + col.Width.ToString() + ";";
                i++;
            }

            ClientInternal.myUserSettings.StyleColums[type] = cfgstr;
        }

        /// default wert sind die erst spalten einstellung die zum init der UI aufgebaut wurden. 
        /// wird diese verrändert kann über "ResetUIToDefault" ein reset auf diesen gedrückt werden. 
        string _initUi_List = "";

        /// <summary>
        /// Builds the same string format as SetPerformSet, but keeps it in memory as the reset
        /// target instead of writing it to the settings.
        /// </summary>
        void SaveInitUIStr()
        {
            int i = 0;
            string cfgstr = "";
            foreach (OLVColumn col in this.fastList.AllColumns)
            {
                cfgstr = cfgstr + i.ToString() + "=" + (col.IsVisible ? "1" : "0") + ":" + col.LastDisplayIndex.ToString() + ":" + col.Width.ToString() + ";";
                i++;
            }
            this._initUi_List = cfgstr;
        }

        /// <summary>
        /// setzt die UI des Eintrages zurück auf den ersten aufbau 
        /// </summary>
        public void ResetUIToDefault()
        {
            // Re-applies the layout captured in the constructor; the stored user setting is left
            // unchanged.
            this.PerformSetList(this._initUi_List);
        }

        internal void PerformSet()
        {
            this.PerformSet(this.GetType().FullName);
        }

        internal void PerformSetList(string p)
        {
            // An empty string leaves the columns as they are.
            if (p != "")
            {
                string[] ap = p.Split(';');
                Dictionary<int, string[]> profile = new Dictionary<int, string[]>();
                foreach (string profiledata in ap)
                {
                    if (profiledata != "")
                    {
                        string[] p1 = profiledata.Split('=');
                        // This parsing is outside the try block. An entry without "=" or with a
                        // non-numeric index throws to the caller, and a repeated index keeps only
                        // its last entry.
                        profile[int.Parse(p1[0])] = p1[1].Split(':');
                    }
                }
                foreach (int key in profile.Keys)
                {
                    // Fields are applied in order, so a bad width still leaves the visibility and
                    // display index already set. An index beyond AllColumns is skipped.
                    try
                    {
                        this.fastList.AllColumns[key].IsVisible = (profile[key][0] == "1");
                        this.fastList.AllColumns[key].LastDisplayIndex = int.Parse(profile[key][1]);
                        this.fastList.AllColumns[key].Width = int.Parse(profile[key][2]);
                    }
                    catch
                    {
                    }
                }

                // Column changes only take effect in the list after RebuildColumns.
                this.fastList.RebuildColumns();
            }
        }

        internal void PerformSet(string p)
        {
            // The timestamp sort is applied even when no saved layout exists for the key.
            this.fastList.PrimarySortColumn = this.sTs;
            this.fastList.PrimarySortOrder = SortOrder.Ascending;

            if (ClientInternal.myUserSettings.StyleColums.ContainsKey(p))
            {
                this.PerformSetList(ClientInternal.myUserSettings.StyleColums[p]);
            }
        }

        public void DelItem(object obj)
        {
            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(this.DelItem);
                // Invoke is synchronous, so a background caller waits until the UI thread has
                // handled the item.
                this.Invoke(d, new object[] { obj });
                return;
            }

            LogMessage attbl = (LogMessage)obj;
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    LogMessage removeTee = new LogMessage();
                    // The whole list is scanned; if several rows share the identifier, only the
                    // last one found is removed.
                    foreach (LogMessage tbi in this.fastList.Objects)
                    {
                        if (tbi.iUniqueMessageIdentify == attbl.iUniqueMessageIdentify)
                        {
                            removeTee = tbi;
                        }
                    }

                    // A matching row whose identifier is null or whitespace is never removed.
                    if (!string.IsNullOrWhiteSpace(removeTee.iUniqueMessageIdentify))
                    {
                        this.fastList.RemoveObject(removeTee);
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        public void ChangeItem(object obj)
        {
            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(this.ChangeItem);
                this.Invoke(d, new object[] { obj });
                return;
            }

            // A List<LogMessage> is handled as a batch replace: every existing row whose
            // identifier appears in the batch is removed, then the whole batch is added.
            if (obj is List<LogMessage>)
            {
                List<LogMessage> a2 = (List<LogMessage>)obj;
                
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // The identifiers are deduplicated, but every item in the batch is still
                    // added, so duplicates within one batch all appear as rows.
                    List<string> list = new List<string>();
                    foreach (LogMessage ed in a2)
                    {
                        if (!list.Contains(ed.iUniqueMessageIdentify))
                        {
                            list.Add(ed.iUniqueMessageIdentify);
                        }
                    }

                    List<LogMessage> object_delete = new List<LogMessage>();
                    foreach (LogMessage tbi in this.fastList.Objects)
                    {
                        if (list.Contains(tbi.iUniqueMessageIdentify))
                        {
                            object_delete.Add(tbi);
                        }
                    }

                    this.fastList.RemoveObjects(object_delete);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // Batch items with no existing row are simply added, so ChangeItem also serves
                    // as a bulk add.
                    this.fastList.AddObjects(a2);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                // Any other object must be a single LogMessage, or the cast throws.
                LogMessage a2 = (LogMessage)obj;
                
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    LogMessage removeTee = new LogMessage();
                    // Only the last matching row is replaced; an unknown identifier removes
                    // nothing, so the call behaves like AddItem.
                    foreach (LogMessage tbi in this.fastList.Objects)
                    {
                        if (tbi.iUniqueMessageIdentify == a2.iUniqueMessageIdentify)
                        {
                            removeTee = tbi;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(removeTee.iUniqueMessageIdentify))
                    {
                        this.fastList.RemoveObject(removeTee);
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    this.fastList.AddObject(a2);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        public void AddItem(object obj)
        {
            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(this.AddItem);
                this.Invoke(d, new object[] { obj });
                return;
            }

            // No duplicate check is made; a message already in the list is added a second time.
            LogMessage attbl = (LogMessage)obj;
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    this.fastList.AddObject(attbl);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        private void textBoxFilterData_TextChanged(object sender, EventArgs e)
        {
            // The filter is rebuilt on every keystroke, using the match mode currently chosen in
            // comboBox16.
            this.TimedFilter(fastList, this.textBoxFilterData.Text, this.comboBox16.SelectedIndex);
        }

        private void TimedFilter(ObjectListView olv, string txt, int matchKind)
        {
            TextMatchFilter filter = null;
            if (!String.IsNullOrEmpty(txt))
            {
                // Mode 0 matches anywhere in the text, 1 only at the start, and 2 treats the text
                // as a regular expression. Any other index leaves the filter null, which clears
                // filtering.
                switch (matchKind)
                {
                    case 0:
                        filter = TextMatchFilter.Contains(olv, new[] { txt });
                        break;
                    case 1:
                        filter = TextMatchFilter.Prefix(olv, new[] { txt });
                        break;
                    case 2:
                        filter = TextMatchFilter.Regex(olv, new[] { txt });
                        break;
                }
            }
            // Some lists have renderers that need to be disabled when not filtering
            if (filter == null)
            {
                // Without a filter, no highlight renderer is installed as the default.
                olv.DefaultRenderer = null;
            }
            else
            {
                olv.DefaultRenderer = new HighlightTextRenderer(filter);
            }

            // A column 0 with its own highlight renderer needs the new filter too, or it would
            // keep highlighting the old text.
            HighlightTextRenderer highlightingRenderer = olv.GetColumn(0).Renderer as HighlightTextRenderer;
            if (highlightingRenderer != null)
            {
                highlightingRenderer.Filter = filter;
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Setting ModelFilter applies the filter to the list; null shows every row again.
            olv.ModelFilter = filter;
            sw.Stop();
        }

        private void comboBox16_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the match mode re-filters with the text already in the box.
            this.textBoxFilterData_TextChanged(null, null);
        }

        private void checkBox20_CheckedChanged(object sender, EventArgs e)
        {
            // Enable/disable grouping
            if (ObjectListView.IsVistaOrLater || ObjectListView.IsWin7OrLater)
            {
                // BuildList is needed so the rows are regrouped or ungrouped immediately.
                this.fastList.ShowGroups = this.checkBox20.Checked;
                this.fastList.BuildList();
            }
            else
            {
                MessageBox.Show("Sorry. Groups on virtual lists only works on Vista and later", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void comboBox10_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ChangeView(fastList, (ComboBox)sender);
        }

        private void ChangeView(ObjectListView listview, ComboBox comboBox)
        {
            // TILE view can't be used with virtual lists.
            if (comboBox.SelectedIndex == 3 && listview.VirtualMode)
            {
                MessageBox.Show("Sorry, Microsoft says that virtual lists can't use Tile view.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // TILE view can't draw CheckBoxes, so they are turned off.
            if (comboBox.SelectedIndex == 3)
            {
                if (listview.CheckBoxes)
                {
                    MessageBox.Show("Microsoft says that Tile view can't have checkboxes, so CheckBoxes have been turned off on this list.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    listview.CheckBoxes = false;
                }
            }

            // Change the view
            switch (comboBox.SelectedIndex)
            {
                // The indices follow the item order in comboBox10: small icons, large icons, list,
                // tile, details. No selection (-1) changes nothing.
                case 0:
                    listview.View = View.SmallIcon; // Icons with caption to right
                    break;
                case 1:
                    listview.View = View.LargeIcon; // Icons with caption below
                    break;
                case 2:
                    listview.View = View.List; // Small icons with caption to right
                    break;
                case 3:
                    listview.View = View.Tile; // Icons with 3 or 4 lines of information
                    break;
                case 4:
                    listview.View = View.Details;
                    break;
                default:
                    return;
            }
        }

        private void tCleaner_Tick(object sender, EventArgs e)
        {
            // Fires every 60000 ms once OnLoad has enabled the timer; runCleaner itself limits the
            // work to one pass per UTC day.
            this.runCleaner();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                // components owns ListStrip and tCleaner, so disposing it also stops the cleaner
                // timer.
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the filter panel docked at the top, a collapsible splitter that hides it, and
        /// the list filling the rest. The controls are added fill-first so the docking stacks
        /// correctly. AllColumns order fixes the layout indices 0 to 5, and each AspectName binds a
        /// column to a LogMessage property: ProfilName, Level, Function, Ident, Message and Date.
        /// </summary>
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
            this.sInstance = new nav.listv.OLVColumn();
            this.sLevel = new nav.listv.OLVColumn();
            this.sFunction = new nav.listv.OLVColumn();
            this.sIdent = new nav.listv.OLVColumn();
            this.sMessage = new nav.listv.OLVColumn();
            this.sTs = new nav.listv.OLVColumn();
            this.collapsibleSplitter1 = new CollapsibleSplitter();
            this.ListStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.qmb_srcdata = new System.Windows.Forms.ToolStripMenuItem();
            this.qmb_copyident = new System.Windows.Forms.ToolStripMenuItem();
            this.tCleaner = new System.Windows.Forms.Timer(this.components);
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
            this.PluginListPanel.Dock = DockStyle.Top;
            this.PluginListPanel.Location = new System.Drawing.Point(0, 0);
            this.PluginListPanel.Margin = new System.Windows.Forms.Padding(0);
            this.PluginListPanel.Name = "PluginListPanel";
            this.PluginListPanel.Size = new System.Drawing.Size(1207, 30);
            this.PluginListPanel.TabIndex = 3;
            // 
            // comboBox10
            // 
            this.comboBox10.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox10.FlatStyle = FlatStyle.Flat;
            this.comboBox10.FormattingEnabled = true;
            this.comboBox10.Items.AddRange(new object[] {
            T._("Kleine Symbole"),
            T._("Große Symbole"),
            T._("Liste"),
            T._("Tilel"),
            T._("Details")});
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
            this.checkBox20.Text = "&" + T._("Gruppen");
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
            this.label2.Text = T._("Anzeige:");
            this.label2.Visible = false;
            // 
            // comboBox16
            // 
            this.comboBox16.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox16.FlatStyle = FlatStyle.Flat;
            this.comboBox16.FormattingEnabled = true;
            this.comboBox16.Items.AddRange(new object[] {
            T._("Jeder Text (Alles durchsuchen)"),
            T._("Prefix (Fängt an mit)"),
            T._("Regex (Fortgeschrittene Benutzer)")});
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
            this.PluginTabsPanel.Dock = DockStyle.Fill;
            this.PluginTabsPanel.Location = new System.Drawing.Point(0, 38);
            this.PluginTabsPanel.Name = "PluginTabsPanel";
            this.PluginTabsPanel.Size = new System.Drawing.Size(1207, 494);
            this.PluginTabsPanel.TabIndex = 5;
            // 
            // fastList
            // 
            this.fastList.AllColumns.Add(this.sInstance);
            this.fastList.AllColumns.Add(this.sLevel);
            this.fastList.AllColumns.Add(this.sFunction);
            this.fastList.AllColumns.Add(this.sIdent);
            this.fastList.AllColumns.Add(this.sMessage);
            this.fastList.AllColumns.Add(this.sTs);
            this.fastList.AllowColumnReorder = true;
            this.fastList.AllowDrop = true;
            this.fastList.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.fastList.BackgroundImageTiled = true;
            this.fastList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.fastList.CellEditEnterChangesRows = true;
            this.fastList.CellEditTabChangesRows = true;
            this.fastList.CheckBoxes = false;
            this.fastList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.sInstance,
            this.sLevel,
            this.sFunction,
            this.sIdent,
            this.sMessage,
            this.sTs});
            this.fastList.Cursor = Cursors.Default;
            this.fastList.Dock = DockStyle.Fill;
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
            // sInstance
            // 
            this.sInstance.AspectName = "ProfilName";
            this.sInstance.IsEditable = false;
            this.sInstance.Text = T._("Profil");
            this.sInstance.Width = 50;
            // 
            // sLevel
            // 
            this.sLevel.AspectName = "Level";
            this.sLevel.IsEditable = false;
            this.sLevel.Text = T._("Level");
            this.sLevel.Width = 50;
            // 
            // sFunction
            // 
            this.sFunction.AspectName = "Function";
            this.sFunction.Text = T._("Funktion");
            this.sFunction.Width = 175;
            // 
            // sIdent
            // 
            this.sIdent.AspectName = "Ident";
            this.sIdent.Text = T._("Ident");
            this.sIdent.Width = 175;
            // 
            // sMessage
            // 
            this.sMessage.AspectName = "Message";
            this.sMessage.Text = T._("Meldung");
            this.sMessage.Width = 253;
            // 
            // sTs
            // 
            this.sTs.AspectName = "Date";
            this.sTs.IsEditable = false;
            this.sTs.Text = T._("Zeitstempel");
            this.sTs.Width = 110;
            // 
            // collapsibleSplitter1
            // 
            this.collapsibleSplitter1.AnimationDelay = 20;
            this.collapsibleSplitter1.AnimationStep = 20;
            this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Etched;
            this.collapsibleSplitter1.ControlToHide = this.PluginListPanel;
            this.collapsibleSplitter1.Dock = DockStyle.Top;
            this.collapsibleSplitter1.ExpandParentForm = false;
            this.collapsibleSplitter1.Location = new System.Drawing.Point(0, 30);
            this.collapsibleSplitter1.Name = "collapsibleSplitter1";
            this.collapsibleSplitter1.Size = new System.Drawing.Size(1207, 8);
            this.collapsibleSplitter1.TabIndex = 3;
            this.collapsibleSplitter1.TabStop = false;
            this.collapsibleSplitter1.UseAnimations = true;
            this.collapsibleSplitter1.VisualStyle = VisualStyles.DoubleDots;
            // 
            // ListStrip
            // 
            this.ListStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.qmb_copyident,
            this.qmb_srcdata});
            this.ListStrip.Name = "ListStrip";
            this.ListStrip.Size = new System.Drawing.Size(133, 26);
            // 
            // qmb_srcdata
            // 
            this.qmb_srcdata.Name = "qmb_srcdata";
            this.qmb_srcdata.Size = new System.Drawing.Size(132, 22);
            this.qmb_srcdata.Text = T._("Quelldaten");
            this.qmb_srcdata.Click += new System.EventHandler(this.qmb_srcdata_Click);
            // 
            // qmb_copyident
            // 
            this.qmb_copyident.Name = "qmb_copyident";
            this.qmb_copyident.Size = new System.Drawing.Size(132, 22);
            this.qmb_copyident.Text = T._("Ident kopieren");
            this.qmb_copyident.Click += new System.EventHandler(this.qmb_copyident_Click);
            // 
            // tCleaner
            // 
            this.tCleaner.Interval = 60000;
            this.tCleaner.Tick += new System.EventHandler(this.tCleaner_Tick);
            // 
            // Log
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PluginTabsPanel);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.PluginListPanel);
            this.Name = T._("Log");
            this.Size = new System.Drawing.Size(1207, 532);
            this.PluginListPanel.ResumeLayout(false);
            this.PluginListPanel.PerformLayout();
            this.PluginTabsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fastList)).EndInit();
            this.ListStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
