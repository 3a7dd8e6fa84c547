/*
 * A WinForms user control that lists card reader states as VisibleReaderState rows in a virtual
 * FastObjectListView, with a text filter bar, a right-click menu that opens a source data window
 * per selected row, and a column layout that can be saved and restored. Other code pushes updates
 * through AddItem, ChangeItem, DelItem and ClearObjects; each one re-runs itself on the UI thread
 * through Invoke and matches rows by ReaderKey. Column layout moves as a string of the form
 * "index=visible:displayIndex:width;". SaveInitUIStr keeps the designer layout at construction for
 * ResetUIToDefault. SetPerformSet writes the current layout into user settings, and PerformSet
 * reads it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using nav.listv;

namespace PelnoNex.UI
{
    /// <summary>
    /// Rows are VisibleReaderState objects. Every update method casts its argument to that type or
    /// to a list of it, so any other object type throws an InvalidCastException.
    /// </summary>
    public class CardReaders : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Set only in OnLoad. SetPerformSet checks it, so a layout is never stored before the
        /// control has loaded.
        /// </summary>
        private bool IsLoaded = false;

        private System.ComponentModel.IContainer components;
        private CollapsibleSplitter collapsibleSplitter1;
        private System.Windows.Forms.Panel PluginListPanel;
        private System.Windows.Forms.ComboBox comboBox10;
        private System.Windows.Forms.CheckBox checkBox20;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox16;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxFilterData;
        private System.Windows.Forms.Panel PluginTabsPanel;
        private FastObjectListView fastList;
        private System.Windows.Forms.ContextMenuStrip ListStrip;
        private System.Windows.Forms.ToolStripMenuItem qmb_srcdata;
        private OLVColumn sName;
        private OLVColumn sType;
        private OLVColumn sSerial;
        private OLVColumn sVendor;
        private OLVColumn sVersion;
        private OLVColumn sContactless;
        private OLVColumn sInstance;
        private OLVColumn sIsPresent;
        private OLVColumn sEquipmentType;
        private OLVColumn sCurrentReading;
        private OLVColumn sInfoName;
        private OLVColumn sInfoNumber;
        private OLVColumn sInfoProfil;
        private OLVColumn sGeneration;
        private OLVColumn sExpiryDate;
        private OLVColumn scurState;
        private OLVColumn scurAtr;

        internal string ConIndex { get; set; }

        public CardReaders()
        {
            // Must come first, because every control and column field used below is created here.
            InitializeComponent();

            ListHelper.InitListViewSelect(comboBox10);
            ListHelper.InitListSearchFilterSelect(comboBox16);

            checkBox20.Text = "&"+T._("Gruppen");

            label2.Text = T._("Anzeige:");
            label1.Text = T._("Filter:");

            fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
            sName.Text = T._("Name");
            sType.Text = T._("Type");
            sInstance.Text = T._("Verbunden über");
            scurAtr.Text = T._("ATR");
            scurState.Text = T._("Status");
            sSerial.Text = T._("SN");
            sVendor.Text = T._("Hersteller");
            sVersion.Text = T._("Version");
            sContactless.Text = T._("Kontaktlos");
            sIsPresent.Text = T._("Gesteckt");
            sEquipmentType.Text = T._("Art");
            sCurrentReading.Text = T._("Aktivität");
            sInfoName.Text = T._("Name");
            sInfoNumber.Text = T._("Nummer");
            sInfoProfil.Text = T._("Konfigurationsprofil");
            sGeneration.Text = T._("Generation");
            sExpiryDate.Text = T._("Gültig bis");
            qmb_srcdata.Text = T._("Quelldaten");

            ListHelper.InitLanguage(fastList);
            fastList.SmallImageList = ListHelper.glob_imglist_small;
            fastList.LargeImageList = ListHelper.glob_imglist_large;
            fastList.UseHotItem = false;
            
            // Image getters return indexes into the shared image lists set just above. These three
            // columns have an empty AspectName, so they show only an icon. A null row gets index
            // 9.
            sContactless.ImageGetter = delegate(object row)
            {
                if (row != null)
                {
                    return ((VisibleReaderState) row).Contactless ? 10 : 9;
                }
                return 9;
            };
            sIsPresent.ImageGetter = delegate(object row)
            {
                if (row != null)
                {
                    VisibleReaderState rowP = (VisibleReaderState)row;
                    // A present card gets index 12 when Cardstate is "cardinitfailed" and index 10
                    // otherwise. For example, IsPresent true with Cardstate "ready" gives 10, and
                    // IsPresent false gives 9.
                    if (rowP.IsPresent)
                    {
                        return rowP.Cardstate == "cardinitfailed" ? 12 : 10;
                    }
                    else
                    {
                        return 9;
                    }
                }
                else
                {
                    return 9;
                }
            };
            sCurrentReading.ImageGetter = delegate(object row)
            {
                if (row != null)
                {
                    return ((VisibleReaderState)row).CurrentReading ? 11 : 9;
                }
                return 9;
            };

            // Changing the selection from its unset state raises comboBox16_SelectedIndexChanged.
            // That applies the filter once with the empty text box, which leaves no model filter.
            comboBox16.SelectedIndex = 0;

            // Runs after InitializeComponent and before any PerformSet, so the snapshot holds the
            // designer widths and visibility as the reset baseline.
            SaveInitUIStr();
        }

        protected override void OnLoad(EventArgs e)
        {
            IsLoaded = true;
            base.OnLoad(e);
        }

        /// <summary>
        /// Invoke is synchronous, so a worker thread calling this waits until the UI thread has
        /// cleared the list.
        /// </summary>
        public void ClearObjects()
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new EmptyDelegate(ClearObjects));
                return;
            }
            try
            {
                this.Cursor = Cursors.WaitCursor;
                this.fastList.ClearObjects();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        public void DelItem(object obj)
        {
            if (this.InvokeRequired == true)
            {
                AddChangeDelItemInvoker cainv = new AddChangeDelItemInvoker(DelItem);
                this.Invoke(cainv, new object[] { obj });
                return;
            }
            // Only ReaderKey of the argument is used to find the row to delete.
            VisibleReaderState iobj = (VisibleReaderState)obj;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                // el starts as a fresh instance and is replaced by the last list object whose
                // ReaderKey matches. A removal happens only when the chosen object has a non-empty
                // ReaderKey, so a row whose key is empty is never deleted here.
                VisibleReaderState el = new VisibleReaderState();
                foreach (VisibleReaderState obck in fastList.Objects)
                {
                    if (obck.ReaderKey == iobj.ReaderKey)
                    {
                        el = obck;
                    }
                }
                if (!String.IsNullOrEmpty(el.ReaderKey))
                {
                    fastList.RemoveObject(el);
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Replaces rows by ReaderKey. For a list argument, every existing row whose key appears in
        /// the list is removed, and then the whole list is added. For example, rows A and B with
        /// input [A', C] end as B, A', C. For a single object, the last row with a matching key is
        /// removed and the object is added.
        /// </summary>
        public void ChangeItem(object obj)
        {
            if (this.InvokeRequired == true)
            {
                AddChangeDelItemInvoker cainv = new AddChangeDelItemInvoker(ChangeItem);
                this.Invoke(cainv, new object[] { obj });
                return;
            }
            if (obj is List<VisibleReaderState>)
            {
                List<VisibleReaderState> iobj = (List<VisibleReaderState>)obj;

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    List<string> reader = new List<string>();
                    foreach (VisibleReaderState st in iobj)
                    {
                        // Collects each key once. Contains is a linear scan, so the cost grows
                        // with the list sizes.
                        if (!reader.Contains(st.ReaderKey)) reader.Add(st.ReaderKey);
                    }
                    List<VisibleReaderState> remove = new List<VisibleReaderState>();
                    foreach (VisibleReaderState obck in fastList.Objects)
                    {
                        if (reader.Contains(obck.ReaderKey))
                        {
                            remove.Add(obck);
                        }
                    }
                    // Removal finishes before the add below, so a key in the input never ends up
                    // with both its old and new row.
                    fastList.RemoveObjects(remove);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObjects(iobj);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }


            }
            else
            {
                VisibleReaderState iobj = (VisibleReaderState)obj;

                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    // Same lookup as in DelItem: a matching row with an empty ReaderKey is left in
                    // place, and the new object is still added.
                    VisibleReaderState el = new VisibleReaderState();
                    foreach (VisibleReaderState obck in fastList.Objects)
                    {
                        if (obck.ReaderKey == iobj.ReaderKey)
                        {
                            el = obck;
                        }
                    }
                    if (!String.IsNullOrEmpty(el.ReaderKey))
                    {
                        fastList.RemoveObject(el);
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    fastList.AddObject(iobj);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

            }
        }

        /// <summary>
        /// Adds without checking ReaderKey, so adding an object whose key is already listed gives
        /// two rows. Sort then re-applies the list's current sort order.
        /// </summary>
        public void AddItem(object obj)
        {
            if (this.InvokeRequired == true)
            {
                AddChangeDelItemInvoker cainv = new AddChangeDelItemInvoker(AddItem);
                this.Invoke(cainv, new object[] { obj });
                return;
            }
            if (obj is List<VisibleReaderState>)
            {
                List<VisibleReaderState> iobj = (List<VisibleReaderState>)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    fastList.AddObjects(iobj);

                    fastList.Sort();
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                VisibleReaderState iobj = (VisibleReaderState)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObject(iobj);

                    fastList.Sort();
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

            }

        }


        /// <summary>
        /// matchKind is the comboBox16 index: 0 is contains, 1 is prefix, 2 is regex, and any other
        /// value falls back to contains. Empty or null text leaves filter null, which clears the
        /// model filter and the highlighting renderer.
        /// </summary>
        private static void TimedFilter(ObjectListView olv, String txt, Int32 matchKind)
        {
            TextMatchFilter filter = null;
            if (!String.IsNullOrEmpty(txt))
            {
                switch (matchKind)
                {
                    case 0:
                        filter = TextMatchFilter.Contains(olv, new string[] { txt });
                        break;
                    case 1:
                        filter = TextMatchFilter.Prefix(olv, new string[] { txt });
                        break;
                    case 2:
                        filter = TextMatchFilter.Regex(olv, new string[] { txt });
                        break;
                    default:
                        filter = TextMatchFilter.Contains(olv, new string[] { txt });
                        break;
                }
            }

            // Setup the filtering, including the highlighting of the matched substrings
            if (filter == null)
            {
                // A null DefaultRenderer drops the highlighting from the previous filter.
                olv.DefaultRenderer = null;
            }
            else
            {
                olv.DefaultRenderer = new HighlightTextRenderer(filter);
            }

            // Column 0 may carry its own renderer. If it is a HighlightTextRenderer, it gets the
            // same filter, so its highlighting matches the other cells.
            HighlightTextRenderer renderer = olv.GetColumn(0).Renderer as HighlightTextRenderer;
            if (renderer != null)
                renderer.Filter = filter;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Setting ModelFilter hides non-matching rows, because UseFiltering is enabled in the
            // designer.
            olv.ModelFilter = filter;

            sw.Stop();
        }

        private void textBoxFilterData_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, so each change of text rebuilds the filter.
            TimedFilter(fastList, textBoxFilterData.Text, comboBox16.SelectedIndex);
        }

        private void comboBox16_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-applies the current text with the newly chosen match kind.
            textBoxFilterData_TextChanged(null, null);
        }

        private void checkBox20_CheckedChanged(object sender, EventArgs e)
        {
            // Grouping is applied only on Vista or later. BuildList re-lays out the rows so
            // ShowGroups takes effect; otherwise a message is shown and nothing changes.
            if ((ObjectListView.IsVistaOrLater) || (ObjectListView.IsWin7OrLater))
            {
                fastList.ShowGroups = checkBox20.Checked;
                fastList.BuildList();
            }
            else
            {
                MessageBox.Show("Sorry. Groups on virtual lists only works on Vista and later", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void comboBox10_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeView(fastList, (ComboBox)sender);
        }

        /// <summary>
        /// comboBox10 indexes map to views in the order of its items. Index 3 (Tile) is refused on
        /// a virtual list. The designer sets VirtualMode to true on fastList, so picking Tile there
        /// ends at the message with the view unchanged.
        /// </summary>
        private void ChangeView(ObjectListView listview, ComboBox comboBox)
        {
            // The Microsoft documentation says that owner drawn tiles aren't supported -- they woren't kidding!
            if (comboBox.SelectedIndex == 3)
            {
                if (listview.VirtualMode)
                {
                    MessageBox.Show("Sorry, Microsoft says that virtual lists can't use Tile view.",
                                    "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Tile view cannot show check boxes, so they are switched off before the view
                // changes.
                if (listview.CheckBoxes)
                {
                    MessageBox.Show("Microsoft says that Tile view can't have checkboxes, so CheckBoxes have been turned off on this list.",
                                    "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    listview.CheckBoxes = false;
                }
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


        #region Save/Load List Settings
        /// <summary>
        /// Stores one entry per column in AllColumns order. For example, a visible sName at display
        /// position 0 with width 140 gives "0=1:0:140;". The key is the type's full name, so every
        /// CardReaders instance shares one stored layout.
        /// </summary>
        internal void SetPerformSet()
        {
            if (IsLoaded == false) return;
            string formkey = this.GetType().FullName;

            int i = 0;
            string str = "";
            foreach (OLVColumn col in fastList.AllColumns)
            {
                str += i.ToString() + "=" +
                    (col.IsVisible == true ? "1" : "0") + ":" +
                    col.LastDisplayIndex.ToString() + ":" +
                    col.Width.ToString() + ";";
                i++;
            }
            ClientInternal.myUserSettings.StyleColums[formkey] = str;
        }
        /// <summary>
        /// Holds the designer layout captured by SaveInitUIStr, in the same format as the stored
        /// settings.
        /// </summary>
        private string _initUi_List = "";
        private void SaveInitUIStr()
        {
            int i = 0;
            string str = "";
            foreach (OLVColumn col in fastList.AllColumns)
            {
                str += i.ToString() + "=" +
                    (col.IsVisible == true ? "1" : "0") + ":" +
                    col.LastDisplayIndex.ToString() + ":" +
                    col.Width.ToString() + ";";
                i++;
            }
            _initUi_List = str;
        }

        /// <summary>
        /// Re-applies the construction-time snapshot to the list only. The stored setting changes
        /// only when SetPerformSet next runs.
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
        /// Parses "index=visible:displayIndex:width;" entries. An empty string does nothing, and a
        /// later entry with the same index overrides an earlier one. An index part that is not a
        /// number, or a missing '=', throws out of this method. Errors within one column, such as
        /// an index beyond AllColumns or a missing field, are swallowed. Any assignments made
        /// before the error stay in effect.
        /// </summary>
        internal void PerformSetList(string p)
        {
            if (p != "")
            {
                string[] re = p.Split(';');
                Dictionary<int, string[]> test = new System.Collections.Generic.Dictionary<int, string[]>();
                foreach (string line in re)
                {
                    if (line != "")
                    {
                        string[] tmp = line.Split('=');
                        test[Int32.Parse(tmp[0])] = tmp[1].Split(':');
                    }
                }
                foreach (int i in test.Keys)
                {
                    try
                    {
                        fastList.AllColumns[i].IsVisible = test[i][0] == "1" ? true : false;
                        fastList.AllColumns[i].LastDisplayIndex = Int32.Parse(test[i][1]);
                        fastList.AllColumns[i].Width = Int32.Parse(test[i][2]);
                    }
                    catch
                    {
                    }
                }
                // Visibility, order and width changes are shown only after the columns are
                // rebuilt.
                fastList.RebuildColumns();
            }
        }

        internal void PerformSet(string p)
        {
            // The sort is always reset to Name ascending, even when no layout is stored under p.
            fastList.PrimarySortColumn = sName;
            fastList.PrimarySortOrder = SortOrder.Ascending;

            if (ClientInternal.myUserSettings.StyleColums.ContainsKey(p))
            {
                PerformSetList(ClientInternal.myUserSettings.StyleColums[p]);
            }
        }
        #endregion

        /// <summary>
        /// Opens one separate window for each selected row, each titled "[READER] " plus the row's
        /// Name.
        /// </summary>
        private void qmb_srcdata_Click(object sender, EventArgs e)
        {
            if (this.fastList.SelectedObjects.Count > 0)
            {
                foreach (object obj in this.fastList.SelectedObjects)
                {
                    VisibleReaderState obj2 = (VisibleReaderState)obj;
                    frm_srcdata ist = new frm_srcdata("[READER] " + obj2.Name, obj, null, true, false);
                    ist.Show();
                    ist.Focus();
                }
            }
        }
        /// <summary>
        /// The menu is attached only for clicks on a real cell. Header and empty-area clicks have
        /// index -1, so they leave MenuStrip unset. The source data item is hidden while nothing is
        /// selected.
        /// </summary>
        private void fastList_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            if ((e.RowIndex != -1) && (e.ColumnIndex != -1))
            {
                if (this.fastList.SelectedObjects.Count > 0)
                {
                    this.qmb_srcdata.Visible = true;
                }
                else
                {
                    this.qmb_srcdata.Visible = false;
                }
                e.MenuStrip = this.ListStrip;
            }
        }

        /// <summary>
        /// components owns ListStrip, because ListStrip was created with this.components, so
        /// disposing it releases the menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of AllColumns.Add below sets the indexes used in the layout strings.
        /// Reordering, inserting or removing a column would apply stored layouts to the wrong
        /// columns. Controls are added fill-docked first, so the top-docked panel and splitter take
        /// their space before PluginTabsPanel fills the rest.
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
            this.fastList = new FastObjectListView();
            this.sName = new OLVColumn();
            this.sInstance = new OLVColumn();
            this.sType = new OLVColumn();
            this.sSerial = new OLVColumn();
            this.sVendor = new OLVColumn();
            this.sVersion = new OLVColumn();
            this.sContactless = new OLVColumn();
            this.sIsPresent = new OLVColumn();
            this.sEquipmentType = new OLVColumn();
            this.sCurrentReading = new OLVColumn();
            this.sInfoName = new OLVColumn();
            this.sInfoProfil = new OLVColumn();
            this.scurState = new OLVColumn();
            this.scurAtr = new OLVColumn();
            this.sGeneration = new OLVColumn();
            this.sInfoNumber = new OLVColumn();
            this.sExpiryDate = new OLVColumn();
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
            this.fastList.AllColumns.Add(this.sInstance);
            this.fastList.AllColumns.Add(this.sType);
            this.fastList.AllColumns.Add(this.sSerial);
            this.fastList.AllColumns.Add(this.sVendor);
            this.fastList.AllColumns.Add(this.sVersion);
            this.fastList.AllColumns.Add(this.sContactless);
            this.fastList.AllColumns.Add(this.sIsPresent);
            this.fastList.AllColumns.Add(this.sEquipmentType);
            this.fastList.AllColumns.Add(this.sCurrentReading);
            this.fastList.AllColumns.Add(this.sInfoProfil);
            this.fastList.AllColumns.Add(this.sGeneration);
            this.fastList.AllColumns.Add(this.sInfoName);
            this.fastList.AllColumns.Add(this.sInfoNumber);
            this.fastList.AllColumns.Add(this.sExpiryDate);
            this.fastList.AllColumns.Add(this.scurState);
            this.fastList.AllColumns.Add(this.scurAtr);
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
            this.sInstance,
            this.sType,
            this.sSerial,
            this.sVendor,
            this.sVersion,
            this.sContactless,
            this.sIsPresent,
            this.sEquipmentType,
            this.sCurrentReading,
            this.sInfoProfil,
            this.sGeneration,
            this.sInfoName,
            this.sInfoNumber,
            this.sExpiryDate,
            this.scurState,
            this.scurAtr});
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
            this.fastList.CellRightClick += new System.EventHandler<CellRightClickEventArgs>(this.fastList_CellRightClick);
            // 
            // sName
            // 
            this.sName.AspectName = "Name";
            this.sName.Text = T._("Name");
            this.sName.Width = 140;
            // 
            // sType
            // 
            this.sType.AspectName = "Type";
            this.sType.Text = T._("Type");
            this.sType.Width = 140;
            // 
            // sInstance
            // 
            this.sInstance.AspectName = "Instance";
            this.sInstance.Text = T._("Verbunden über");
            this.sInstance.Width = 100;
            // 
            // scurAtr
            // 
            this.scurAtr.AspectName = "CurrentAtr";
            this.scurAtr.Text = T._("ATR");
            this.scurAtr.Width = 140;
            // 
            // scurState
            // 
            this.scurState.AspectName = "Cardstate";
            this.scurState.Text = T._("Status");
            this.scurState.Width = 50;
            // 
            // sSerial
            // 
            this.sSerial.AspectName = "Serial";
            this.sSerial.Text = T._("SN");
            this.sSerial.Width = 140;
            // 
            // sVendor
            // 
            this.sVendor.AspectName = "Vendor";
            this.sVendor.Text = T._("Hersteller");
            this.sVendor.Width = 140;
            // 
            // sVersion
            // 
            this.sVersion.AspectName = "Version";
            this.sVersion.Text = T._("Version");
            this.sVersion.Width = 140;
            // 
            // sContactless
            // 
            this.sContactless.AspectName = "";
            this.sContactless.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sContactless.IsEditable = false;
            this.sContactless.Text = T._("Kontaktlos");
            this.sContactless.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sContactless.Width = 79;
            // 
            // sIsPresent
            // 
            this.sIsPresent.AspectName = "";
            this.sIsPresent.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sIsPresent.IsEditable = false;
            this.sIsPresent.Text = T._("Gesteckt");
            this.sIsPresent.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sIsPresent.Width = 79;
            // 
            // sEquipmentType
            // 
            this.sEquipmentType.AspectName = "EquipmentType";
            this.sEquipmentType.Text = T._("Art");
            this.sEquipmentType.Width = 140;
            // 
            // sCurrentReading
            // 
            this.sCurrentReading.AspectName = "";
            this.sCurrentReading.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sCurrentReading.IsEditable = false;
            this.sCurrentReading.Text = T._("Aktivität");
            this.sCurrentReading.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sCurrentReading.Width = 79;
            // 
            // sInfoName
            // 
            this.sInfoName.AspectName = "InfoName";
            this.sInfoName.Text = T._("Name");
            this.sInfoName.Width = 140;
            // 
            // sInfoProfil
            // 
            this.sInfoProfil.AspectName = "InfoProfil";
            this.sInfoProfil.Text = T._("Konfigurationsprofil");
            this.sInfoProfil.Width = 140;
            // 
            // sGeneration
            // 
            this.sGeneration.AspectName = "Generation";
            this.sGeneration.Text = T._("Generation");
            this.sGeneration.Width = 140;
            // 
            // sInfoNumber
            // 
            this.sInfoNumber.AspectName = "InfoNumber";
            this.sInfoNumber.Text = T._("Nummer");
            this.sInfoNumber.Width = 140;
            // 
            // sExpiryDate
            // 
            this.sExpiryDate.AspectName = "ExpiryDate";
            this.sExpiryDate.Text = T._("Gültig bis");
            this.sExpiryDate.Width = 140;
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
            // CardReaders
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
