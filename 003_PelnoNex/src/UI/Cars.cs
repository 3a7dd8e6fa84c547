/*
 * Shows vehicles in a virtual object list, keeps that list in step with add, change and delete
 * notifications, and lets the user request remote downloads for the selected vehicles. The
 * constructor sets the captions, installs image getters that pick status icons from the shared
 * image lists, and stores a snapshot of the initial column layout. AddItem, ChangeItem and DelItem
 * move onto the UI thread and insert only vehicles that have the "tacho.digital" feature. Each
 * context-menu choice builds a VehicleDownloadRequest, sends it as an event and disables the
 * control until OnIntercomCommandAcknowledgmentEvent receives an acknowledgment for the same
 * command. Column visibility, order and width are written to and read from user settings under the
 * type's full name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;

using FenveNor;
using FenveNor.Tacho.Commands;
using FenveNor.Tacho.NCommands;

using Ionic.Zip;

using nav.DDD;

using nav.listv;

namespace PelnoNex.UI
{
    public partial class Cars : UserControl
    {

        /// <summary>
        /// Sets up the control: localized captions, image getters, the filter mode and the default
        /// layout snapshot. SaveInitUIStr runs last so the snapshot holds the finished designer
        /// layout.
        /// </summary>
        public Cars()
        {
            // The captions set below repeat what InitializeComponent already set, and each one is
            // translated again through T._ after the designer has run.
            InitializeComponent();

            // Init list
            ListHelper.InitListViewSelect(comboBox10);

            // Fills comboBox16 with the match modes. Its index order must stay Contains, Prefix,
            // Regex, because TimedFilter switches on that index.
            ListHelper.InitListSearchFilterSelect(comboBox16);

            // The group checkbox, the display-mode combo and their label are created with Visible
            // set to false, so these captions only matter if those controls are shown.
            checkBox20.Text = "&" + T._("Gruppen");


            label2.Text = T._("Anzeige:");
            label1.Text = T._("Filter:");

            //Initialize the ObjectListView
            fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");

            sNAME.Text = T._("Kennzeichen");

            sCHASSISNUMBER.Text = T._("Fahrgestell Nr.");

            sONLINETACHO.Text = T._("Tacho Online");

            sLASTREAD.Text = T._("Letzte Archvierung");
            sIGN.Text = T._("Zündung");

            sDRI.Text = T._("Fahrer");

            sCDRI.Text = T._("Beifahrer");

            sNEXTREAD.Text = T._("Nächste Archvierung");

            sTACHO.Text = T._("Letzte Tachoanmeldung");
            sTACHODOWN.Text = T._("Letzter Tachodownload");



            // Context menu items
            iReadoutCar.Text = T._("Auslesen");
            fahrzeugToolStripMenuItem.Text = T._("Fahrzeug") ;
            rrout_vehicle.Text = T._("nur Fahrzeug");
            rrout_vehicle_driver.Text = T._("+ Fahrer");
            rrout_vehicle_dricodriver.Text = T._("+ Fahrer + Beifahrer");
            rrout_vehicle_spd_driver.Text = T._("+ Fahrer + Geschwindigkeitsdaten");
            rrout_vehicle_spd_dricodriver.Text = T._("+ Fahrer + Beifahrer + Geschwindigkeitsdaten");
            rrout_vehicle_codriver.Text = T._("+ Beifahrer");
            rrout_vehicle_spd_codriver.Text = T._("+ Beifahrer + Geschwindigkeitsdaten");
            rrout_vehicle_spd.Text = T._("+ Geschwindigkeitsdaten");
                
            rrout_driver.Text = T._("Fahrer");
            rrout_codriver.Text = T._("Beifahrer");
            rrout_dricodriver.Text = T._("Fahrer + Beifahrer");

            qmb_srcdata.Text = T._("Quelldaten");

            // The image getters below return indexes into these shared lists, so the icon numbers
            // depend on how glob_imglist_small and glob_imglist_large are ordered.
            ListHelper.InitLanguage(fastList);
            fastList.SmallImageList = ListHelper.glob_imglist_small;
            fastList.LargeImageList = ListHelper.glob_imglist_large;
            // This overrides the designer's UseHotItem = true, so the row under the mouse is not
            // highlighted.
            fastList.UseHotItem = false;

            // The "next archiving" icon depends on how many days remain. Vehicles without the
            // digital feature, and null rows, get the grey index 9.
            sNEXTREAD.ImageGetter = delegate (object row)
            {
                if (row != null)
                {
                    FenveNor.Tacho.NCommands.Vehicle v = (FenveNor.Tacho.NCommands.Vehicle)row;
                    if (v.Checkfeature("tacho.digital"))
                    {
                        // The remaining time is measured from today's midnight, and NextRead's
                        // time of day counts too. For example, a NextRead 9 days ahead at noon
                        // gives 9.5 days, which is below 10 and therefore red. A date already in
                        // the past gives a negative value and is red as well.
                        TimeSpan diff = v.NextRead - DateTime.Now.Date;
                        // With the limits 10 and 20, a NextRead 15 days away returns 11 and one 25
                        // days away returns 10.
                        if (diff.TotalDays < 10)
                        {
                            return 12; // red
                        }
                        else if (diff.TotalDays < 20)
                        {
                            return 11; // yellow
                        }
                        else
                        {
                            return 10; // green
                        }
                    }
                }

                return 9; // grey
            };

            // The driver icon is shown only when DriverNumber passes IsDriverCard. Index 0 is used
            // when the "driver.warn" state is set, index 1 otherwise, and index 9 when there is no
            // valid card.
            sDRI.ImageGetter = delegate (object row)
            {
                if (row != null)
                {
                    FenveNor.Tacho.NCommands.Vehicle c = (FenveNor.Tacho.NCommands.Vehicle)row;
                    if (NavValidate.IsDriverCard(c.DriverNumber))
                    {
                        if (c.Checkstate("driver.warn"))
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                }

                return 9;
            };

            // The co-driver icon follows the same rule as the driver icon, using CoDriverNumber
            // and the "codriver.warn" state.
            sCDRI.ImageGetter = delegate (object row)
            {
                if (row != null)
                {
                    FenveNor.Tacho.NCommands.Vehicle c = (FenveNor.Tacho.NCommands.Vehicle)row;
                    if (NavValidate.IsDriverCard(c.CoDriverNumber))
                    {
                        if (c.Checkstate("codriver.warn"))
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                }

                return 9;
            };


            // This column has an empty AspectName, so its cell is only the icon: index 1 when a
            // later remote download is possible, grey 9 otherwise.
            sONLINETACHO.ImageGetter = delegate (object row)
            {
                if (row != null)
                {
                    FenveNor.Tacho.NCommands.Vehicle v = (FenveNor.Tacho.NCommands.Vehicle)row;
                    if (v.CanLaterRemoteDownload())
                    {
                        return 1;
                    }
                    else
                    {
                        return 9;
                    }
                }

                return 9;
            };


            // Ignition column, which also shows an icon only: index 10 when the "ignition" state
            // is set, index 9 otherwise.
            sIGN.ImageGetter = delegate (object row)
            {
                if (row != null)
                {
                    FenveNor.Tacho.NCommands.Vehicle v = (FenveNor.Tacho.NCommands.Vehicle)row;
                    if (v.Checkstate("ignition"))
                    {
                        return 10;
                    }
                    else
                    {
                        return 9;
                    }
                }

                return 9;
            };


            // SelectedIndexChanged is already wired at this point. Setting the index therefore
            // runs the filter once with the still-empty text, which leaves the list unfiltered.
            comboBox16.SelectedIndex = 0;

            // This runs after all column setup, so ResetUIToDefault can later restore exactly this
            // layout.
            SaveInitUIStr();


            
        }

        /// <summary>
        /// Holds the default column layout string captured by SaveInitUIStr, in the same format
        /// that SetPerformSet writes.
        /// </summary>
        string _initUi_List = "";

        /// <summary>
        /// Becomes true only in OnLoad. Until then SetPerformSet does nothing, so a layout is never
        /// stored from a control that has not been loaded.
        /// </summary>
        bool IsLoaded = false;
        protected override void OnLoad(EventArgs e)
        {
            IsLoaded = true;

            base.OnLoad(e);
        }




        /// <summary>
        /// Removes every row. A call from another thread is passed to the UI thread with Invoke and
        /// returns only after the UI thread has finished.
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

                // The cursor is reset in the finally block, so an exception here still leaves the
                // normal cursor.
                fastList.ClearObjects();

            

            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Removes the listed vehicle whose Id matches obj's Id. The list entry is removed rather
        /// than obj itself, because the two may be different instances.
        /// </summary>
        public void DelItem(object obj)
        {

            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker sd = new AddChangeDelItemInvoker(DelItem);
                this.Invoke(sd, new object[] { obj });
                return;
            }
            FenveNor.Tacho.NCommands.Vehicle itm = (FenveNor.Tacho.NCommands.Vehicle)obj;
            try
            {
                this.Cursor = Cursors.WaitCursor;

                FenveNor.Tacho.NCommands.Vehicle nitm = new FenveNor.Tacho.NCommands.Vehicle();
                // The loop does not stop at the first match, so if several entries share the Id,
                // the last one is removed.
                foreach (FenveNor.Tacho.NCommands.Vehicle o in fastList.Objects)
                {
                    if (o.Id == itm.Id)
                    {
                        nitm = o;
                    }
                }
                // The new Vehicle made above stands in when nothing matches. A removal happens
                // only when the chosen entry's Id is above zero.
                if (nitm.Id > 0)
                {
                    fastList.RemoveObject(nitm);
                }

            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Replaces vehicles by Id. It accepts either a List of Vehicle or a single Vehicle; any
        /// other object type fails at the cast.
        /// </summary>
        public void ChangeItem(object obj)
        {
            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker sd = new AddChangeDelItemInvoker(ChangeItem);
                this.Invoke(sd, new object[] { obj });
                return;
            }
            if (obj is List<FenveNor.Tacho.NCommands.Vehicle>)
            {
                List<FenveNor.Tacho.NCommands.Vehicle> itmx = (List<FenveNor.Tacho.NCommands.Vehicle>)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    // Collects the distinct Ids of the incoming vehicles, so that every current
                    // row with one of those Ids is removed in a single RemoveObjects call.
                    List<uint> icpy = new List<uint>();
                    foreach (FenveNor.Tacho.NCommands.Vehicle item in itmx)
                    {
                        if (!icpy.Contains(item.Id))
                        {
                            icpy.Add(item.Id);
                        }
                    }

                    List<FenveNor.Tacho.NCommands.Vehicle> icpo = new List<FenveNor.Tacho.NCommands.Vehicle>();

                    foreach (FenveNor.Tacho.NCommands.Vehicle o in fastList.Objects)
                    {
                        if (icpy.Contains(o.Id))
                        {
                            icpo.Add(o);
                        }
                    }

                    fastList.RemoveObjects(icpo);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                // haveNewList is set when at least one incoming vehicle lacks the digital feature.
                // In that case only the digital ones are added back. For example, 3 incoming with
                // 2 digital adds 2, and 3 incoming with none digital adds nothing. The rows were
                // already removed either way, so a vehicle that lost the feature disappears.
                bool haveNewList = false;
                List<FenveNor.Tacho.NCommands.Vehicle> newList = new List<FenveNor.Tacho.NCommands.Vehicle>();
                foreach (FenveNor.Tacho.NCommands.Vehicle rr in itmx)
                {
                    if (!this.IsDigiTacho(rr))
                    {
                        haveNewList = true;
                    }
                }
                if (haveNewList)
                {
                    foreach (FenveNor.Tacho.NCommands.Vehicle rr in itmx)
                    {
                        if (this.IsDigiTacho(rr))
                        {
                            newList.Add(rr);
                        }
                    }
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // When every vehicle is digital, the whole incoming list is added as it is.
                    // Unlike AddItem, this method does not sort afterwards.
                    if (!haveNewList)
                        fastList.AddObjects(itmx);
                    else if (newList.Count > 0)
                        fastList.AddObjects(newList);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                // Single-vehicle case: the same Id lookup and removal as DelItem, followed by
                // re-adding the vehicle only if it is digital.
                FenveNor.Tacho.NCommands.Vehicle itm = (FenveNor.Tacho.NCommands.Vehicle)obj;

                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    FenveNor.Tacho.NCommands.Vehicle nitm = new FenveNor.Tacho.NCommands.Vehicle();
                    foreach (FenveNor.Tacho.NCommands.Vehicle o in fastList.Objects)
                    {
                        if (o.Id == itm.Id)
                        {
                            nitm = o;
                        }
                    }
                    if (nitm.Id > 0)
                    {
                        fastList.RemoveObject(nitm);
                    }

                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                if (this.IsDigiTacho(itm))
                {
                    try
                    {
                        this.Cursor = Cursors.WaitCursor;

                        fastList.AddObject(itm);

                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Adds new vehicles, either a List of Vehicle or a single one, keeping only those with the
        /// digital feature, and then sorts by the current sort column.
        /// </summary>
        public void AddItem(object obj)
        {
            if (this.InvokeRequired)
            {
                AddChangeDelItemInvoker sd = new AddChangeDelItemInvoker(AddItem);
                this.Invoke(sd, new object[] { obj });
                return;
            }

            if (obj is List<FenveNor.Tacho.NCommands.Vehicle>)
            {
                List<FenveNor.Tacho.NCommands.Vehicle> itms = (List<FenveNor.Tacho.NCommands.Vehicle>)obj;

                // This uses the same digital-only selection as ChangeItem: the full list when all
                // are digital, otherwise only the digital subset, and nothing when none are.
                bool haveNewList = false;
                List<FenveNor.Tacho.NCommands.Vehicle> newList = new List<FenveNor.Tacho.NCommands.Vehicle>();
                foreach (FenveNor.Tacho.NCommands.Vehicle rr in itms)
                {
                    if (!this.IsDigiTacho(rr))
                    {
                        haveNewList = true;
                    }
                }
                if (haveNewList)
                {
                    foreach (FenveNor.Tacho.NCommands.Vehicle rr in itms)
                    {
                        if (this.IsDigiTacho(rr))
                        {
                            newList.Add(rr);
                        }
                    }
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (!haveNewList)
                        fastList.AddObjects(itms);
                    else if (newList.Count > 0)
                        fastList.AddObjects(newList);


                    // Sort runs after the insert so the new rows fall into place under the primary
                    // sort that PerformSet configures.
                    fastList.Sort();

                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

            }
            else
            {
                FenveNor.Tacho.NCommands.Vehicle itm = (FenveNor.Tacho.NCommands.Vehicle)obj;

                if (this.IsDigiTacho(itm))
                {
                    try
                    {
                        this.Cursor = Cursors.WaitCursor;

                        fastList.AddObject(itm);

                        fastList.Sort();

                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }


        /// <summary>
        /// The one test that decides whether a vehicle may enter the list. It is also used in the
        /// image getter for the next-archiving column.
        /// </summary>
        private bool IsDigiTacho(FenveNor.Tacho.NCommands.Vehicle item)
        {
            return item.Checkfeature("tacho.digital");
        }

        /// <summary>
        /// Reapplies the filter on every keystroke, using the match mode currently selected in
        /// comboBox16.
        /// </summary>
        private void textBoxFilterData_TextChanged(object sender, EventArgs e)
        {
            TimedFilter(fastList, textBoxFilterData.Text, comboBox16.SelectedIndex);
        }

        /// <summary>
        /// Creates a filter from the text and match mode, then sets it as both the highlight
        /// renderer and the model filter. Empty text, or a mode other than 0 to 2 (for example -1
        /// when nothing is selected), gives a null filter, which removes filtering and
        /// highlighting.
        /// </summary>
        private void TimedFilter(ObjectListView olv, String txt, Int32 matchKind)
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
                }
            }

            // Setup a default renderer to draw the filter matches
            if (filter == null)
                olv.DefaultRenderer = null;
            else
                olv.DefaultRenderer = new HighlightTextRenderer(filter);

            // If column 0 has its own HighlightTextRenderer, it does not use the default renderer,
            // so its filter is updated separately to keep its highlighting in step.
            HighlightTextRenderer r = olv.GetColumn(0).Renderer as HighlightTextRenderer;
            if (r != null)
                r.Filter = filter;

            Stopwatch sw = Stopwatch.StartNew();
            olv.ModelFilter = filter;
            sw.Stop();

        }

        /// <summary>
        /// Changing the match mode reruns the filter with the current text. Both event arguments
        /// are null, and the text handler does not use them.
        /// </summary>
        private void comboBox16_SelectedIndexChanged(object sender, EventArgs e)
        {
            textBoxFilterData_TextChanged(null, null);
        }

        /// <summary>
        /// Turns grouping on or off and rebuilds the list so the change takes effect. On systems
        /// older than Vista it only shows a message.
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
                MessageBox.Show("Sorry. Groups on virtual lists only works on Vista and later", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Applies the display mode chosen in comboBox10, using the index order Small icons, Large
        /// icons, List, Tile, Details.
        /// </summary>
        private void comboBox10_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeView(fastList, (ComboBox)sender);
        }

        private void ChangeView(ObjectListView listview, ComboBox comboBox)
        {
            // Tile view (index 3) is refused for virtual lists. fastList is created with
            // VirtualMode true, so Tile is always refused here and the view stays as it is.
            if (comboBox.SelectedIndex == 3 && listview.VirtualMode)
            {
                MessageBox.Show("Sorry, Microsoft says that virtual lists can't use Tile view.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // This check is reached only for non-virtual lists: Tile view turns checkboxes off
            // before the view is switched.
            if (comboBox.SelectedIndex == 3 && listview.CheckBoxes)
            {
                MessageBox.Show("Microsoft says that Tile view can't have checkboxes, so CheckBoxes have been turned off on this list.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Saves the column layout into user settings under this type's full name, one
        /// "index=visible:displayIndex:width;" entry per column in AllColumns order. For example, a
        /// visible column at display position 1 with width 200 produces "0=1:1:200;".
        /// </summary>
        internal void SetPerformSet()
        {
            if (!IsLoaded) return;

            string key = this.GetType().FullName;
            int i = 0;
            string value = "";
            foreach (OLVColumn clm in fastList.AllColumns)
            {

                // The entry key is the column's position in AllColumns, not its display order.
                // This lets PerformSetList find the same column again after the user has reordered
                // columns.
                value += i.ToString() + "=" + (clm.IsVisible ? "1" : "0") +
                    ":" + clm.LastDisplayIndex.ToString() +
                    ":" + clm.Width.ToString() +
                    ";";


                i++;
            }

            ClientInternal.myUserSettings.StyleColums[key] = value;

        }



        /// <summary>
        /// Builds the same layout string as SetPerformSet, but keeps it in _initUi_List and does
        /// not save it to settings. It also does not check IsLoaded, because it runs from the
        /// constructor.
        /// </summary>
        private void SaveInitUIStr()
        {
            int i = 0;
            string value = "";

            foreach (OLVColumn clm in fastList.AllColumns)
            {

                value += i.ToString() + "=" + (clm.IsVisible ? "1" : "0") +
                    ":" + clm.LastDisplayIndex.ToString() +
                    ":" + clm.Width.ToString() +
                    ";";


                i++;

            }

            _initUi_List = value;
        }

        /// <summary>
        /// Restores the layout captured when the control was constructed. The saved settings entry
        /// is not changed.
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
        /// Parses a layout string and applies it to AllColumns. An empty string does nothing. The
        /// empty piece after the trailing ';' is skipped, and if an index appears twice, the later
        /// entry wins.
        /// </summary>
        internal void PerformSetList(string p)
        {
            if (p != "")
            {
                string[] rownew = p.Split(';');
                Dictionary<int, string[]> lolld = new Dictionary<int, string[]>();

                foreach (string spr in rownew)
                {
                    if (spr != "")
                    {
                        string[] t1o = spr.Split('=');
                        lolld[int.Parse(t1o[0])] = t1o[1].Split(':');
                    }
                }

                foreach (int spr in lolld.Keys)
                {
                    // Failures while applying one column, such as an index beyond AllColumns or a
                    // value that is not a number, are caught so the other columns are still
                    // applied.
                    try
                    {
                        fastList.AllColumns[spr].IsVisible = lolld[spr][0] == "1" ? true : false;
                        fastList.AllColumns[spr].LastDisplayIndex = int.Parse(lolld[spr][1]);
                        fastList.AllColumns[spr].Width = int.Parse(lolld[spr][2]);
                    }
                    catch
                    {
                    }
                }
                // The columns are rebuilt once, after all properties are set, so visibility and
                // order changes all take effect together.
                fastList.RebuildColumns();
            }
        }

        /// <summary>
        /// Sets the name column as the primary sort, ascending, before any layout is loaded. A
        /// missing settings entry then still leaves a defined sort.
        /// </summary>
        internal void PerformSet(string p)
        {

            this.fastList.PrimarySortColumn = this.sNAME;
            this.fastList.PrimarySortOrder = SortOrder.Ascending;


            if (ClientInternal.myUserSettings.StyleColums.ContainsKey(p))
            {

                string vaalue = ClientInternal.myUserSettings.StyleColums[p];

                PerformSetList(vaalue);
            }
        }







        /// <summary>
        /// Opens a separate source-data window for each selected vehicle, titled "[CAR] " followed
        /// by the vehicle's Name.
        /// </summary>
        private void qmb_srcdata_Click(object sender, EventArgs e)
        {
            if (fastList.SelectedObjects.Count > 0)
            {
                foreach (object obj in fastList.SelectedObjects)
                {
                    FenveNor.Tacho.NCommands.Vehicle h = (FenveNor.Tacho.NCommands.Vehicle)obj;
                    frm_srcdata frsc = new frm_srcdata("[CAR] " + h.Name, obj, null, true, false);
                    frsc.Show();
                    frsc.Focus();
                }
            }
        }

        /// <summary>
        /// Sets up and supplies the context menu only for clicks on an actual cell. A row or column
        /// index of -1 leaves e.MenuStrip unset, so no menu opens.
        /// </summary>
        private void fastList_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            if (e.RowIndex != -1 && e.ColumnIndex != -1)
            {

                if (fastList.SelectedObjects.Count > 0)
                {
                    qmb_srcdata_tren.Visible = true;
                    qmb_srcdata.Visible = true;

                    // Despite its name, allCanDown becomes true as soon as any one selected
                    // vehicle can be downloaded remotely. That is enough to enable the read-out
                    // submenu, and BuildReadOutVehicle later skips the vehicles that cannot.
                    bool allCanDown = false;
                    foreach (object obj in fastList.SelectedObjects)
                    {
                        FenveNor.Tacho.NCommands.Vehicle h = (FenveNor.Tacho.NCommands.Vehicle)obj;
                        if (h.CanRemoteDownload())
                        {
                            allCanDown = true;
                            break;
                        }
                    }
                    iReadoutCar.Enabled = allCanDown;

                }
                else
                {
                    iReadoutCar.Enabled = false;
                    qmb_srcdata_tren.Visible = false;
                    qmb_srcdata.Visible = false;

                }

                // The test entry is always hidden, so DDL_Test_Click cannot be reached through
                // this menu.
                DDL_Test.Visible = false;

                e.MenuStrip = ListStrip;
            }
        }

        #region Click auslesen

        /// <summary>
        /// Each read-out handler below passes its own combination of Vehicle, SpeedData, Driver and
        /// CoDriver flags to BuildReadOutVehicle, matching its menu caption, and then sends the
        /// request.
        /// </summary>
        private void rrout_vehicle_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(true, false, false, false);
            DoSendReadVehicle(rout);
        }

        private void rrout_vehicle_spd_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(true, true, false, false);
            DoSendReadVehicle(rout);
        }

        private void rrout_vehicle_driver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(true, false, true, false);
            DoSendReadVehicle(rout);
        }

        private void rrout_vehicle_codriver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(true, false, false, true);
            DoSendReadVehicle(rout);
        }

        private void rrout_vehicle_dricodriver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(true, false, true, true);
            DoSendReadVehicle(rout);
        }

        private void rrout_vehicle_spd_driver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(true, true, true, false);
            DoSendReadVehicle(rout);
        }

        private void rrout_vehicle_spd_codriver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(true, true, false, true);
            DoSendReadVehicle(rout);
        }

        private void rrout_vehicle_spd_dricodriver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(true, true, true, true);
            DoSendReadVehicle(rout);
        }

        /// <summary>
        /// The driver-only entries pass Vehicle as false. The SpeedData value is then ignored,
        /// because BuildReadOutVehicle adds DetailedSpeed only together with Vehicle.
        /// </summary>
        private void rrout_driver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(false, false, true, false);
            DoSendReadVehicle(rout);
        }

        private void rrout_codriver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(false, false, false, true);
            DoSendReadVehicle(rout);
        }

        private void rrout_dricodriver_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(false, false, true, true);
            DoSendReadVehicle(rout);
        }

        /// <summary>
        /// Builds the request: download modes from the flags, plus the Ids of the selected
        /// vehicles. For example, (true, true, true, true) gives Vehicle, DetailedSpeed, Drivercard
        /// and Codrivercard.
        /// </summary>
        private VehicleDownloadRequest BuildReadOutVehicle(bool Vehicle, bool SpeedData, bool Driver, bool CoDriver, bool Testmode = false)
        {
            VehicleDownloadRequest call = new VehicleDownloadRequest();
            call.vehicles = new List<uint>();

            if (Vehicle)
            {
                call.AddDownloadMode("Vehicle");
                if (SpeedData)
                {
                    call.AddDownloadMode("DetailedSpeed");
                }
            }

            if (Driver)
            {
                call.AddDownloadMode("Drivercard");
            }

            if (CoDriver)
            {
                call.AddDownloadMode("Codrivercard");
            }

            if (Testmode)
            {
                call.AddDownloadMode("Test");
            }

            // Only vehicles that can be downloaded remotely are included, and each Id only once,
            // even if duplicates are selected.
            if (fastList.SelectedObjects.Count > 0)
            {

                foreach (object obj in fastList.SelectedObjects)
                {
                    FenveNor.Tacho.NCommands.Vehicle h = (FenveNor.Tacho.NCommands.Vehicle)obj;
                    if (h.CanRemoteDownload() && !call.vehicles.Contains(h.Id))
                    {
                        call.vehicles.Add(h.Id);
                    }
                }
            }

            return call;
        }

        private void DDL_Test_Click(object sender, EventArgs e)
        {
            VehicleDownloadRequest rout = BuildReadOutVehicle(false, false, false, false, true);
            DoSendReadVehicle(rout);
        }

        /// <summary>
        /// Sends the request only when both the download modes and the vehicle list pass their
        /// ShouldSerialize checks. Otherwise nothing happens and the control stays enabled.
        /// </summary>
        private void DoSendReadVehicle(VehicleDownloadRequest Rov)
        {

            if (Rov.ShouldSerializedownloadmode() && Rov.ShouldSerializevehicles())
            {
                // The control stays disabled until an acknowledgment for this command arrives in
                // OnIntercomCommandAcknowledgmentEvent.
                this.Enabled = false;
                FenveNor.Tacho.Commands.Event lockJob = new FenveNor.Tacho.Commands.Event();
                lockJob.@event = "VehicleDownloadRequest";
                lockJob.time = DateTime.UtcNow;
                // The request is passed as JSON text in the event's data field, under the event
                // name VehicleDownloadRequest.
                lockJob.data = PelnoNex.Service.WebSockets.PusherHelper.GetJsonFromObject(Rov);

                // The pending command name is recorded before the event is sent, so an
                // acknowledgment that comes back immediately can already be matched.
                LookIntercomCommand = "VehicleDownloadRequest";
                ClientInternal.ClientInterpretor.LookUI();
                ClientInternal.ClientInterpretor.SendEvent(lockJob);

            }
        }


        #endregion

        /// <summary>
        /// The name of the command whose acknowledgment is awaited. It is empty when no request is
        /// pending.
        /// </summary>
        string LookIntercomCommand = "";

        /// <summary>
        /// Unlocks the control and the client UI only when the acknowledged command matches the
        /// pending one. Clearing the name afterwards means a repeated acknowledgment has no further
        /// effect.
        /// </summary>
        internal void OnIntercomCommandAcknowledgmentEvent(CommandState Data)
        {
            if (LookIntercomCommand == Data.command)
            {
                this.Enabled = true;
                ClientInternal.ClientInterpretor.UnLookUI();
                LookIntercomCommand = "";
            }
        }
    }
}
