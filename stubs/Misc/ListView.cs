// Stand-in for the outside list-view library nav.listv: a WinForms ListView that shows model
// objects, one row each, their values read by property name (AspectName); with sorting by column,
// a text filter, column visibility and order, and a right-click event that can hand back a menu.
// With OwnerDraw set, as every caller sets it, each cell is drawn with the image its column's
// ImageGetter gives before its text. Virtual mode is the callers' setting only: the rows are plain
// ListView items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace nav.listv
{
    public delegate object ImageGetterDelegate(object rowObject);

    public interface IRenderer { }

    public interface IModelFilter { bool Filter(object modelObject); }

    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }
        public string AspectToStringFormat { get; set; }
        public ImageGetterDelegate ImageGetter { get; set; }
        public bool IsVisible { get; set; } = true;
        public int LastDisplayIndex { get; set; } = -1;
        public IRenderer Renderer { get; set; }
        public HorizontalAlignment HeaderTextAlign { get; set; }
        public bool IsEditable { get; set; }
        public bool UseInitialLetterForGroup { get; set; }

        /// <summary>
        /// The text of the model's aspect, formatted with AspectToStringFormat; "" without one.
        /// </summary>
        internal string GetText(object model)
        {
            if (model == null || string.IsNullOrEmpty(AspectName)) return "";
            var property = model.GetType().GetProperty(AspectName);
            var value = property != null ? property.GetValue(model, null) : null;
            if (value == null) return "";
            return string.IsNullOrEmpty(AspectToStringFormat) ? Convert.ToString(value, CultureInfo.CurrentCulture) : string.Format(AspectToStringFormat, value);
        }

        internal object GetValue(object model)
        {
            var property = model == null || string.IsNullOrEmpty(AspectName) ? null : model.GetType().GetProperty(AspectName);
            return property != null ? property.GetValue(model, null) : null;
        }
    }

    public class CellRightClickEventArgs : EventArgs
    {
        internal CellRightClickEventArgs(int rowIndex, int columnIndex) { RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public int RowIndex { get; private set; }
        public int ColumnIndex { get; private set; }
        public ContextMenuStrip MenuStrip { get; set; }
    }

    /// <summary>
    /// Keeps a row when any shown column's text contains, starts with or matches (as a regular
    /// expression) one of the texts, ignoring case.
    /// </summary>
    public class TextMatchFilter : IModelFilter
    {
        private readonly ObjectListView _list;
        private readonly Func<string, bool> _match;

        private TextMatchFilter(ObjectListView list, Func<string, bool> match) { _list = list; _match = match; }

        public static TextMatchFilter Contains(ObjectListView olv, params string[] texts)
        {
            return new TextMatchFilter(olv, s => texts.Any(t => s.IndexOf(t ?? "", StringComparison.CurrentCultureIgnoreCase) >= 0));
        }

        public static TextMatchFilter Prefix(ObjectListView olv, params string[] texts)
        {
            return new TextMatchFilter(olv, s => texts.Any(t => s.StartsWith(t ?? "", StringComparison.CurrentCultureIgnoreCase)));
        }

        public static TextMatchFilter Regex(ObjectListView olv, params string[] texts)
        {
            var patterns = texts.Select(t =>
            {
                try { return new System.Text.RegularExpressions.Regex(t ?? "", System.Text.RegularExpressions.RegexOptions.IgnoreCase); }
                catch (ArgumentException) { return null; }
            }).Where(r => r != null).ToList();
            return new TextMatchFilter(olv, s => patterns.Any(r => r.IsMatch(s)));
        }

        public bool Filter(object modelObject)
        {
            return _list.Columns.OfType<OLVColumn>().Any(c => _match(c.GetText(modelObject)));
        }
    }

    public class HighlightTextRenderer : IRenderer
    {
        public HighlightTextRenderer() { }
        public HighlightTextRenderer(TextMatchFilter filter) { Filter = filter; }
        public TextMatchFilter Filter { get; set; }
    }

    public static class FilterMenuBuilder
    {
        public static string APPLY_LABEL = "Apply";
        public static string CLEAR_ALL_FILTERS_LABEL = "Clear all filters";
        public static string FILTERING_LABEL = "Filtering";
        public static string SELECT_ALL_LABEL = "Select all";
    }

    public class ObjectListView : ListView, ISupportInitialize
    {
        private readonly List<object> _objects = new List<object>();
        private bool _initializing;

        public ObjectListView()
        {
            View = View.Details;
            FullRowSelect = true;
            ColumnClick += (s, e) =>
            {
                var column = GetColumn(e.Column);
                PrimarySortOrder = PrimarySortColumn == column && PrimarySortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
                PrimarySortColumn = column;
                BuildList();
            };
            MouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Right) return;
                var hit = HitTest(e.Location);
                int row = hit.Item != null ? hit.Item.Index : -1;
                int column = hit.Item != null && hit.SubItem != null ? hit.Item.SubItems.IndexOf(hit.SubItem) : -1;
                var args = new CellRightClickEventArgs(row, column);
                CellRightClick?.Invoke(this, args);
                if (args.MenuStrip != null) args.MenuStrip.Show(this, e.Location);
            };
        }

        public static bool IsVistaOrLater { get { return true; } }
        public static bool IsWin7OrLater { get { return true; } }

        public event EventHandler<CellRightClickEventArgs> CellRightClick;

        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
        public OLVColumn PrimarySortColumn { get; set; }
        public SortOrder PrimarySortOrder { get; set; }
        public IRenderer DefaultRenderer { get; set; }
        public bool UseFiltering { get; set; }

        private IModelFilter _filter;
        public IModelFilter ModelFilter { get { return _filter; } set { _filter = value; BuildList(); } }

        public new bool VirtualMode { get; set; }
        public string EmptyListMsg { get; set; }
        public bool UseHotItem { get; set; }
        public Color AlternateRowBackColor { get; set; }
        public bool UseAlternatingBackColors { get; set; }
        public Color SelectedColumnTint { get; set; }
        public bool CellEditEnterChangesRows { get; set; }
        public bool CellEditTabChangesRows { get; set; }
        public bool ShowCommandMenuOnRightClick { get; set; }
        public string MenuLabelSortAscending { get; set; }
        public string MenuLabelSortDescending { get; set; }
        public string MenuLabelGroupBy { get; set; }
        public string MenuLabelLockGroupingOn { get; set; }
        public string MenuLabelUnlockGroupingOn { get; set; }
        public string MenuLabelTurnOffGroups { get; set; }
        public string MenuLabelUnsort { get; set; }
        public string MenuLabelColumns { get; set; }
        public string MenuLabelSelectColumns { get; set; }

        /// <summary>
        /// All model objects, also those the filter hides; a copy, so callers may change the list
        /// while they walk it.
        /// </summary>
        public IEnumerable Objects { get { return _objects.ToList(); } }

        public IList SelectedObjects { get { return SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToList(); } }

        public void AddObject(object model) { _objects.Add(model); BuildList(); }
        public void AddObjects(ICollection models) { _objects.AddRange(models.Cast<object>()); BuildList(); }
        public void RemoveObject(object model) { _objects.Remove(model); BuildList(); }
        public void RemoveObjects(ICollection models) { foreach (var m in models.Cast<object>().ToList()) _objects.Remove(m); BuildList(); }
        public void ClearObjects() { _objects.Clear(); BuildList(); }

        public OLVColumn GetColumn(int index) { return (OLVColumn)Columns[index]; }

        public new void Sort() { BuildList(); }

        /// <summary>
        /// Shows the visible columns of AllColumns in the order of their LastDisplayIndex.
        /// </summary>
        public void RebuildColumns()
        {
            var shown = AllColumns.Where(c => c.IsVisible).Select((c, i) => new { c, i }).OrderBy(x => x.c.LastDisplayIndex < 0 ? x.i : x.c.LastDisplayIndex).Select(x => x.c).ToArray();
            BeginUpdate();
            Columns.Clear();
            Columns.AddRange(shown);
            EndUpdate();
            BuildList();
        }

        /// <summary>
        /// Makes the rows anew from the model objects: filtered, then sorted.
        /// </summary>
        public void BuildList()
        {
            if (_initializing || IsDisposed) return;
            var columns = Columns.OfType<OLVColumn>().ToList();
            IEnumerable<object> rows = _objects;
            if (ModelFilter != null) rows = rows.Where(ModelFilter.Filter);
            if (PrimarySortColumn != null && PrimarySortOrder != SortOrder.None)
            {
                var key = PrimarySortColumn;
                rows = PrimarySortOrder == SortOrder.Descending ? rows.OrderByDescending(o => key.GetValue(o) as IComparable ?? key.GetText(o)) : rows.OrderBy(o => key.GetValue(o) as IComparable ?? key.GetText(o));
            }
            BeginUpdate();
            Items.Clear();
            foreach (var model in rows.ToList())
            {
                var item = new ListViewItem(columns.Count > 0 ? columns[0].GetText(model) : model.ToString()) { Tag = model };
                for (int i = 1; i < columns.Count; i++) item.SubItems.Add(columns[i].GetText(model));
                Items.Add(item);
            }
            EndUpdate();
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e) { e.DrawDefault = true; }

        protected override void OnDrawItem(DrawListViewItemEventArgs e) { }

        /// <summary>
        /// A cell: its background, the image its column's ImageGetter gives (an index into
        /// SmallImageList), then its text. The first cell's bounds may span the row, so they are
        /// cut to the column's width.
        /// </summary>
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            var bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Header.Width, e.Bounds.Height);
            e.Graphics.FillRectangle(e.Item.Selected ? SystemBrushes.Highlight : SystemBrushes.Window, bounds);
            var getter = ((OLVColumn)e.Header).ImageGetter;
            var image = getter != null ? getter(e.Item.Tag) : null;
            if (image is int && SmallImageList != null)
            {
                SmallImageList.Draw(e.Graphics, bounds.X, bounds.Y + (bounds.Height - SmallImageList.ImageSize.Height) / 2, (int)image);
                bounds.X += SmallImageList.ImageSize.Width;
                bounds.Width -= SmallImageList.ImageSize.Width;
            }
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, Font, bounds, e.Item.Selected ? SystemColors.HighlightText : ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
        }

        public void BeginInit() { _initializing = true; }
        public void EndInit() { _initializing = false; }
    }

    public class FastObjectListView : ObjectListView { }
}
