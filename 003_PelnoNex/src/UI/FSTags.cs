/*
 * Keeps a filterable, virtual list of Assistant rows in step with add, change and delete calls
 * that may come from any thread. AddItem, ChangeItem and DelItem each re-run themselves on the UI
 * thread through Invoke when needed, match rows by Id and show a wait cursor while editing. Typing
 * a filter or changing the match mode rebuilds one text filter that both hides rows and highlights
 * matched text. The grouping check box and the hidden view combo box only change how the same rows
 * are shown.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using FenveNor.Tacho.Commands;
using nav.listv;
using PelnoNex.UI;

#endregion

namespace PelnoNex.UI {
	public partial class FSTags : UserControl {

        /// <summary>
        /// InitializeComponent must run first because every later step uses its controls. Hot-item
        /// tracking is turned off here even though the designer turns it on. Setting the match mode
        /// to 0 raises comboBox16_SelectedIndexChanged, which runs the filter once with the
        /// still-empty text, so the list starts unfiltered.
        /// </summary>
        public FSTags()
		{
			InitializeComponent();
            
            ListHelper.InitLanguage(fastList);

		    fastList.SmallImageList = ListHelper.glob_imglist_small;
		    fastList.LargeImageList = ListHelper.glob_imglist_large;

            fastList.UseHotItem = false;
			// Vista and later can show group with count
			if (!ObjectListView.IsVistaOrLater && !ObjectListView.IsWin7OrLater) {
				checkBox20.Visible = false;
			}
            comboBox16.SelectedIndex = 0;
        }

        /// <summary>
        /// Removes the row whose Id equals the given Assistant's Id; called from a worker thread it
        /// blocks on Invoke until the UI thread has run it. obj must be an Assistant or the cast
        /// throws.
        /// </summary>
        public void DelItem(Object obj) {
            if (this.InvokeRequired) {
                AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(DelItem);
                this.Invoke(d, new object[] { obj });
            }
            else {
                Assistant fs = (Assistant)obj;
                try {
                    this.Cursor = Cursors.WaitCursor;
                    Assistant del_a = new Assistant();
                    
                    // With duplicate Ids the last match wins; with no match del_a stays the fresh
                    // placeholder.
                    foreach (Assistant a in fastList.Objects) {
                        if (a.Id == fs.Id) {
                            del_a = a;
                        }
                    }
                    // Nothing is removed unless the kept object's Id is above zero, so a row with
                    // Id 0 is never deleted here.
                    if (del_a.Id > 0) {
                        fastList.RemoveObject(del_a);
                    }
                }
                finally {
                    this.Cursor = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Replaces rows by Id, taking one Assistant or a List&lt;Assistant&gt;. Old rows are
        /// removed and the new instances added, not updated in place; an object with no existing
        /// row is simply added.
        /// </summary>
        public void ChangeItem(Object obj) {
            if (this.InvokeRequired) {
                AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(ChangeItem);
                this.Invoke(d, new object[] { obj });
            }
            else {
                if (obj is List<Assistant>) {
                    List<Assistant> change_list = (List<Assistant>)obj;

                    try {
                        this.Cursor = Cursors.WaitCursor;
                        // Example: incoming Ids 5, 7, 5 give {5, 7}; every row with Id 5 or 7 is
                        // removed, then all three objects are added, leaving two rows with Id 5.
                        List<uint> idlist = new List<uint>();
                        foreach (Assistant a in change_list) {
                            if (!idlist.Contains(a.Id)) {
                                idlist.Add(a.Id);
                            }
                        }

                        List<Assistant> del_items = new List<Assistant>();
                        foreach (Assistant a in fastList.Objects) {
                            if (idlist.Contains(a.Id)) {
                                del_items.Add(a);
                            }
                        }
                        fastList.RemoveObjects(del_items);
                    }
                    finally {
                        this.Cursor = Cursors.Default;
                    }
                    try {
                        this.Cursor = Cursors.WaitCursor;
                        fastList.AddObjects(change_list);
                    }
                    finally {
                        this.Cursor = Cursors.Default;
                    }
                }
                else {
                    // Same match as DelItem, but fs is added afterwards whether or not an old row
                    // was found.
                    Assistant fs = (Assistant)obj;
                    try {
                        this.Cursor = Cursors.WaitCursor;
                        Assistant change_a = new Assistant();
                        foreach (Assistant a in fastList.Objects) {
                            if (a.Id == fs.Id) {
                                change_a = a;
                            }
                        }

                        if (change_a.Id > 0) {
                            fastList.RemoveObject(change_a);
                        }
                    }
                    finally {
                        this.Cursor = Cursors.Default;
                    }
                    try {
                        this.Cursor = Cursors.WaitCursor;
                        fastList.AddObject(fs);
                    }
                    finally {
                        this.Cursor = Cursors.Default;
                    }
                }
            }

        }
        /// <summary>
        /// Adds without checking Ids, so an Id already shown gets a second row; ChangeItem is the
        /// path that replaces by Id.
        /// </summary>
        public void AddItem(Object obj) {
			if (this.InvokeRequired) {
				AddChangeDelItemInvoker d = new AddChangeDelItemInvoker(AddItem);
				this.Invoke(d, new object[] { obj });
			} else {
				Assistant fs = (Assistant)obj;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    fastList.AddObject(fs);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }

        }
        # region Control events
        private void textBoxFilterData_TextChanged(object sender, EventArgs e)
        {
            TimedFilter(fastList, textBoxFilterData.Text, comboBox16.SelectedIndex);
        }

        /// <summary>
        /// matchKind follows comboBox16's item order: 0 contains, 1 prefix, 2 regex. Empty text or
        /// any other index leaves filter null, which clears highlighting and shows all rows.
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
            {
                olv.DefaultRenderer = null;
            }
            else
            {
                // ModelFilter below hides non-matching rows; this renderer marks the matched text
                // in the rows that stay.
                olv.DefaultRenderer = new HighlightTextRenderer(filter);
            }

            // Column 0 with its own highlighting renderer does not use DefaultRenderer, so it gets
            // the same filter, or null, directly.
            HighlightTextRenderer highlightingRenderer = olv.GetColumn(0).Renderer as HighlightTextRenderer;
            if (highlightingRenderer != null)
                highlightingRenderer.Filter = filter;

            Stopwatch sw = new Stopwatch();
            sw.Start();
            olv.ModelFilter = filter;
            sw.Stop();
        }
        /// <summary>
        /// Reapplies the current text under the new match mode; the called handler ignores its
        /// arguments.
        /// </summary>
        private void comboBox16_SelectedIndexChanged(object sender, EventArgs e) {
            textBoxFilterData_TextChanged(null, null);
        }

        /// <summary>
        /// BuildList rebuilds the rows so the new ShowGroups takes effect; on older systems only a
        /// message appears.
        /// </summary>
        private void checkBox20_CheckedChanged(object sender, EventArgs e) {
            if (ObjectListView.IsVistaOrLater || ObjectListView.IsWin7OrLater) {
                fastList.ShowGroups = checkBox20.Checked;
                fastList.BuildList();
            }
            else {
                MessageBox.Show("Sorry. Groups on virtual lists only works on Vista and later", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        private void comboBox10_SelectedIndexChanged(object sender, EventArgs e) {
            ChangeView(fastList, (ComboBox)sender);
        }
        /// <summary>
        /// Index order matches comboBox10's items: 0 small icons, 1 large icons, 2 list, 3 tile, 4
        /// details; -1 changes nothing.
        /// </summary>
        private void ChangeView(nav.listv.ObjectListView listview, ComboBox comboBox) {
            // Tile on a virtual list returns before the switch, and fastList is virtual, so here
            // index 3 only shows the message. A non-virtual list loses its check boxes first.
            if (comboBox.SelectedIndex == 3) {
                if (listview.VirtualMode) {
                    MessageBox.Show("Sorry, Microsoft says that virtual lists can't use Tile view.",
                        "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (listview.CheckBoxes) {
                    MessageBox.Show("Microsoft says that Tile view can't have checkboxes, so CheckBoxes have been turned off on this list.",
                        "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    listview.CheckBoxes = false;
                }
            }

            switch (comboBox.SelectedIndex) {
                case 0:
                    listview.View = global::System.Windows.Forms.View.SmallIcon;
                    break;
                case 1:
                    listview.View = global::System.Windows.Forms.View.LargeIcon;
                    break;
                case 2:
                    listview.View = global::System.Windows.Forms.View.List;
                    break;
                case 3:
                    listview.View = global::System.Windows.Forms.View.Tile;
                    break;
                case 4:
                    listview.View = global::System.Windows.Forms.View.Details;
                    break;

            }
        }
        # endregion
	}
}
