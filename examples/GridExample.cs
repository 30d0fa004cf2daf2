/*
 * Runs a BrarovoGridView over three products in a shown form. It binds five columns by field name,
 * formats Price and Date, groups by Group with a count under Name, and puts a price sum in the
 * footer. It copies two selected rows and pastes them with the default loader, then pastes one
 * Name value with the cell loader. It then lists the products, exports the view and prints each
 * brick tree with its text, value and format strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraPrinting;
using Brarovo.Windows.Forms.Controls.BrarovoGrid;
using Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard;

namespace Brarovo.Examples
{
    /// <summary>
    /// A grid over three products copies two rows, pastes them, pastes one cell and exports.
    /// </summary>
    internal static class GridExample
    {
        public sealed class Product
        {
            public string Group { get; set; }
            public string Name { get; set; }
            public decimal Price { get; set; }
            public bool Active { get; set; }
            public DateTime Date { get; set; }

            /// <summary>
            /// Used both by the AfterPasteObject handler and by the final listing; {4:d} gives the
            /// short date of the current culture.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0} {1} {2} {3} {4:d}", Group, Name, Price, Active, Date);
            }
        }

        public static void Run()
        {
            var products = new List<Product>
            {
                new Product { Group = "Напитки", Name = "Чай", Price = 120.5m, Active = true, Date = new DateTime(2026, 12, 1) },
                new Product { Group = "Напитки", Name = "Кофе", Price = 180m, Active = false, Date = new DateTime(2026, 12, 2) },
                new Product { Group = "Выпечка", Name = "Булка", Price = 45.25m, Active = true, Date = new DateTime(2026, 12, 3) }
            };
            var view = new BrarovoGridView { DataSource = products };
            var grid = new GridControl { MainView = view, Dock = DockStyle.Fill };
            // Each BoundedDataId is set to its field name, so copied values are keyed by the same
            // names CellData uses later; the cast relies on the view's BrarovoGridColumnCollection
            // creating BrarovoGridColumn columns.
            foreach (var field in new[] { "Group", "Name", "Price", "Active", "Date" })
            {
                ((BrarovoGridColumn)view.Columns.AddField(field)).BoundedDataId = field;
            }
            view.Columns["Price"].DisplayFormat.FormatType = FormatType.Numeric;
            // n3 shows three decimals in the cells, for example 120.5 as 120.500, while the footer
            // sum uses n2; over the three starting rows that sum is 120.5 + 180 + 45.25 = 345.75.
            view.Columns["Price"].DisplayFormat.FormatString = "n3";
            view.Columns["Price"].Summary.Add(new GridColumnSummaryItem { SummaryType = SummaryItemType.Sum, FieldName = "Price", DisplayFormat = "Итого {0:n2}" });
            view.Columns["Date"].DisplayFormat.FormatType = FormatType.DateTime;
            view.Columns["Date"].DisplayFormat.FormatString = "d";
            view.Columns["Group"].GroupIndex = 0;
            // Counts the Name values of each group and shows the count under the Name column in
            // that group's footer, for example "2 шт." for Напитки.
            view.GroupSummary.Add(new GridGroupSummaryItem { SummaryType = SummaryItemType.Count, FieldName = "Name", ShowInGroupColumnFooter = view.Columns["Name"], DisplayFormat = "{0} шт." });
            view.AfterPasteObject += (sender, e) => Console.WriteLine("pasted: {0}", e.Value);
            var form = new Form { Text = "Brarovo grid" };
            form.Controls.Add(grid);
            form.Show();

            // Grouping puts Выпечка ahead of Напитки in handle order, so handle 0 is Булка and
            // handle 2 is Кофе (list indexes 2 and 1), and the focused handle 1 below is Чай.
            view.SelectRow(0);
            view.SelectRow(2);
            view.GridClipboard.Copy();
            view.FocusedRowHandle = 1;
            Console.WriteLine("paste rows, added at: {0}", string.Join(", ", view.GridClipboard.Paste()));

            // Writes a one-entry record to the clipboard directly, so the next Paste reads this
            // Name value and not the copied rows.
            new BrarovoGridClipboardHandler().CopyToClipboard(CellData("Name", "Капучино"));
            view.FocusedColumn = view.Columns["Name"];
            // Per the DataLoader property, this loader pastes into a cell rather than as whole
            // rows.
            view.GridClipboard.DataLoader = new BrarovoGridClipboardDataCellLoader();
            Console.WriteLine("paste cell, changed: {0}", string.Join(", ", view.GridClipboard.Paste()));
            Console.WriteLine("rows:");
            products.ForEach(product => Console.WriteLine("  " + product));

            Console.WriteLine("export:");
            // Export returns the drawn bricks; each top-level brick is either a text brick or a
            // panel whose inner bricks are walked recursively.
            foreach (var brick in view.Export().Bricks)
            {
                Print(brick, "  ");
            }
            form.Close();
        }

        private static BrarovoClipboardData CellData(string key, object value)
        {
            var data = new BrarovoClipboardData();
            data.DataSource.Add(new Dictionary<string, object> { { key, value } });
            return data;
        }

        /// <summary>
        /// Any brick that is not a TextBrick is cast to IPanelBrick, so another kind of brick would
        /// throw InvalidCastException; each nesting level adds two spaces of indent.
        /// </summary>
        private static void Print(IVisualBrick brick, string indent)
        {
            var text = brick as TextBrick;
            if (text != null)
            {
                Console.WriteLine("{0}text '{1}' value '{2}' format '{3}' xlsx '{4}'", indent, text.Text, text.TextValue, text.TextValueFormatString, text.XlsxFormatString);
                return;
            }
            Console.WriteLine("{0}panel", indent);
            foreach (var inner in ((IPanelBrick)brick).Bricks.Cast<IVisualBrick>())
            {
                Print(inner, indent + "  ");
            }
        }
    }
}
