/*
 * A WinForms user control lists card-reader connection entries (VisibleReaderConState objects) in
 * a virtual FastObjectListView. It offers a text filter, view and grouping options, and a context
 * menu that opens the source data of the selected rows. Callers on any thread add, replace or
 * remove entries through AddItem, ChangeItem and DelItem. Each of these re-invokes itself on the
 * UI thread and matches existing rows by ReaderKey. Column visibility, display order and width are
 * stored as one delimited string. The constructor keeps the designer layout for ResetUIToDefault,
 * SetPerformSet writes the current layout to user settings under the type's full name, and
 * PerformSet reads it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using nav.listv;

namespace PelnoNex.UI
{
    public class CardReaderConnections : UserControl
    {
        /// <summary>
        /// Set in OnLoad. SetPerformSet returns early until then, so a control that was never
        /// loaded writes no column layout to user settings.
        /// </summary>
        private bool IsLoaded = false;
        /// <summary>
        /// Designer column layout captured at construction, in the form
        /// "index=visible:displayIndex:width;" per column. For example, "2=0:4:140;" means
        /// AllColumns[2] is hidden, sits at display position 4 and is 140 pixels wide.
        /// </summary>
        private string _initUi_List = "";

        private IContainer components;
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
        private ContextMenuStrip ListStrip;
        private ToolStripMenuItem qmb_srcdata;
        private OLVColumn sName;
        private OLVColumn sType;
        private OLVColumn sVersion;
        private OLVColumn sCon;
        private OLVColumn sPC;
        private OLVColumn sOS;

        internal string ConIndex { get; set; }

        /// <summary>
        /// InitializeComponent must run first because every later line touches the controls it
        /// creates. SaveInitUIStr runs last so that the default snapshot includes the settings made
        /// here.
        /// </summary>
        public CardReaderConnections()
        {
            InitializeComponent();

            ListHelper.InitListViewSelect(comboBox10);
            ListHelper.InitListSearchFilterSelect(comboBox16);

            checkBox20.Text = "&" + T._("Gruppen");
            label2.Text = T._("Anzeige:");
            label1.Text = T._("Filter:");
            fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
            sName.Text = T._("Name");
            sType.Text = T._("Type");
            sVersion.Text = T._("Version");
            sCon.Text = T._("Verbunden über");
            sPC.Text = T._("Computername");
            sOS.Text = T._("Betriebssystem");
            qmb_srcdata.Text = T._("Quelldaten");

            ListHelper.InitLanguage(fastList);

            fastList.SmallImageList = ListHelper.glob_imglist_small;
            fastList.LargeImageList = ListHelper.glob_imglist_large;
            // Overrides the designer value of true.
            fastList.UseHotItem = false;

            // Moving from no selection to index 0 raises SelectedIndexChanged. That runs
            // TimedFilter with the still-empty text, which clears any filter and highlight
            // renderer.
            comboBox16.SelectedIndex = 0;

            SaveInitUIStr();
        }
        protected override void OnLoad(EventArgs e)
        {
            IsLoaded = true;
            base.OnLoad(e);
        }

        /// <summary>
        /// When called off the UI thread, it calls itself again through Invoke and returns. The
        /// finally block restores the normal cursor even if clearing throws.
        /// </summary>
        public void ClearObjects()
        {
            if (InvokeRequired)
            {
                Invoke(new EmptyDelegate(ClearObjects));
                return;
            }
            try
            {
                this.Cursor = Cursors.WaitCursor;
                fastList.ClearObjects();

            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// obj must be a VisibleReaderConState, or the cast throws. Every row is scanned, and the
        /// last row with the same ReaderKey is the one removed. Other rows with that key stay, and
        /// a matched row whose key is null or empty is not removed.
        /// </summary>
        public void DelItem(object obj)
        {
            if (InvokeRequired)
            {
                AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(DelItem);
                this.Invoke(d, new object[] { obj });
                return;
            }


            VisibleReaderConState r = (VisibleReaderConState)obj;
            try
            {

                this.Cursor = Cursors.WaitCursor;
                VisibleReaderConState or = new VisibleReaderConState();
                foreach (VisibleReaderConState f in fastList.Objects)
                {
                    if (f.ReaderKey == r.ReaderKey)
                    {
                        or = f;
                    }
                }
                if (!String.IsNullOrEmpty(or.ReaderKey))
                    fastList.RemoveObject(or);

            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Replaces rows. A list argument removes every row whose key appears anywhere in the list,
        /// then adds the whole list. For keys A, A, B, all existing A and B rows go and three new
        /// rows are added. A single object replaces only the last row with its key. Unlike AddItem,
        /// no re-sort follows.
        /// </summary>
        public void ChangeItem(object obj)
        {
            if (InvokeRequired)
            {
                AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(ChangeItem);
                this.Invoke(d, new object[] { obj });
                return;
            }
            if (obj is List<VisibleReaderConState>)
            {
                List<VisibleReaderConState> r = (List<VisibleReaderConState>)obj;

                try
                {
                    
                    this.Cursor = Cursors.WaitCursor;
                    // Distinct keys of the incoming list, so each key is looked up once per
                    // existing row.
                    List<String> l = new List<string>();
                    foreach (VisibleReaderConState  v in r)
                    {
                        if (!l.Contains(v.ReaderKey))
                            l.Add(v.ReaderKey);
                    }
                    List<VisibleReaderConState> li = new List<VisibleReaderConState>();
                    foreach (VisibleReaderConState f in fastList.Objects)
                    {
                        if (l.Contains(f.ReaderKey)) 
                            li.Add(f);
                    }
                    // Old rows go before the new ones are added, so an entry never appears next to
                    // its outdated version.
                    fastList.RemoveObjects(li);

                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObjects(r);

                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                VisibleReaderConState r = (VisibleReaderConState)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    VisibleReaderConState or = new VisibleReaderConState();
                    foreach (VisibleReaderConState i in fastList.Objects)
                    {
                        if (i.ReaderKey == r.ReaderKey)
                        {
                            or = i;
                        }
                    }
                    if (!String.IsNullOrEmpty(or.ReaderKey))
                        fastList.RemoveObject(or);

                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObject(r);

                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }

        }

        /// <summary>
        /// Adds without checking keys, so an entry whose ReaderKey is already shown gets a second
        /// row. ChangeItem is the replacing path. A list argument is added in one call and sorted
        /// once.
        /// </summary>
        public void AddItem(object obj)
        {
            if (InvokeRequired)
            {
                AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(AddItem);
                this.Invoke(d, new object[] { obj });
                return;
            }
            if (obj is List<VisibleReaderConState>)
            {
                List<VisibleReaderConState> r = (List<VisibleReaderConState>)obj;

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObjects(r);
                    // Re-sorts so the added rows take their place in the current sort order.
                    // PerformSet sets name ascending as that order.
                    fastList.Sort();

                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                VisibleReaderConState r = (VisibleReaderConState)obj;

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObject(r);
                    fastList.Sort();

                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }

        }

        private void textBoxFilterData_TextChanged(object sender, EventArgs e)
        {
            TimedFilter(fastList, textBoxFilterData.Text,comboBox16.SelectedIndex);
        }

        /// <summary>
        /// Builds a filter from the text and match kind; matchKind is comboBox16's index. 0 or any
        /// unlisted value means "contains", 1 means "starts with" and 2 means a regular expression.
        /// For example, "usb" with index 1 keeps rows with a cell text beginning with "usb". Empty
        /// text leaves filter null, so the renderer and ModelFilter are cleared and all rows show
        /// again.
        /// </summary>
        private void TimedFilter(ObjectListView olv, string txt, int matchKind)
        {
            TextMatchFilter filter = null;
            if (!String.IsNullOrEmpty(txt))
            {
                switch (matchKind)
                {
                    case 0:
                    default:
                        // Text highlight and filter without any scanning
                        filter = TextMatchFilter.Contains(olv, txt);
                        break;
                    case 1:
                        // Text highlighting and Prefix filtering
                        filter = TextMatchFilter.Prefix(olv, txt);
                        break;
                    case 2:
                        // Text highlighting and Regex filtering
                        filter = TextMatchFilter.Regex(olv, txt);
                        break;
                }
            }

            // Setup the renderers to draw the highlighting.
            if (filter == null)
            {
                olv.DefaultRenderer = null;
            }
            else
            {
                olv.DefaultRenderer = new HighlightTextRenderer(filter);
            }

            // Column 0 may carry its own highlight renderer. It gets the same filter so its
            // highlighting matches the rows kept.
            HighlightTextRenderer r = olv.GetColumn(0).Renderer as HighlightTextRenderer;
            if (r != null)
                r.Filter = filter;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Setting ModelFilter to null removes filtering entirely.
            olv.ModelFilter = filter;

            sw.Stop();
        }

        /// <summary>
        /// Re-runs the filter with the current text so a new match kind takes effect at once.
        /// </summary>
        private void comboBox16_SelectedIndexChanged(object sender, EventArgs e)
        {
            textBoxFilterData_TextChanged(null, null);
        }

        /// <summary>
        /// Groups are switched only on Vista or later. BuildList is needed to redraw the list with
        /// or without group headers.
        /// </summary>
        private void checkBox20_CheckedChanged(object sender, EventArgs e)
        {
            if (ObjectListView.IsVistaOrLater || ObjectListView.IsWin7OrLater)
            {
                fastList.ShowGroups = checkBox20.Checked;
                fastList.BuildList();
            }
            else
            {
                MessageBox.Show("Sorry. Groups on virtual lists only works on Vista and later", "Info",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void comboBox10_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeView(fastList, (ComboBox) sender);
        }

        /// <summary>
        /// Combo indices 0 to 4 map to SmallIcon, LargeIcon, List, Tile and Details. Other indices
        /// leave the view unchanged. fastList is created with VirtualMode true, so picking Tile for
        /// it shows the first message and returns without changing the view.
        /// </summary>
        private void ChangeView(ObjectListView listview, ComboBox comboBox)
        {
            // Tile view is not supported in Virtual mode,
            // since the tiles are constructed from sub-items which live in the list view
            // not in our model objects
            if (comboBox.SelectedIndex == 3 && listview.VirtualMode)
            {
                MessageBox.Show("Sorry, Microsoft says that virtual lists can't use Tile view.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Also, Tile views can't show checkboxes
            else if (comboBox.SelectedIndex == 3 && listview.CheckBoxes)
            {
                MessageBox.Show("Microsoft says that Tile view can't have checkboxes, so CheckBoxes have been " +
                                "turned off on this list.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Checkboxes are turned off before switching to Tile, because the two cannot be
                // combined.
                listview.CheckBoxes = false;
            }

            switch (comboBox.SelectedIndex)
            {
                case 0:
                    listview.View = View.SmallIcon;
                    break;
                case 1:
                    listview.View = View.LargeIcon;
                    break;
                case 2:
                    listview.View = View.List;
                    break;
                case 3:
                    listview.View = View.Tile;
                    break;
                case 4:
                    listview.View = View.Details;
                    break;
            }
        }



        /// <summary>
        /// Serialises every column, hidden ones included, in AllColumns order and overwrites any
        /// earlier entry for this type. With six columns, the string holds six
        /// "index=visible:displayIndex:width;" entries.
        /// </summary>
        internal void SetPerformSet()
        {
            if (!IsLoaded) return;

            string formid = this.GetType().FullName;
            int i = 0;
            string saveString = "";
            foreach (OLVColumn f in fastList.AllColumns)
            {
                saveString = saveString + (i.ToString()) + "=" + (f.IsVisible ? "1" : "0") + ":" + (f.LastDisplayIndex.ToString()) + ":" + (f.Width.ToString()) + ";";
                i++;
            }
            ClientInternal.myUserSettings.StyleColums[formid] = saveString;

        }
        /// <summary>
        /// Uses the same format as SetPerformSet, so PerformSetList can read both strings.
        /// </summary>
        private void SaveInitUIStr()
        {
            int i = 0;
            string o = "";
            foreach (OLVColumn f in fastList.AllColumns)
            {
                o = o + (i.ToString()) + "=" + (f.IsVisible ? "1" : "0") + ":" + (f.LastDisplayIndex.ToString()) + ":" + (f.Width.ToString()) + ";";
                i++;
            }
            _initUi_List = o;
        }

        /// <summary>
        /// Restores only the columns; the sort set by PerformSet is left as it is.
        /// </summary>
        public void ResetUIToDefault()
        {
            PerformSetList(_initUi_List);
        }
        internal void PerformSet()
        {
            PerformSet(this.GetType().FullName);
            
        }

        /// <summary>
        /// Parses the layout string, and an empty string does nothing. A repeated index keeps its
        /// last entry. A non-numeric index throws, because that parse is outside the try. For
        /// example, "1=0:3:40;" hides AllColumns[1], puts it at display position 3 and makes it 40
        /// wide.
        /// </summary>
        internal void PerformSetList(string p)
        {
            if (p != "")
            {
                string[] ss = p.Split(';');
                Dictionary<int, string[]> save = new Dictionary<int, string[]>();
                foreach (string s in ss)
                {
                    if (s != "")
                    {

                        string[] data = s.Split('=');
                        // An entry without "=" leaves data[1] out of range and throws here.
                        save[Int32.Parse(data[0])] = data[1].Split(':');

                    }
                }
                foreach (int i in save.Keys)
                {
                    // A bad entry, such as an index past the column count or a non-numeric field,
                    // is skipped silently. Fields assigned before the failing one keep their new
                    // values.
                    try
                    {

                        fastList.AllColumns[i].IsVisible = (save[i][0] == "1"? true: false);
                        fastList.AllColumns[i].LastDisplayIndex = Int32.Parse(save[i][1]);
                        fastList.AllColumns[i].Width = Int32.Parse(save[i][2]);
                        
                    }
                    catch
                    {
                    }

                }
                // Column changes take effect only after the columns are rebuilt.
                fastList.RebuildColumns();
            }

        }
        /// <summary>
        /// Always sets name ascending as the primary sort, even when no layout is saved under key
        /// p. In that case the columns keep their current state.
        /// </summary>
        internal void PerformSet(string p)
        {
            fastList.PrimarySortColumn = sName;
            fastList.PrimarySortOrder = SortOrder.Ascending;

            if (ClientInternal.myUserSettings.StyleColums.ContainsKey(p))
            {
                PerformSetList(ClientInternal.myUserSettings.StyleColums[p]);

            }


        }


        /// <summary>
        /// Opens a separate frm_srcdata window for each selected row, titled "[READERCON] "
        /// followed by that row's ReaderKey.
        /// </summary>
        private void qmb_srcdata_Click(object sender, EventArgs e)
        {
            if (fastList.SelectedObjects.Count > 0)
            {

                foreach (object o in fastList.SelectedObjects)
                {
                    
                    VisibleReaderConState t  =(VisibleReaderConState) o;
                    frm_srcdata f = new frm_srcdata("[READERCON] " + t.ReaderKey, o, null, true,false);
                    f.Show();
                    f.Focus();
                }

            }

        }

        /// <summary>
        /// Only a click on an actual cell gets the menu. Its single item is hidden when no row is
        /// selected, so qmb_srcdata_Click always has something to show.
        /// </summary>
        private void fastList_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            if (e.RowIndex != -1 && e.ColumnIndex != -1)
            {
                if (fastList.SelectedObjects.Count > 0)
                {
                    qmb_srcdata.Visible = true;
                }
                else
                {
                    qmb_srcdata.Visible = false;
                }
                e.MenuStrip = this.ListStrip;
            }
        }

        /// <summary>
        /// Disposes the components container that owns ListStrip before the base control cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a filter bar docked at the top, a splitter that can collapse it, and
        /// the list filling the rest. Each column's AspectName names the model member it displays.
        /// The localized texts set here are set again in the constructor.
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
            this.sName = new nav.listv.OLVColumn();
            this.sType = new nav.listv.OLVColumn();
            this.sVersion = new nav.listv.OLVColumn();
            this.sCon = new nav.listv.OLVColumn();
            this.sPC = new nav.listv.OLVColumn();
            this.sOS = new nav.listv.OLVColumn();
            this.ListStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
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
            this.checkBox20.Location = new System.Drawing.Point(648, 6);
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
            this.fastList.AllColumns.Add(this.sName);
            this.fastList.AllColumns.Add(this.sType);
            this.fastList.AllColumns.Add(this.sVersion);
            this.fastList.AllColumns.Add(this.sCon);
            this.fastList.AllColumns.Add(this.sPC);
            this.fastList.AllColumns.Add(this.sOS);
            this.fastList.AllowColumnReorder = true;
            this.fastList.AllowDrop = true;
            this.fastList.AlternateRowBackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.fastList.BackgroundImageTiled = true;
            this.fastList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.fastList.CellEditEnterChangesRows = true;
            this.fastList.CellEditTabChangesRows = true;
            this.fastList.CheckBoxes = false;
            this.fastList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.sName,
            this.sType,
            this.sVersion,
            this.sCon,
            this.sPC,
            this.sOS});
            this.fastList.Cursor = System.Windows.Forms.Cursors.Default;
            this.fastList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
            this.fastList.FullRowSelect = true;
            this.fastList.GridLines = true;
            this.fastList.HideSelection = false;
            this.fastList.Location = new System.Drawing.Point(0, 0);
            this.fastList.Name = "fastList";
            this.fastList.OwnerDraw = true;
            this.fastList.SelectedColumnTint = System.Drawing.Color.FromArgb(35, 0, 255, 0);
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
            // sName
            // 
            this.sName.AspectName = "appname";
            this.sName.Text = T._("Name");
            this.sName.Width = 170;
            // 
            // sType
            // 
            this.sType.AspectName = "type";
            this.sType.Text = T._("Type");
            this.sType.Width = 40;
            // 
            // sVersion
            // 
            this.sVersion.AspectName = "appversion";
            this.sVersion.Text = T._("Version");
            this.sVersion.Width = 140;
            // 
            // sCon
            // 
            this.sCon.AspectName = "conview";
            this.sCon.Text = T._("Verbunden über");
            this.sCon.Width = 140;
            // 
            // sPC
            // 
            this.sPC.AspectName = "machinename";
            this.sPC.Text = T._("Computername");
            this.sPC.Width = 140;
            // 
            // sOS
            // 
            this.sOS.AspectName = "osversion";
            this.sOS.Text = T._("Betriebssystem");
            this.sOS.Width = 160;
            // 
            // ListStrip
            // 
            this.ListStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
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
            // CardReaderConnections
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PluginTabsPanel);
            this.Controls.Add(this.collapsibleSplitter1);
            this.Controls.Add(this.PluginListPanel);
            this.Name = "CardReaders";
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
