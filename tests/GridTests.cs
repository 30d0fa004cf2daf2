/*
 * Tests a DevExpress-based grid view bound to a list of three rows. It covers copying selected
 * rows to the clipboard as XML, pasting records as new rows or into the focused cell, the column
 * type the view creates, and export formatting of cells, group footers and the total footer. The
 * constructor builds the view that every test uses. Its columns carry lowercase ids that serve as
 * record keys, and its Note column refuses paste. xUnit builds a new instance for each test, so
 * each test gets a fresh list and view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraPrinting;
using Brarovo.Framework.UI.BrarovoGrid;
using Brarovo.Windows.Forms.Controls.BrarovoGrid;
using Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard;
using Xunit;

namespace Brarovo.Tests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel with each other, which keeps tests in
    /// this collection from using the system clipboard at the same time.
    /// </summary>
    [Collection("Clipboard")]
    public class GridTests
    {
        /// <summary>
        /// Pasting counts the paste callbacks: a start adds 1 and an end adds 10, so a value of 11
        /// means exactly one start and one end ran for the record.
        /// </summary>
        public sealed class Row : IClipboardDataRecord
        {
            public string Name { get; set; }
            public decimal Price { get; set; }
            public bool Active { get; set; }
            public string Note { get; set; }
            public int Pasting;
            public void ClipboardStartPasteRecord() { Pasting++; }
            public void ClipboardEndPasteRecord() { Pasting += 10; }
        }

        /// <summary>
        /// Row "b" leaves Active at false, which gives the export test a group of one false row and
        /// a group of two true rows.
        /// </summary>
        private readonly List<Row> rows = new List<Row>
        {
            new Row { Name = "a", Price = 1.5m, Active = true, Note = "x" },
            new Row { Name = "b", Price = 2m, Note = "y" },
            new Row { Name = "c", Price = 3m, Active = true, Note = "z" }
        };

        private readonly BrarovoGridView view;

        public GridTests()
        {
            // Binding through a BindingSource onto the list lets pasted rows land in the list
            // itself, which the paste test checks.
            view = new BrarovoGridView { DataSource = new BindingSource { DataSource = rows } };
            // The lowercase BoundedDataId of each column is the key its value gets in clipboard
            // records, e.g. "price" for Price.
            foreach (var field in new[] { "Name", "Price", "Active", "Note" })
                ((BrarovoGridColumn)view.Columns.AddField(field)).BoundedDataId = field.ToLower();
            ((BrarovoGridColumn)view.Columns["Note"]).AllowPaste = false;
        }

        /// <summary>
        /// Each dictionary becomes one clipboard record, in the given order.
        /// </summary>
        private static BrarovoClipboardData Data(params Dictionary<string, object>[] records)
        {
            var data = new BrarovoClipboardData();
            data.DataSource.AddRange(records);
            return data;
        }

        [Fact]
        public void CopyPutsSelectedRowsOnClipboardAsXml()
        {
            ((BrarovoGridColumn)view.Columns["Note"]).AllowCopy = false;
            // Rows 0 and 2 are selected, so only "a" and "c" are copied, in that order.
            view.SelectRow(0);
            view.SelectRow(2);

            view.GridClipboard.Copy();

            // The copy is stored on the clipboard as a BrarovoGridXMLClipBoard whose XmlString
            // holds the serialized data.
            var xml = ((BrarovoGridXMLClipBoard)Clipboard.GetDataObject().GetData(typeof(BrarovoGridXMLClipBoard))).XmlString;
            Assert.StartsWith("<BrarovoClipboardData", xml);
            // Reading the clipboard back yields one dictionary per copied row, keyed by column id.
            var copied = new BrarovoGridClipboardHandler().LoadFromClipboard().DataSource;
            Assert.Equal(new object[] { "a", 1.5m, true, "c", 3m, true }, copied.SelectMany(record => new[] { record["name"], record["price"], record["active"] }));
            Assert.False(copied[0].ContainsKey("note"));
        }

        [Fact]
        public void PasteInsertsRowsAtFocusedRowIntoPasteColumns()
        {
            var pasted = new List<Row>();
            // Any record that maps to a Row named "skip" is cancelled before insertion.
            view.BeforePasteObject += (sender, info) => info.Cancel = ((Row)info.Item).Name == "skip";
            view.AfterPasteObject += (sender, e) => pasted.Add((Row)e.Value);
            // Focused handle 1 is row "b", so the inserted row goes in before it at index 1.
            view.FocusedRowHandle = 1;

            // The first record mixes an uppercase key, a Note value that the column refuses and a
            // key with no column; the second is cancelled and the third is empty. Only the first
            // is expected to be inserted, at handle 1, with Name set from "NAME", Price 9, Note
            // left null and both paste callbacks run once.
            var added = new BrarovoGridClipboardDataLoader().LoadData(Data(
                new Dictionary<string, object> { { "NAME", "new" }, { "price", 9m }, { "note", "n" }, { "unknown", 1 } },
                new Dictionary<string, object> { { "name", "skip" } },
                new Dictionary<string, object>()), view.GridClipboard, view);

            Assert.Equal(new[] { 1 }, added);
            Assert.Equal(new[] { "a", "new", "b", "c" }, rows.Select(row => row.Name));
            Assert.Equal(9m, rows[1].Price);
            Assert.Null(rows[1].Note);
            Assert.Equal(11, rows[1].Pasting);
            // AfterPasteObject is expected for the inserted and the cancelled record but not for
            // the empty one.
            Assert.Equal(new[] { "new", "skip" }, pasted.Select(row => row.Name));
        }

        [Fact]
        public void PasteCellWritesFocusedCellWhenTypeFits()
        {
            var loader = new BrarovoGridClipboardDataCellLoader();
            // Handle 2 with the Price column focuses the cell of row "c".
            view.FocusedRowHandle = 2;
            view.FocusedColumn = view.Columns["Price"];

            // A decimal fits the decimal column, so the write succeeds and handle 2 is returned.
            Assert.Equal(new[] { 2 }, loader.LoadData(Data(new Dictionary<string, object> { { "price", 7m } }), view.GridClipboard, view));
            // A string and a null do not fit Price, and the Unbound column gets no BoundedDataId,
            // so the test expects none of the next three calls to change the price set by the
            // first call.
            loader.LoadData(Data(new Dictionary<string, object> { { "price", "text" } }), view.GridClipboard, view);
            loader.LoadData(Data(new Dictionary<string, object> { { "price", null } }), view.GridClipboard, view);
            view.FocusedColumn = view.Columns.AddField("Unbound");
            loader.LoadData(Data(new Dictionary<string, object> { { "price", 8m } }), view.GridClipboard, view);

            Assert.Equal(7m, rows[2].Price);
        }

        [Fact]
        public void ColumnsAddedToViewAreBrarovoColumns()
        {
            // AddField on this view is expected to create a BrarovoGridColumn with copy, paste and
            // field-chooser flags on by default and a Column property returning the column itself.
            var column = Assert.IsType<BrarovoGridColumn>(view.Columns.AddField("Extra"));
            Assert.True(column.AllowCopy && column.AllowPaste && column.AddToFieldChooser);
            Assert.Same(column, column.Column);
        }

        [Fact]
        public void ExportFormatsCellsFooterAndGroupFooters()
        {
            // The culture is a static setting; it is set to the invariant culture so the expected
            // results do not depend on the machine culture.
            BrarovoGridExportFormatter.XlsFormattingCulture = CultureInfo.InvariantCulture;
            view.Columns["Price"].DisplayFormat.FormatType = FormatType.Numeric;
            view.Columns["Price"].DisplayFormat.FormatString = "n3";
            // The total footer sums Price: 1.5 + 2 + 3 = 6.5, shown with n3 as "6.500". The markup
            // is expected in TextValueFormatString but not in the text.
            view.Columns["Price"].Summary.Add(new GridColumnSummaryItem { SummaryType = SummaryItemType.Sum, FieldName = "Price", DisplayFormat = "<b>{0:n3}</b>" });
            view.Columns["Note"].DisplayFormat.FormatType = FormatType.Custom;
            view.Columns["Note"].DisplayFormat.FormatString = "[{0}]";
            // The custom format wraps Note as "[y]", using a ru-RU format provider.
            view.Columns["Note"].DisplayFormat.Format = new CultureInfo("ru-RU");
            // Grouping by Active puts the false group (row "b") first, so the first four text
            // bricks are row "b"'s cells, including the text shown for false.
            view.Columns["Active"].GroupIndex = 0;
            // The group count is shown in the Name column's group footer, giving "1 pcs" for the
            // false group and "2 pcs" for the true one.
            view.GroupSummary.Add(new GridGroupSummaryItem { SummaryType = SummaryItemType.Count, FieldName = "Name", ShowInGroupColumnFooter = view.Columns["Name"], DisplayFormat = "{0} pcs" });

            var bricks = view.Export().Bricks;

            var cells = bricks.OfType<TextBrick>().ToList();
            Assert.Equal(new[] { "b", "2.000", "Нет", "[y]" }, cells.Take(4).Select(brick => brick.Text));
            // The n3 display format is expected to map to the Excel number format "#,##0.000".
            Assert.Equal("#,##0.000", cells[1].XlsxFormatString);
            // For the custom-formatted Note, the exported value is the formatted text itself.
            Assert.Equal(cells[3].Text, cells[3].TextValue);
            // Each footer is a panel holding one text brick: panels 0 and 1 are the group footers
            // and panel 2 is the total footer.
            var panels = bricks.OfType<IPanelBrick>().Select(panel => panel.Bricks.Cast<TextBrick>().Single()).ToList();
            Assert.Equal(new object[] { "1 pcs", 1, "{0} pcs" }, new[] { panels[0].Text, panels[0].TextValue, panels[0].TextValueFormatString });
            Assert.Equal("2 pcs", panels[1].Text);
            Assert.Equal(new object[] { "6.500", 6.5m, "<b>{0:n3}</b>", "#,##0.000" }, new[] { panels[2].Text, panels[2].TextValue, panels[2].TextValueFormatString, panels[2].XlsxFormatString });

            // With "n2" the test expects no Excel format on the Price cell.
            view.Columns["Price"].DisplayFormat.FormatString = "n2";
            Assert.Null(view.Export().Bricks.OfType<TextBrick>().ElementAt(1).XlsxFormatString);
        }
    }
}
