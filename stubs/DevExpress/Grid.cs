// Stand-in for the DevExpress grid: a plain WinForms control whose view holds columns over a
// list, a focused row and column, a selection, grouping by one column with group summaries,
// column footer summaries, and a print/export that walks the rows through its print info.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid
{
    public class GridControl : Control
    {
        public const int NewItemRowHandle = -2147483647;
        public const int InvalidRowHandle = -2147483648;
        private GridView mainView;

        public GridView MainView
        {
            get { return mainView; }
            set { mainView = value; value.GridControl = this; }
        }

        public object DataSource
        {
            get { return mainView.DataSource; }
            set { mainView.DataSource = value; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (mainView != null)
                mainView.RaiseKeyDown(e);
        }
    }

    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }

    public class GridSummaryItem
    {
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
        public object SummaryValue { get; internal set; }

        public string GetDisplayText(object value, bool includeFieldName)
        {
            return string.Format(DisplayFormat ?? "{0}", value);
        }

        internal object Calculate(IEnumerable<object> values)
        {
            var list = values.ToList();
            switch (SummaryType)
            {
                case SummaryItemType.Count: return list.Count;
                case SummaryItemType.Sum: return list.Sum(v => Convert.ToDecimal(v));
                case SummaryItemType.Average: return list.Count == 0 ? (object)null : list.Average(v => Convert.ToDecimal(v));
                case SummaryItemType.Min: return list.Min();
                case SummaryItemType.Max: return list.Max();
                default: return null;
            }
        }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
    }

    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridColumn ShowInGroupColumnFooter { get; set; }
    }

    public class GridColumnSummaryItemCollection : List<GridColumnSummaryItem>
    {
        public int ActiveCount
        {
            get { return this.Count(item => item.SummaryType != SummaryItemType.None); }
        }

        public new GridSummaryItem this[int index]
        {
            get { return base[index]; }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public GridColumn()
        {
            Visible = true;
            Width = 75;
            GroupIndex = -1;
            DisplayFormat = new FormatInfo();
            Summary = new GridColumnSummaryItemCollection();
        }

        public ColumnView View { get; internal set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; }
        /// <summary>0 groups the view by this column; -1 does not.</summary>
        public int GroupIndex { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public FormatInfo DisplayFormat { get; private set; }
        public GridColumnSummaryItemCollection Summary { get; private set; }
        /// <summary>The cell editor; when null, a check box for bool fields and a text box otherwise.</summary>
        public RepositoryItem ColumnEdit { get; set; }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> columns = new List<GridColumn>();
        private readonly ColumnView view;

        public GridColumnCollection(ColumnView view)
        {
            this.view = view;
        }

        protected virtual GridColumn CreateColumn()
        {
            return new GridColumn();
        }

        public GridColumn AddField(string fieldName)
        {
            var column = CreateColumn();
            column.FieldName = fieldName;
            column.Caption = fieldName;
            column.View = view;
            columns.Add(column);
            return column;
        }

        public int Count { get { return columns.Count; } }
        public GridColumn this[int index] { get { return columns[index]; } }
        public GridColumn this[string fieldName] { get { return columns.FirstOrDefault(c => c.FieldName == fieldName); } }

        public IEnumerator<GridColumn> GetEnumerator() { return columns.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnView
    {
        private readonly HashSet<int> selectedRows = new HashSet<int>();

        public ColumnView()
        {
            Columns = CreateColumnCollection();
        }

        protected virtual GridColumnCollection CreateColumnCollection()
        {
            return new GridColumnCollection(this);
        }

        public event KeyEventHandler KeyDown;
        public GridControl GridControl { get; internal set; }
        public GridColumnCollection Columns { get; private set; }
        /// <summary>A list, or a BindingSource over one.</summary>
        public object DataSource { get; set; }
        public int FocusedRowHandle { get; set; }
        public GridColumn FocusedColumn { get; set; }

        /// <summary>
        /// A source that does not implement IList, such as a DataTable, gives no rows here, whereas
        /// DevExpress binds it through IListSource.
        /// </summary>
        protected IList List { get { return DataSource as IList ?? new object[0]; } }
        public int RowCount { get { return List.Count; } }

        /// <summary>
        /// Only the first column with a GroupIndex of 0 or more groups the rows here, giving a
        /// single grouping level, whereas DevExpress groups by several columns ordered by
        /// GroupIndex.
        /// </summary>
        public GridColumn GroupColumn
        {
            get { return Columns.FirstOrDefault(column => column.GroupIndex >= 0); }
        }

        /// <summary>List indexes in row-handle order: grouped rows stand together, sorted by group value.</summary>
        protected List<int> RowOrder()
        {
            var indexes = Enumerable.Range(0, RowCount);
            var group = GroupColumn;
            return (group == null ? indexes : indexes.OrderBy(i => GetListValue(i, group), Comparer<object>.Default)).ToList();
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < RowCount;
        }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? RowOrder()[rowHandle] : GridControl.InvalidRowHandle;
        }

        public object GetRow(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? List[GetDataSourceRowIndex(rowHandle)] : null;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return IsValidRowHandle(rowHandle) ? GetListValue(GetDataSourceRowIndex(rowHandle), column) : null;
        }

        protected object GetListValue(int index, GridColumn column)
        {
            var row = List[index];
            // Unbound columns read as null here, whereas DevExpress fills them through the view's
            // CustomUnboundColumnData event or an expression.
            var property = column.UnboundType == UnboundColumnType.Bound ? TypeDescriptor.GetProperties(row)[column.FieldName] : null;
            return property == null ? null : property.GetValue(row);
        }

        public void SelectRow(int rowHandle)
        {
            selectedRows.Add(rowHandle);
        }

        public void ClearSelection()
        {
            selectedRows.Clear();
        }

        /// <summary>The selected rows in order; the focused row when none is selected.</summary>
        public int[] GetSelectedRows()
        {
            var rows = selectedRows.Where(IsValidRowHandle).OrderBy(h => h).ToArray();
            return rows.Length > 0 || !IsValidRowHandle(FocusedRowHandle) ? rows : new[] { FocusedRowHandle };
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            var handler = KeyDown;
            if (handler != null)
                handler(this, e);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsPrint
    {
        public bool PrintFooter = true, ExpandAllGroups = true, PrintHorzLines = true, PrintVertLines = true;
    }

    public class GridOptionsView
    {
        public GroupFooterShowMode GroupFooterShowMode = GroupFooterShowMode.VisibleIfExpanded;
    }

    public class GridView : ColumnView
    {
        public GridView()
        {
            OptionsPrint = new GridOptionsPrint();
            OptionsView = new GridOptionsView();
            GroupSummary = new List<GridGroupSummaryItem>();
        }

        public GridOptionsPrint OptionsPrint { get; private set; }
        public GridOptionsView OptionsView { get; private set; }
        public List<GridGroupSummaryItem> GroupSummary { get; private set; }

        /// <summary>Group rows have negative handles, -1 for the first group; data rows are 0 and up.</summary>
        public int GetParentRowHandle(int rowHandle)
        {
            var group = GroupColumn;
            if (group == null || !IsValidRowHandle(rowHandle))
                return GridControl.InvalidRowHandle;
            var values = RowOrder().Take(rowHandle + 1).Select(index => GetListValue(index, group)).ToList();
            return -(values.Where((value, h) => h == 0 || !Equals(value, values[h - 1])).Count());
        }

        /// <summary>Group rows are expanded; data rows have nothing to expand.</summary>
        public bool GetRowExpanded(int rowHandle)
        {
            // Group rows always count as expanded here, whereas DevExpress reports each group's
            // own state, which can be collapsed.
            return rowHandle < 0 && rowHandle != GridControl.InvalidRowHandle;
        }

        public bool IsShowRowFooterCell(int rowHandle, GridColumn column)
        {
            return GroupSummary.Any(item => item.ShowInGroupColumnFooter == column);
        }

        /// <summary>The group summary shown under the column, and its value over the row's group.</summary>
        public DictionaryEntry GetRowSummaryItem(int rowHandle, GridColumn column)
        {
            var item = GroupSummary.FirstOrDefault(i => i.ShowInGroupColumnFooter == column);
            if (item == null)
                return new DictionaryEntry();
            var group = rowHandle < 0 ? rowHandle : GetParentRowHandle(rowHandle);
            var rows = Enumerable.Range(0, RowCount).Where(h => GetParentRowHandle(h) == group);
            return new DictionaryEntry(item, item.Calculate(rows.Select(h => GetRowCellValue(h, Columns[item.FieldName]))));
        }

        public string GetRowFooterCellText(int rowHandle, GridColumn column)
        {
            var entry = GetRowSummaryItem(rowHandle, column);
            return entry.Key == null ? string.Empty : ((GridSummaryItem)entry.Key).GetDisplayText(entry.Value, false);
        }

        protected virtual GridViewPrintInfo CreatePrintInfoInstance(BrickGraphics graph)
        {
            return new GridViewPrintInfo(this, graph);
        }

        /// <summary>Prints the view: the bricks of the cells, group footers and footer, in order.</summary>
        public BrickGraphics Export()
        {
            // DevExpress views export to a file or stream in a chosen format; this parameterless
            // Export instead recomputes the column summaries, prints into a new BrickGraphics and
            // returns it.
            foreach (var column in Columns)
                foreach (var item in column.Summary)
                    item.SummaryValue = item.Calculate(Enumerable.Range(0, RowCount).Select(h => GetRowCellValue(h, Columns[item.FieldName ?? column.FieldName])));
            var graph = new BrickGraphics();
            CreatePrintInfoInstance(graph).PrintRows();
            return graph;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridViewInfo
    {
        public int LevelIndent { get { return 20; } }
    }

    public class GridCellInfo
    {
        public GridCellInfo(GridColumn column, int rowHandle, object cellValue, RepositoryItem editor)
        {
            Column = column;
            RowHandle = rowHandle;
            CellValue = cellValue;
            Editor = editor;
        }

        public GridColumn Column { get; private set; }
        public int RowHandle { get; private set; }
        public object CellValue { get; private set; }
        public RepositoryItem Editor { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Printing
{
    public class PrintColumnInfo
    {
        public GridColumn Column { get; set; }
        public Rectangle Bounds { get; set; }
        public int RowIndex { get; set; }
        public int RowCount { get; set; }
    }

    public class GridViewPrintInfo
    {
        private const int RowHeight = 20;
        private readonly BrickGraphics graph;

        public GridViewPrintInfo(GridView view, BrickGraphics graph)
        {
            View = view;
            this.graph = graph;
            ViewViewInfo = new GridViewInfo();
            Bricks = new Dictionary<string, BrickStyle> { { "Row", new BrickStyle() }, { "FooterPanel", new BrickStyle() }, { "GroupFooter", new BrickStyle() } };
            Columns = new List<PrintColumnInfo>();
            var x = 0;
            foreach (var column in view.Columns.Where(c => c.Visible))
            {
                Columns.Add(new PrintColumnInfo { Column = column, Bounds = new Rectangle(x, 0, column.Width, RowHeight), RowCount = 1 });
                x += column.Width;
            }
            MaxRowWidth = x;
        }

        public GridView View { get; private set; }
        public IBrickGraphics Graph { get { return graph; } }
        public GridViewInfo ViewViewInfo { get; private set; }
        public Dictionary<string, BrickStyle> Bricks { get; private set; }
        public List<PrintColumnInfo> Columns { get; private set; }
        public int Y { get; set; }
        public int Indent { get { return 0; } }
        public int MaxRowWidth { get; private set; }
        public int RowLineCount { get { return 1; } }
        /// <summary>While set, text bricks go to the caller's panel instead of the page.</summary>
        public bool UsePanelBrickDisableDrawing { get; set; }

        public int GetFooterPanelHeight() { return RowHeight; }
        public int GetGroupFooterHeight() { return RowHeight; }

        public void SetDefaultBrickStyle(IBrickGraphics graph, BrickStyle style)
        {
            graph.DefaultBrickStyle = style;
        }

        public IVisualBrick DrawBrick(IBrickGraphics graph, string brickType, Rectangle rect)
        {
            IVisualBrick brick = brickType == "PanelBrick" ? (IVisualBrick)new PanelBrick() : new TextBrick();
            ((BrickGraphics)graph).Draw(brick, rect);
            return brick;
        }

        public ITextBrick DrawTextBrick(IBrickGraphics graph, string text, Rectangle rect)
        {
            var brick = new TextBrick { Text = text, Rect = rect, Style = graph.DefaultBrickStyle };
            if (!UsePanelBrickDisableDrawing)
                ((BrickGraphics)graph).Draw(brick, rect);
            return brick;
        }

        public void PrintRows()
        {
            for (var rowHandle = 0; rowHandle < View.RowCount; rowHandle++)
            {
                SetDefaultBrickStyle(Graph, Bricks["Row"]);
                foreach (var info in Columns)
                {
                    var value = View.GetRowCellValue(rowHandle, info.Column);
                    var editor = info.Column.ColumnEdit ?? (value is bool ? new RepositoryItemCheckEdit() : (RepositoryItem)new RepositoryItemTextEdit());
                    var bounds = new Rectangle(info.Bounds.X, Y, info.Bounds.Width, RowHeight);
                    PrintRowCell(rowHandle, new GridCellInfo(info.Column, rowHandle, value, editor), bounds);
                }
                Y += RowHeight;
                var group = View.GetParentRowHandle(rowHandle);
                if (group != GridControl.InvalidRowHandle && (rowHandle == View.RowCount - 1 || View.GetParentRowHandle(rowHandle + 1) != group))
                    PrintRowFooterCore(rowHandle, 1, 1);
            }
            PrintFooterPanel(Graph);
        }

        protected virtual void PrintRowCell(int rowHandle, GridCellInfo cell, Rectangle r)
        {
            var format = cell.Column.DisplayFormat;
            var info = new PrintCellHelperInfo(cell.CellValue, format.GetDisplayText(cell.CellValue), format.FormatString);
            graph.Draw(cell.Editor.GetBrick(info), r);
        }

        protected virtual void PrintRowFooterCore(int prevRowHandle, int level, int fcount)
        {
            SetDefaultBrickStyle(Graph, Bricks["GroupFooter"]);
            foreach (var info in Columns.Where(c => View.IsShowRowFooterCell(prevRowHandle, c.Column)))
                DrawTextBrick(Graph, View.GetRowFooterCellText(prevRowHandle, info.Column), new Rectangle(info.Bounds.X, Y, info.Bounds.Width, RowHeight));
            Y += RowHeight;
        }

        protected virtual void PrintFooterPanel(IBrickGraphics graph)
        {
            SetDefaultBrickStyle(graph, Bricks["FooterPanel"]);
            foreach (var info in Columns)
                foreach (var item in info.Column.Summary.Where(i => i.SummaryType != SummaryItemType.None))
                    DrawTextBrick(graph, item.GetDisplayText(item.SummaryValue, false), new Rectangle(info.Bounds.X, Y, info.Bounds.Width, RowHeight));
        }
    }
}
