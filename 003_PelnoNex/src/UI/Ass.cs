/*
 * Shows Assistant records in a virtual FastObjectListView with a text filter, status images on two
 * date columns and a right-click menu. AddItem, ChangeItem, DelItem and ClearObjects can be called
 * from any thread: each first marshals itself onto the UI thread with Invoke, then edits the
 * list's objects, matching rows by Id. The filter text and the chosen match mode together build a
 * TextMatchFilter, which is used both as the model filter and by the highlighting renderer. Column
 * layout is turned into a string and stored in ClientInternal.myUserSettings.StyleColums under the
 * control's full type name, then read back by PerformSet. A layout captured in the constructor
 * lets ResetUIToDefault restore the starting layout.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Windows.Forms;

using nav.listv;
using FenveNor.Tacho.NCommands;

namespace PelnoNex.UI
{
    public partial class Ass : UserControl
    {
        /// <summary>
        /// Column layout captured by SaveInitUIStr at the end of the constructor, in the same
        /// "index=visible:displayIndex:width;" form used for the stored user settings;
        /// ResetUIToDefault applies it again.
        /// </summary>
        String _initUi_List = "";

        public Ass()
        {
            InitializeComponent();
            ListHelper.InitListViewSelect(comboBox10);
            ListHelper.InitListSearchFilterSelect(comboBox16);

            // Captions are set once more through T._ after InitializeComponent, so they hold
            // whatever T._ returns at construction time.
            qmb_srcdata.Text = T._("Quelldaten");
            checkBox20.Text = "&" + T._("Gruppen");
            label2.Text = T._("Anzeige:");
            label1.Text = T._("Filter:");            
            fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
            sNAME.Text = T._("Name");
            sCHASSISNUMBER.Text = T._("Fahrerkarte");
            sLASTREAD.Text = T._("Letzte Archvierung");
            sNEXTREAD.Text = T._("Nächste Archvierung");
            cardExpiryDate.Text = T._("Gültig bis");
            Birthday.Text = T._("Geburtstag");
            Since.Text = T._("Seit");
            sPos.Text = T._("Position im Unternehmen");
            sDriverLicense.Text = T._("Führerschein");
            sDriverLicenseTag.Text = T._("Führerscheintag");
            aDriverLicenseTagLastRead.Text = T._("Letzte Prüfung");
            
            lDELITEM.Text = T._("Auswahl Löschen");

            ListHelper.InitLanguage(this.fastList);
            fastList.SmallImageList = ListHelper.glob_imglist_small;
            fastList.LargeImageList = ListHelper.glob_imglist_large;
            // Turns off the hot-item tracking that the designer turned on.
            fastList.UseHotItem = false;

            // Picks an index into the list's image list from how many days are left before the
            // card expires, counted from today's midnight. For example, an expiry 30 days away
            // gives TotalDays 30: that is not below 28 but is below 84, so the index is 11. A past
            // date gives a negative value and so 12.
            this.cardExpiryDate.ImageGetter = delegate(object row)
            {
                if (row != null)
                {
                    Assistant a = (Assistant)row;
                    // Only rows whose Number passes NavValidate.IsDriverCard and whose
                    // ShouldSerializecardExpiryDate returns true get a graded image; a null row or
                    // any other row falls through to 9.
                    if (NavValidate.IsDriverCard(a.Number) && a.ShouldSerializecardExpiryDate())
                    {
                        TimeSpan t = a.cardExpiryDate.Subtract(DateTime.Now.Date);
                        if (t.TotalDays < 28)
                        {
                            return 12;
                        }
                        else if (t.TotalDays < 84)
                        {
                            return 11;
                        }
                        else
                        {
                            return 10;
                        }
                    }
                }
                return 9;
            };

            // Uses the same grading as the expiry column but with tighter limits of 5 and 10 days.
            // For example, a NextRead 7 days ahead returns 11, and one 3 days ahead or already
            // past returns 12.
            this.sNEXTREAD.ImageGetter = delegate(object row)
            {
                if (row != null)
                {
                    Assistant a = (Assistant)row;
                    if (NavValidate.IsDriverCard(a.Number) && a.ShouldSerializeNextRead())
                    {
                        TimeSpan t = a.NextRead.Subtract(DateTime.Now.Date);
                        if (t.TotalDays < 5)
                        {
                            return 12;
                        }
                        else if (t.TotalDays < 10)
                        {
                            return 11;
                        }
                        else
                        {
                            return 10;
                        }
                    }
                    else
                    {
                        return 9;
                    }
                }

                return 9;
            };
            // Starts the filter in "contains" mode; setting SelectedIndex fires
            // comboBox16_SelectedIndexChanged, which runs the filter with the still-empty text and
            // so clears any filter.
            comboBox16.SelectedIndex = 0;
            // Must run after every column setting above so that the captured default reflects the
            // finished startup layout.
            SaveInitUIStr();
        }

        /// <summary>
        /// Called from a non-UI thread, it re-enters itself on the UI thread through a synchronous
        /// Invoke and returns; the caller blocks until the removal is done.
        /// </summary>
        public void DelItem(object obj)
        {
            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker del = new AddChangeDelItemInvoker(DelItem);
                this.Invoke(del, new object[] { obj });
                return;
            }

            Assistant a = (Assistant)obj;
            try
            {
                this.Cursor = Cursors.WaitCursor;

                Assistant b = new Assistant();
                // Scans every object and keeps the last row whose Id equals the given one in b.
                // Removal happens only when b.Id is above zero, so an Id of 0 never removes a row.
                foreach (Assistant a1 in fastList.Objects)
                {
                    if (a1.Id == a.Id)
                    {
                        b = a1;
                    }
                }
                if (b.Id > 0)
                {
                    fastList.RemoveObject(b);
                }
            }
            finally
            {
                // The finally block restores the default cursor even if the cast or the removal
                // throws.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Replaces rows by Id instead of editing them in place: matching rows are removed, then
        /// the given objects are added. Unlike AddItem, this method does not re-sort, so replaced
        /// rows keep whatever order the list gives newly added objects.
        /// </summary>
        public void ChangeItem(object obj)
        {
            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker del = new AddChangeDelItemInvoker(ChangeItem);
                this.Invoke(del, new object[] { obj });
                return;
            }

            // Handles a batch in one pass. It gathers the distinct Ids of the incoming list,
            // collects every current row with one of those Ids, removes them all with one call,
            // and then adds the whole incoming list. For example, incoming Ids {3,3,7} become
            // ds={3,7}, and every shown row with Id 3 or 7 is replaced.
            if (obj is List<Assistant>)
            {
                List<Assistant> objs = (List<Assistant>)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    List<uint> ds = new List<uint>();
                    foreach (Assistant a1 in objs)
                    {
                        if (!ds.Contains(a1.Id))
                        {
                            ds.Add(a1.Id);
                        }
                    }
                    List<Assistant> alt = new List<Assistant>();
                    foreach (Assistant a2 in fastList.Objects)
                    {
                        if (ds.Contains(a2.Id))
                        {
                            alt.Add(a2);
                        }
                    }
                    fastList.RemoveObjects(alt);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObjects(objs);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
                return;
            }

            // Any obj that is not a List<Assistant> is cast to Assistant, so other types throw
            // InvalidCastException here.
            Assistant a = (Assistant)obj;
            try
            {
                this.Cursor = Cursors.WaitCursor;
                Assistant b = new Assistant();
                foreach (Assistant a1 in fastList.Objects)
                {
                    if (a1.Id == a.Id )
                    {
                        b = a1;
                    }
                }
                if (b.Id > 0)
                {
                    fastList.RemoveObject(b);
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
            try
            {
                this.Cursor = Cursors.WaitCursor;
                fastList.AddObject(a);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Adds without checking for duplicate Ids, so an Assistant already shown appears twice;
        /// ChangeItem is the path that replaces rows.
        /// </summary>
        public void AddItem(object obj)
        {
            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker del = new AddChangeDelItemInvoker(AddItem);
                this.Invoke(del, new object[] { obj });
                return;
            }

            if (obj is List<Assistant>)
            {
                List<Assistant> objs = (List<Assistant>)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObjects(objs);
                    // Re-sorts after adding so new rows follow the current sort column, which
                    // PerformSet sets to Name, ascending.
                    fastList.Sort();
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                Assistant a = (Assistant)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObject(a);
                    fastList.Sort();
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Uses the same Invoke marshalling as the item methods, through an EmptyDelegate, because
        /// it takes no argument.
        /// </summary>
        public void ClearObjects()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EmptyDelegate(ClearObjects));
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

        #region Filter

        /// <summary>
        /// Reruns the filter on every keystroke, using the current match mode from comboBox16.
        /// </summary>
        private void textBoxFilterData_TextChanged(object sender, EventArgs e)
        {
            TimedFilter(this.fastList, textBoxFilterData.Text, comboBox16.SelectedIndex);
        }

        /// <summary>
        /// matchKind follows comboBox16's item order: 0 is contains, 1 is prefix, 2 is regex. Any
        /// other value, including -1 when nothing is selected, falls back to contains. Empty or
        /// null text leaves filter null, which clears both the highlighting and the model filter.
        /// </summary>
        private void TimedFilter(ObjectListView olv, String txt, int matchKind)
        {
            TextMatchFilter filter = null;
            if (!String.IsNullOrEmpty(txt))
            {
                switch (matchKind)
                {
                    case 0:
                        filter = TextMatchFilter.Contains(olv, txt);
                        break;
                    case 1:
                        filter = TextMatchFilter.Prefix(olv, txt);
                        break;
                    case 2:
                        filter = TextMatchFilter.Regex(olv, txt);
                        break;
                    default:
                        filter = TextMatchFilter.Contains(olv, txt);
                        break;
                }
            }

            // Setup a default renderer to draw the filter matches
            if (filter == null)
                olv.DefaultRenderer = null;
            else
                olv.DefaultRenderer = new HighlightTextRenderer(filter);

            // Some lists have multiple renderers, so setup them up, too.
            HighlightTextRenderer highlightingRenderer = olv.GetColumn(0).Renderer as HighlightTextRenderer;
            // The cast with "as" gives null when column 0 has no HighlightTextRenderer, and the
            // check skips that case.
            if (highlightingRenderer != null)
                highlightingRenderer.Filter = filter;

            Stopwatch sw = Stopwatch.StartNew();
            // Setting ModelFilter re-evaluates the shown rows; a null filter shows all objects
            // again.
            olv.ModelFilter = filter;
            sw.Stop();
        }

        #endregion

        #region CheckBox & View
        /// <summary>
        /// Changing the match mode does not change the text, so the filter is rebuilt directly
        /// through the text-changed handler.
        /// </summary>
        private void comboBox16_SelectedIndexChanged(object sender, EventArgs e)
        {
            textBoxFilterData_TextChanged(null, null);
        }
        private void checkBox20_CheckedChanged(object sender, EventArgs e)
        {
            // Grouping is only switched on these Windows versions; BuildList is needed so the
            // current objects are regrouped at once.
            if (ObjectListView.IsVistaOrLater || ObjectListView.IsWin7OrLater)
            {
                fastList.ShowGroups = checkBox20.Checked;
                fastList.BuildList();
            }
            else
            {
                MessageBox.Show("Sorry. Groups on virtual lists only works on Vista and later", "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        private void comboBox10_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeView(fastList, (ComboBox)sender);
        }
        /// <summary>
        /// Maps comboBox10's item order to a View: 0 small icons, 1 large icons, 2 list, 3 tile, 4
        /// details. Any other index leaves the view unchanged.
        /// </summary>
        private void ChangeView(ObjectListView listview, ComboBox comboBox)
        {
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
                    // fastList is created with VirtualMode on, so this branch shows the message
                    // and keeps the current view unless VirtualMode is changed.
                    if (listview.VirtualMode)
                    {
                        MessageBox.Show("Sorry, Microsoft says that virtual lists can't use Tile view.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    if (listview.CheckBoxes)
                    {
                        MessageBox.Show("Microsoft says that Tile view can't have checkboxes, so CheckBoxes have been turned off on this list.",
                            "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        listview.CheckBoxes = false;
                    }
                    listview.View = View.Tile;
                    break;
                case 4:
                    listview.View = View.Details;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region UserSetting

        /// <summary>
        /// Set by OnLoad; SetPerformSet writes nothing before this is true, so a layout from before
        /// the control loads never overwrites the stored settings.
        /// </summary>
        bool IsLoaded = false;
        protected override void OnLoad(EventArgs e)
        {
            IsLoaded = true;            
            base.OnLoad(e);
        }

        /// <summary>
        /// Saves each column in AllColumns order as "index=visible:displayIndex:width;". For
        /// example, a visible first column at display position 0 and width 66 gives "0=1:0:66;".
        /// The key is the control's full type name.
        /// </summary>
        internal void SetPerformSet()
        {
            if (!IsLoaded)
                return;

            String k = this.GetType().FullName;

            int i = 0;
            String value = "";
            foreach (OLVColumn btn_now in fastList.AllColumns)
            {
                value += i + "=" + (btn_now.IsVisible ? "1" : "0") +
                        ":" + btn_now.LastDisplayIndex + ":" + btn_now.Width + ";";
                i++;
            }

            ClientInternal.myUserSettings.StyleColums[k] = value;

        }
        private void SaveInitUIStr()
        {
            int i = 0;
            String value = "";
            foreach (OLVColumn btn_now in fastList.AllColumns)
            {
                value += i + "=" + (btn_now.IsVisible ? "1" : "0") +
                        ":" + btn_now.LastDisplayIndex + ":" + btn_now.Width + ";";
                i++;
            }

            _initUi_List = value;

        }

        public void ResetUIToDefault()
        {
            PerformSetList(_initUi_List);
        }
        internal void PerformSet()
        {
            PerformSet(this.GetType().FullName);
        }

        /// <summary>
        /// Parses the string made by SetPerformSet or SaveInitUIStr; an empty string changes
        /// nothing. A later entry with the same index replaces an earlier one. A key or a missing
        /// '=' that cannot be parsed throws out of this method. A per-column failure, such as an
        /// out-of-range index or a bad number, is swallowed, leaving that column with the settings
        /// applied before the failure. RebuildColumns makes the changes visible.
        /// </summary>
        internal void PerformSetList(String p)
        {
            if (p != "")
            {
                String[] values = p.Split(';');
                Dictionary<int, String[]> sd = new Dictionary<int, String[]>();
                foreach (String s in values)
                {
                    if (s != "")
                    {
                        String[] vs = s.Split('=');
                        sd[int.Parse(vs[0])] = vs[1].Split(':');
                    }
                }

                foreach (int key in sd.Keys)
                {
                    try
                    {
                        fastList.AllColumns[key].IsVisible = sd[key][0] == "1" ? true : false;
                        fastList.AllColumns[key].LastDisplayIndex =  int.Parse(sd[key][1]);
                        fastList.AllColumns[key].Width = int.Parse(sd[key][2]);
                    }
                    catch { }
                }
                fastList.RebuildColumns();
            }
        }

        /// <summary>
        /// Always resets the primary sort to Name, ascending. It then applies a saved layout only
        /// if one exists under key p; without one, the current columns stay as they are.
        /// </summary>
        internal void PerformSet(String p)
        {
            fastList.PrimarySortColumn = sNAME;
            fastList.PrimarySortOrder = SortOrder.Ascending;

            if (ClientInternal.myUserSettings.StyleColums.ContainsKey(p))
            {
                PerformSetList(ClientInternal.myUserSettings.StyleColums[p]);
            }
        }
        #endregion
        #region Aktionen
        private void qmb_srcdata_Click(object sender, EventArgs e)
        {
            // Opens a separate frm_srcdata window for each selected row, with the row's Name after
            // the "[MA] " prefix in the first argument.
            if (fastList.SelectedObjects.Count > 0)
            {
                foreach (Object obj in fastList.SelectedObjects)
                {
                    Assistant a1 = (Assistant)obj;
                    frm_srcdata f = new frm_srcdata("[MA] " + a1.Name, obj, null, true, false);
                    f.Show();
                    f.Focus();
                }
            }
        }
        #endregion

        private void fastList_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            // A row or column index of -1 means the click was not on a cell, and then no menu is
            // assigned. The source-data entry and its separator are shown only when there is a
            // selection.
            if (e.RowIndex != -1 && e.ColumnIndex != -1)
            {
                if (fastList.SelectedObjects.Count > 0)
                {
                    qmb_srcdata_tren.Visible = true;
                    qmb_srcdata.Visible = true;
                }
                else
                {
                    qmb_srcdata_tren.Visible = false;
                    qmb_srcdata.Visible = false;
                }
                e.MenuStrip = ListStrip;
            }
        }
    }
}
