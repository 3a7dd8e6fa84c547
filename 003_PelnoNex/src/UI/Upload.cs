/*
 * Collects tachograph data files into a virtual object list, lets the user filter and inspect
 * them, and sends the eligible ones to the service as one batched upload event. Files come in
 * through the file dialog, the folder dialog or drag and drop. Each path becomes an
 * UploadHelperItem through DDDHelper.TryGet and is merged in by ChangeItem, which replaces any row
 * with the same FullFile, so adding a file again refreshes its row instead of duplicating it.
 * bSend_Click re-reads every row, adds one child event per distinct data hash, records the rows
 * under that hash in _sending, and locks the UI. The intercom callbacks then mark each row's
 * upload result and unlock the control when the watched command is acknowledged. Column layout is
 * saved to and restored from the user settings as a string with one
 * "index=visible:displayIndex:width;" entry per column.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using nav.listv;
using FenveNor.Tacho.Commands;
using System.Diagnostics;
using PelnoNex.Service;
using System.Linq;
using System.IO;
using nav.ui;
using static PelnoNex.Service.InterCom.InterStructcs;

namespace PelnoNex.UI
{
    public partial class Upload : UserControl
    {
        /// <summary>
        /// Turns a path into an UploadHelperItem row; also supplies the parser and XML objects for
        /// the source-data and preview windows.
        /// </summary>
        DDDFileHelper DDDHelper = new DDDFileHelper();
        /// <summary>
        /// Set only in OnLoad; until then SetPerformSet returns without writing the column layout
        /// to the user settings.
        /// </summary>
        private bool IsLoaded;
        /// <summary>
        /// Maps the CRC hash string of the file data to every row whose data has that hash.
        /// bSend_Click fills it, and OnIntercomOtherUploadStateEvent removes each entry as its
        /// result arrives. Rows with identical bytes share one entry, so one state report updates
        /// all of them.
        /// </summary>
        Dictionary<string, List<UploadHelperItem>> _sending = new Dictionary<string, List<UploadHelperItem>>();
        /// <summary>
        /// Name of the command whose acknowledgment re-enables this control; empty while no send is
        /// pending.
        /// </summary>
        private string LookIntercomCommand = "";
        /// <summary>
        /// Designer-default column layout, captured at construction, that ResetUIToDefault
        /// restores.
        /// </summary>
        private string _initUi_List = "";
        public Upload()
        {
            InitializeComponent();
            ListHelper.InitListViewSelect(this.comboBox10);
            ListHelper.InitListSearchFilterSelect(this.comboBox16);
            this.bSend.Text = T._("Absenden");
            this.bClear.Text = T._("Zurücksetzen");
            this.bFolder.Text = T._("+ Ordner");
            this.bFile.Text = T._("+ Datei(en)");
            this.checkBox20.Text = "&" + T._("Gruppen");
            this.label2.Text = T._("Anzeige:");
            this.label1.Text = T._("Filter:");
            this.fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
            this.sSTATE.Text = T._("Status");
            this.sNumber.Text = T._("Nummer");
            this.sFile.Text = T._("Datei");
            this.sReadoutTime.Text = T._("Ausgelesen");
            this.sNexCalibTime.Text = T._("Nächste Kalibrierung");
            this.sFirstData.Text = T._("Erste Daten");
            this.sMessage.Text = T._("Meldung");
            this.sType.Text = T._("Art");
            this.sName.Text = T._("Name");
            this.sFirstName.Text = T._("Vorname");
            this.sSurname.Text = T._("Nachname");
            this.sLastData.Text = T._("Letzte Daten");
            this.ReadNameState.Text = T._("Ausgelesen");
            this.ReadName.Text = T._("Ausgelesen von (Name)");
            this.ReadNumber.Text = T._("Ausgelesen von (Nummer)");
            this.ErwReadName.Text = T._("Freigegebene Unternehmenskarte (Name)");
            this.ErwReadNumber.Text = T._("Freigegebene Unternehmenskarte (Nummer)");
            this.AcCount.Text = T._("Aktivitäten");
            this.folderBrowserDialog1.Description = T._("Ordner mit Tachodaten");
            this.openFileDialog1.Title = T._("Tachodaten");
            this.lDELITEM.Text = T._("Auswahl Löschen");
            this.qmb_srcdata.Text = T._("Quelldaten");
            this.datenanzeigeToolStripMenuItem.Text = T._("Datenanzeige");
            this.Name = T._("Upload");
            ListHelper.InitLanguage(this.fastList);
            this.fastList.SmallImageList = ListHelper.glob_imglist_small;
            this.fastList.LargeImageList = ListHelper.glob_imglist_large;
            this.fastList.AllowDrop = true;
            this.fastList.DragEnter += new DragEventHandler(this.fastList_DragEnter);
            this.fastList.DragDrop += new DragEventHandler(this.fastList_DragDrop);
            this.fastList.KeyUp += new KeyEventHandler(this.fastList_KeyUp);
            this.fastList.UseHotItem = false;
            // The status images below decide the row icons. The upload column stays UploadOpen
            // until UploadStateAv is set, which happens only when a result is reported; after that
            // it shows Ok or no_ok according to UploadState.
            this.sUSTATE.ImageIndex = (int)TachoImageAll.Image.UploadOpen;
            this.sUSTATE.ImageGetter = delegate (Object row)
            {
                if (row == null) return (int)TachoImageAll.Image.no_ok;
                if (((UploadHelperItem)row).UploadStateAv) return ((UploadHelperItem)row).UploadState == true ? (int)TachoImageAll.Image.Ok : (int)TachoImageAll.Image.no_ok;
                return (int)TachoImageAll.Image.UploadOpen;
            };
            // Only EGK rows have a lock state: no_lock when WarnLockState is true, otherwise
            // no_verify. Every other type shows yes_lock.
            this.ReadNameState.ImageGetter = delegate (Object row)
            {
                if (row == null) return (int)TachoImageAll.Image.no_ok;
                if (((UploadHelperItem)row).Uplf.File.Type == EquipmentType.EGK)
                    return ((UploadHelperItem)row).WarnLockState == true ? (int)TachoImageAll.Image.no_lock : (int)TachoImageAll.Image.no_verify;
                else return (int)TachoImageAll.Image.yes_lock;
            };
            // VDO and UNK rows need PhaseState and CertificateState; every other type also needs
            // AcCount > 0. bSend_Click uses the same rule, but it applies it to a fresh parse of
            // the file rather than to these row values.
            this.sSTATE.ImageGetter = delegate (Object row)
            {
                if (row == null) return (int)TachoImageAll.Image.no_ok;
                if (((UploadHelperItem)row).Uplf.File.Type == EquipmentType.VDO ||
                    ((UploadHelperItem)row).Uplf.File.Type == EquipmentType.UNK)
                    return (((UploadHelperItem)row).PhaseState == true && ((UploadHelperItem)row).CertificateState == true)
                     ? (int)TachoImageAll.Image.Ok : (int)TachoImageAll.Image.no_ok;
                else return (((UploadHelperItem)row).PhaseState == true && ((UploadHelperItem)row).CertificateState == true && ((UploadHelperItem)row).AcCount > 0)
                     ? (int)TachoImageAll.Image.Ok : (int)TachoImageAll.Image.no_ok;
            };
            // Selects "contains" matching. Moving the index from -1 to 0 raises
            // SelectedIndexChanged, which runs the filter with the still-empty text, so no filter
            // is set.
            comboBox16.SelectedIndex = 0;
            // Must run before any stored layout is applied through PerformSet, so that the
            // snapshot holds the designer defaults.
            SaveInitUIStr();
        }
        private void fastList_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Only file drops get the Copy effect; any other data leaves the effect at None, and the
        /// list refuses the drop.
        /// </summary>
        private void fastList_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Each dropped folder is expanded by one level with Directory.GetFiles, which returns
        /// files but no subfolders. For example, dropping folder A that holds a.ddd and subfolder B
        /// gives the list [A, A\a.ddd]; the attribute check below skips A, so only a.ddd becomes a
        /// row and B is not searched.
        /// </summary>
        private void fastList_DragDrop(object sender, DragEventArgs e)
        {
            var filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
            List<string> filenameslist = filenames.ToList();
            if (filenameslist.Any() == false)
            {
                return;
            }

            // Loops over the original array, so files appended to filenameslist are not expanded
            // again.
            foreach (var filename in filenames)
            {

                if (Directory.Exists(filename))
                {
                    filenameslist.AddRange(Directory.GetFiles(filename));
                }
            }
            var selitems = new List<UploadHelperItem>();
            foreach (var filename in filenameslist)
            {
                // Folder paths remain in the list from the drop; this check keeps them from
                // reaching TryGet.
                if ((File.GetAttributes(filename) & FileAttributes.Directory) !=
                       FileAttributes.Directory)
                {
                    selitems.Add(DDDHelper.TryGet(filename));
                }

            }

            // Goes through ChangeItem, so a file that is already listed replaces its old row
            // instead of being added twice.
            ChangeItem(selitems);
        }

        /// <summary>
        /// Removes rows by matching FullFile, not by object identity, so a freshly parsed item for
        /// a path removes the row that shows that path. Accepts either a
        /// List&lt;UploadHelperItem&gt; or a single item and marshals itself onto the UI thread
        /// when called from elsewhere.
        /// </summary>
        public void DelItem(Object obj)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AddChangeDelItemInvoker(DelItem), new object[] { obj });
                return;
            }

            if (obj is List<UploadHelperItem>)
            {
                var ldirs = (List<UploadHelperItem>)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    List<string> files = new List<string>();
                    // Builds the distinct set of paths to remove; each listed row whose FullFile
                    // is in it is then collected and removed in one call.
                    foreach (var d in ldirs)
                    {
                        if (!files.Contains(d.FullFile))
                            files.Add(d.FullFile);
                    }
                    List<UploadHelperItem> lfiles = new List<UploadHelperItem>();

                    foreach (UploadHelperItem ofile in this.fastList.Objects)
                    {
                        if (files.Contains(ofile.FullFile))
                            lfiles.Add(ofile);
                    }
                    this.fastList.RemoveObjects(lfiles);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
                return;
            }
            else
            {
                var chfile = ((UploadHelperItem)obj);
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // If no row matches, dl stays this fresh placeholder, and the FullFile null
                    // check below keeps it from being passed to RemoveObject. When several rows
                    // share the path, the last one found is removed.
                    UploadHelperItem dl = new UploadHelperItem();
                    foreach (UploadHelperItem d in this.fastList.Objects)
                    {
                        if (d.FullFile == chfile.FullFile)
                            dl = d;
                    }

                    if (dl.FullFile != null)
                        this.fastList.RemoveObject(dl);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Replaces rows by path: first removes every listed row whose FullFile appears in the
        /// input, then adds the input items. For example, with rows x.ddd and y.ddd,
        /// ChangeItem([new x.ddd]) drops the old x row and adds the new one, leaving two rows. Runs
        /// on the UI thread through Invoke when needed.
        /// </summary>
        public void ChangeItem(Object obj)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AddChangeDelItemInvoker(ChangeItem), new object[] { obj });
                return;
            }

            if (obj is List<UploadHelperItem>)
            {
                var ldirs = (List<UploadHelperItem>)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    List<string> files = new List<string>();
                    foreach (var d in ldirs)
                    {
                        if (!files.Contains(d.FullFile))
                            files.Add(d.FullFile);
                    }
                    List<UploadHelperItem> lfiles = new List<UploadHelperItem>();

                    foreach (UploadHelperItem ofile in this.fastList.Objects)
                    {
                        if (files.Contains(ofile.FullFile))
                            lfiles.Add(ofile);
                    }
                    this.fastList.RemoveObjects(lfiles);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // Adds ldirs as given; two entries with the same path inside ldirs itself both
                    // become rows.
                    fastList.AddObjects(ldirs);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                var chfile = ((UploadHelperItem)obj);
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    UploadHelperItem dl = new UploadHelperItem();
                    foreach (UploadHelperItem d in this.fastList.Objects)
                    {
                        if (d.FullFile == chfile.FullFile)
                            dl = d;
                    }

                    if (dl.FullFile != null)
                        this.fastList.RemoveObject(dl);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObject(chfile);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Appends without checking paths, so adding a path that is already listed produces a
        /// second row with that path.
        /// </summary>
        public void AddItem(Object obj)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AddChangeDelItemInvoker(AddItem), new object[] { obj });
                return;
            }

            if (obj is List<UploadHelperItem>)
            {
                var ldirs = (List<UploadHelperItem>)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObjects(ldirs);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                var chfile = ((UploadHelperItem)obj);
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObject(chfile);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        private void textBoxFilterData_TextChanged(object sender, EventArgs e)
        {
            this.TimedFilter(this.fastList, this.textBoxFilterData.Text, comboBox16.SelectedIndex);
        }

        /// <summary>
        /// matchKind follows the order of the comboBox16 items: 0 contains, 1 prefix, 2 regex.
        /// Empty text, or any other index, leaves filter null. That clears ModelFilter and drops
        /// the highlight renderer, so the full list shows again.
        /// </summary>
        private void TimedFilter(ObjectListView olv, string txt, int matchKind)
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

            if (filter == null)
                olv.DefaultRenderer = null;
            else
                olv.DefaultRenderer = new HighlightTextRenderer(filter);

            // Column 0 may carry its own HighlightTextRenderer, which does not use
            // DefaultRenderer, so it gets the new filter as well to keep its highlighting in step.
            HighlightTextRenderer rendererInColumn0 = olv.GetColumn(0).Renderer as HighlightTextRenderer;
            if (rendererInColumn0 != null)
                rendererInColumn0.Filter = filter;

            Stopwatch sw = new Stopwatch();
            sw.Start();
            olv.ModelFilter = filter;
            sw.Stop();
        }

        private void comboBox16_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The text handler ignores its arguments, so passing nulls simply re-filters with the
            // newly chosen match kind.
            this.textBoxFilterData_TextChanged(null, null);
        }

        private void checkBox20_CheckedChanged(object sender, EventArgs e)
        {
            // Grouping needs the list rebuilt; before Vista the list keeps its groups off and only
            // a message is shown.
            if (ObjectListView.IsVistaOrLater || ObjectListView.IsWin7OrLater)
            {
                this.fastList.ShowGroups = this.checkBox20.Checked;
                this.fastList.BuildList();
            }
            else
                MessageBox.Show("Sorry. Groups on virtual lists only works on Vista and later", "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        private void comboBox10_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ChangeView(this.fastList, (ComboBox)sender);
        }
        /// <summary>
        /// The cases follow the item order of comboBox10. Tile view is refused while the list is
        /// virtual, which the designer turns on for fastList.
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
                    if (((ListView)listview).VirtualMode)
                        MessageBox.Show("Sorry, Microsoft says that virtual lists can't use Tile view.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    else
                    {
                        if (listview.CheckBoxes)
                        {
                            MessageBox.Show("Microsoft says that Tile view can't have checkboxes, so CheckBoxes have been turned off on this list.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            listview.CheckBoxes = false;
                        }
                        listview.View = View.Tile;
                    }
                    break;
                case 4:
                    listview.View = View.Details;
                    break;
            }
        }

        private void bFile_Click(object sender, EventArgs e)
        {
            // Only paths that still exist are parsed; ChangeItem then merges them, so choosing a
            // listed file again refreshes its row.
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK && this.openFileDialog1.FileNames != null && this.openFileDialog1.FileNames.Length > 0)
            {
                var selitems = new List<UploadHelperItem>();
                foreach (var filename in this.openFileDialog1.FileNames)
                {
                    if (System.IO.File.Exists(filename))
                    {
                        var newelem = DDDHelper.TryGet(filename);
                        selitems.Add(newelem);
                    }
                }

                ChangeItem(selitems);
            }
        }

        private void bFolder_Click(object sender, EventArgs e)
        {
            // Takes the top-level files of the chosen folder only; subfolders are not searched.
            if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK && !String.IsNullOrWhiteSpace(this.folderBrowserDialog1.SelectedPath))
            {
                var selitems = new List<UploadHelperItem>();
                foreach (var filename in System.IO.Directory.GetFiles(this.folderBrowserDialog1.SelectedPath))
                {
                    if (System.IO.File.Exists(filename))
                    {
                        var newelem = DDDHelper.TryGet(filename);
                        selitems.Add(newelem);
                    }
                }

                ChangeItem(selitems);
            }
        }

        private void bClear_Click(object sender, EventArgs e)
        {
            // Clears only the rows; any _sending entries from an earlier send stay until a new
            // send replaces the dictionary.
            this.fastList.ClearObjects();
        }

        private void bSend_Click(object sender, EventArgs e)
        {
            if (this.fastList.Objects != null)
            {
                // A new dictionary per send; results for hashes from an earlier send that have not
                // yet been reported are no longer matched.
                this._sending = new Dictionary<string, List<UploadHelperItem>>();
                var upload = new FenveNor.Tacho.Commands.Event()
                {
                    @event = "UploadDataEvent",
                    time = DateTime.UtcNow,
                    events = new List<FenveNor.Tacho.Commands.Event>()
                };
                List<string> contains = new List<string>();
                foreach (UploadHelperItem v in this.fastList.Objects)
                {
                    // Parses the file again from disk instead of trusting the row's stored state,
                    // so files that changed since they were added are judged as they are now.
                    UploadHelperItem nfile = DDDHelper.TryGet(v.FullFile, false, true);
                    if (nfile.PhaseState == true && nfile.CertificateState == true)
                    {
                        if (nfile.AcCount > 0 || nfile.Uplf.File.Type == EquipmentType.VDO || nfile.Uplf.File.Type == EquipmentType.UNK)
                        {
                            var s = nfile.Uplf.File;
                            // The hash of the data, stored in CRC, is the key both for
                            // de-duplication and for matching later state reports. For example,
                            // rows a.ddd and copy.ddd with identical bytes produce one child
                            // event, and _sending[hash] holds both rows.
                            s.CRC = s.SHA1StringHash(s.Data);
                            if (!contains.Contains(s.CRC))
                            {
                                contains.Add(s.CRC);
                                // A file whose source is still Unknown is sent as LSE.
                                if (s.Source == UploadFileSource.Unknown)
                                    s.Source = UploadFileSource.LSE;
                                // Each child event carries JSON metadata built from the file and
                                // the data itself in base64data; all children are sent together
                                // inside the parent event.
                                upload.events.Add(new FenveNor.Tacho.Commands.Event()
                                {
                                    @event = "UploadDataEvent",
                                    time = DateTime.UtcNow,
                                    data = PelnoNex.Service.WebSockets.PusherHelper.GetJsonFromObject(new FenveNor.Tacho.NCommands.UploadDataEvent()
                                    {
                                        uploadtype = "IMPORT",
                                        datainfo = FenveNor.Tacho.NCommands.DownloadDataFileInfo.From(s),
                                    }),
                                    base64data = s.Data,
                                });
                            }
                            if (!_sending.ContainsKey(s.CRC))
                                _sending[s.CRC] = new List<UploadHelperItem>();
                            // Stores the displayed row v rather than the re-parsed nfile, so the
                            // reported state lands on the object the list shows.
                            _sending[s.CRC].Add(v);
                        }
                    }
                }
                // When no file qualifies, nothing is sent and the control stays enabled, with no
                // message.
                if (upload.events.Count > 0)
                {
                    this.Enabled = false;
                    // Set before SendEvent so that an acknowledgment arriving right after the send
                    // already finds the command name to match.
                    this.LookIntercomCommand = "OtherUploadStateEvent";
                    ClientInternal.ClientInterpretor.LookUI();
                    ClientInternal.ClientInterpretor.SendEvent(upload);
                }
            }
        }

        /// <summary>
        /// Reacts only to per-file upload states for hashes this control sent. It sets the result
        /// on every row sharing the hash and refreshes them through ChangeItem, which removes and
        /// re-adds the same objects. It then drops the hash, so later reports for it are ignored.
        /// </summary>
        internal void OnIntercomOtherUploadStateEvent(OtherUploadStateEvent Data)
        {
            if (Data.State == OtherUploadState.FileUploadState && _sending.ContainsKey(Data.File.CRC))
            {
                var ifiles = new List<UploadHelperItem>();
                foreach (var s in _sending[Data.File.CRC])
                {
                    s.UploadState = Data.FileState;
                    s.UploadStateAv = true;
                    ifiles.Add(s);
                }
                this.ChangeItem(ifiles);
                _sending.Remove(Data.File.CRC);
            }
        }

        /// <summary>
        /// Only the acknowledgment of the command stored by bSend_Click unlocks the UI;
        /// acknowledgments for other commands leave the control disabled.
        /// </summary>
        internal void OnIntercomCommandAcknowledgmentEvent(FenveNor.Tacho.NCommands.CommandState Data)
        {
            if (this.LookIntercomCommand == Data.command)
            {
                this.Enabled = true;
                ClientInternal.ClientInterpretor.UnLookUI();
                this.LookIntercomCommand = "";
            }
        }

        private void lDELITEM_Click(object sender, EventArgs e)
        {
            // Uses the singular text for exactly one selected row and the plural text with the
            // count otherwise; rows are removed only on Yes.
            DialogResult dr = FormHelper.Confirm(this.fastList.SelectedObjects.Count == 1 ?
                T._("Soll das ausgewählte elemente gelöscht werden?") : T._("Sollen die {0} ausgewählten elemente gelöscht werden?", this.fastList.SelectedObjects.Count.ToString()));
            if (dr == DialogResult.Yes)
            {
                var s = this.fastList.SelectedObjects;
                this.fastList.RemoveObjects(s);
            }
        }

        private void qmb_srcdata_Click(object sender, EventArgs e)
        {
            // Opens one source-data window per selected row, and only for rows whose PhaseState is
            // true.
            if (this.fastList.SelectedObjects.Count > 0)
            {
                foreach (UploadHelperItem v in this.fastList.SelectedObjects)
                {
                    if (v.PhaseState)
                    {
                        frm_srcdata src = new frm_srcdata(v.File, DDDHelper.TryGetDDDParser(v.FullFile), DDDHelper.TryGetDDDXML(v.FullFile), false, true);
                        src.Show();
                        src.Focus();
                    }
                }
            }
        }

        private void fastList_CellRightClick(object sender, CellRightClickEventArgs e)
        {
            // Only a right-click on a real cell opens the menu; clicks on empty space or headers
            // (index -1) show none. The delete entry always stays visible.
            if (e.RowIndex != -1 && e.ColumnIndex != -1)
            {
                // With one row selected, the data entries follow that row's PhaseState. With
                // several selected, they appear if any row has PhaseState true; for example, with
                // three rows of which one qualifies, the entries show, and their handlers then
                // open windows only for that row.
                if (this.fastList.SelectedObjects.Count == 1)
                {
                    if (((UploadHelperItem)this.fastList.SelectedObjects[0]).PhaseState == true)
                    {
                        this.qmb_srcdata_tren.Visible = true;
                        this.qmb_srcdata.Visible = true;
                        this.datenanzeigeToolStripMenuItem.Visible = true;
                    }
                    else
                    {
                        this.qmb_srcdata_tren.Visible = false;
                        this.qmb_srcdata.Visible = false;
                        this.datenanzeigeToolStripMenuItem.Visible = false;
                    }
                }
                else
                {
                    this.qmb_srcdata_tren.Visible = false;
                    this.qmb_srcdata.Visible = false;
                    this.datenanzeigeToolStripMenuItem.Visible = false;
                    bool havePhaseState = false;
                    foreach (UploadHelperItem o in this.fastList.SelectedObjects)
                    {
                        if (o.PhaseState == true)
                        {
                            havePhaseState = true;
                            break;
                        }
                    }
                    if (havePhaseState)
                    {
                        this.qmb_srcdata_tren.Visible = true;
                        this.qmb_srcdata.Visible = true;
                        this.datenanzeigeToolStripMenuItem.Visible = true;
                    }
                }

                e.MenuStrip = this.ListStrip;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            IsLoaded = true;
            base.OnLoad(e);
        }

        /// <summary>
        /// Writes one "index=visible:displayIndex:width;" entry per column in AllColumns order,
        /// under the control's full type name. For example, AllColumns index 4, visible, at display
        /// position 2 with width 75, gives "4=1:2:75;".
        /// </summary>
        internal void SetPerformSet()
        {
            if (IsLoaded == false)
                return;
            string eclass = this.GetType().FullName;
            int i = 0;
            string SaveStr = "";
            foreach (var e in fastList.AllColumns)
            {
                SaveStr += i.ToString() + "=" + (e.IsVisible ? "1" : "0") + ":" + e.LastDisplayIndex.ToString() + ":" + e.Width.ToString() + ";";
                i += 1;
            }

            ClientInternal.myUserSettings.StyleColums[eclass] = SaveStr;
        }

        internal void PerformSet()
        {
            PerformSet(this.GetType().FullName);
        }
        /// <summary>
        /// Uses the same format as SetPerformSet, but keeps the result in memory instead of the
        /// user settings.
        /// </summary>
        private void SaveInitUIStr()
        {
            int i = 0;
            string SaveStr = "";
            foreach (var e in fastList.AllColumns)
            {
                SaveStr += i.ToString() + "=" + (e.IsVisible ? "1" : "0") + ":" + e.LastDisplayIndex.ToString() + ":" + e.Width.ToString() + ";";
                i += 1;
            }
            _initUi_List = SaveStr;
        }
        public void ResetUIToDefault()
        {
            PerformSetList(_initUi_List);
        }

        /// <summary>
        /// An empty string changes nothing. Entries are keyed by their column index, so a later
        /// duplicate index overwrites an earlier one. Each column is applied inside its own try, so
        /// an index outside AllColumns or a short or non-numeric entry skips only that column; the
        /// columns are rebuilt once at the end.
        /// </summary>
        internal void PerformSetList(string p)
        {
            if (p != "")
            {
                string[] ps = p.Split(';');
                Dictionary<int, string[]> colTS = new Dictionary<int, string[]>();
                foreach (string pp in ps)
                {
                    if (pp != "")
                    {
                        var kps = pp.Split('=');
                        colTS[int.Parse(kps[0])] = kps[1].Split(':');
                    }
                }

                foreach (int im in colTS.Keys)
                {
                    try
                    {
                        fastList.AllColumns[im].IsVisible = colTS[im][0] == "1" ? true : false;
                        fastList.AllColumns[im].LastDisplayIndex = int.Parse(colTS[im][1]);
                        fastList.AllColumns[im].Width = int.Parse(colTS[im][2]);
                    }
                    catch { }
                }

                fastList.RebuildColumns();
            }
        }

        internal void PerformSet(string p)
        {
            // Applies nothing when no layout is stored for this key, leaving the current columns
            // in place.
            if (ClientInternal.myUserSettings.StyleColums.ContainsKey(p))
            {
                PerformSetList(ClientInternal.myUserSettings.StyleColums[p]);
            }
        }

        private void datenanzeigeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens one preview window per selected row whose PhaseState is true, passing the row
            // together with a parser for its file.
            if (this.fastList.SelectedObjects.Count > 0)
            {
                foreach (UploadHelperItem v in this.fastList.SelectedObjects)
                {
                    if (v.PhaseState)
                    {
                        frm_dddpreview src = new frm_dddpreview();
                        src.SetContent(v, DDDHelper.TryGetDDDParser(v.FullFile));
                        src.Show();
                        src.Focus();
                    }
                }
            }
        }
    }
}
