/*
 * Customizes how a DevExpress grid view is printed and exported, using an IGridViewPrintInfo for
 * layout and for base cell drawing. Row cells get a temporary editor that sets Excel number
 * formats on numeric cells and formatted text on custom and date cells, and check boxes print as
 * Yes/No. The footer panel and the group footers are panel bricks with one text brick per summary,
 * each carrying the raw value and its format. Layout moves down by adding to printInfo.Y after
 * each panel.
 */
using System.Drawing;
using DevExpress.Data.Mask;
using JetBrains.Annotations;
using DevExpress.Utils;
using DevExpress.Utils.Text;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Printing;
using DevExpress.XtraPrinting;
using Brarovo.Framework.Common;
using Brarovo.Framework.Properties;
using System;
using System.Collections;
using System.Globalization;
using DevExpress.XtraGrid.Columns;
using Brarovo.Framework.UI.Patches;

namespace Brarovo.Windows.Forms.Controls.BrarovoGrid
{
	public class BrarovoGridExportFormatter
	{
		/// <summary>
		/// Culture passed to NumericFormatter.Expand when turning numeric format strings into Excel
		/// format strings; it is shared by every instance.
		/// </summary>
		public static CultureInfo XlsFormattingCulture;
		private readonly IGridViewPrintInfo printInfo;

		internal BrarovoGridExportFormatter(IGridViewPrintInfo printInfo)
		{
			this.printInfo = printInfo;
		}

		internal void PrintRowCell(int rowHandle, GridCellInfo cell, Rectangle r)
		{
			var exportableEditor = cell.Editor;
			try
			{
				// The editor is swapped only for this call and restored in finally, so the grid's
				// own editor is back in place even if drawing throws.
				cell.Editor = GetCustomEditor(cell.Column.DisplayFormat, cell.Editor);
				printInfo.BasePrintRowCell(rowHandle, cell, r);
			}
			finally
			{
				cell.Editor = exportableEditor;
			}
		}

		[NotNull]
		private RepositoryItem GetCustomEditor(FormatInfo formatInfo, RepositoryItem defaultEditor)
		{
			// checkbox export to yes/no
			var itemCheckEdit = defaultEditor as RepositoryItemCheckEdit;
			if (itemCheckEdit != null)
			{
				// A copy is changed rather than the original, so the on-screen check box keeps its
				// display values.
				var exportCheckEdit = new RepositoryItemCheckEdit();
				exportCheckEdit.Assign(itemCheckEdit);
				exportCheckEdit.DisplayValueChecked = Resources.Yes;
				exportCheckEdit.DisplayValueUnchecked = Resources.No;
				return exportCheckEdit;
			}

			// other controls except textbox no need to process
			if (!(defaultEditor is RepositoryItemTextEdit))
			{
				return defaultEditor;
			}

			RepositoryItem customEditor = null;

			string xlsxFormatString = FormatInfoToXlsxFormatString(formatInfo);
			if (xlsxFormatString != null)
			{
				customEditor = new RepositoryItemTextBrickBuilder(
						textBrick => textBrick.XlsxFormatString = xlsxFormatString
						);
			}
			else if (formatInfo.FormatType == FormatType.Custom && formatInfo.Format != null ||
			         formatInfo.FormatType == FormatType.DateTime)
			{
				// Custom formats and dates export their formatted text as the cell value instead
				// of the raw value.
				customEditor = new RepositoryItemTextBrickBuilder(textBrick => textBrick.TextValue = textBrick.Text);
			}
			if (customEditor != null)
			{
				customEditor.Assign(defaultEditor);
			}
			else
			{
				customEditor = defaultEditor;
			}

			return customEditor;
		}

		private string FormatInfoToXlsxFormatString(FormatInfo formatInfo)
		{
			// Numeric formats other than n2 and f2 are expanded to an Excel format string. Any
			// other format yields null.
			if (formatInfo.FormatType == FormatType.Numeric &&
				formatInfo.FormatString.NotIn("n2", "f2"))
			{
				return NumericFormatter.Expand(formatInfo.FormatString, XlsFormattingCulture);
			}
			return null;
		}

		internal void PrintFooterPanel(IBrickGraphics graph)
		{
			if (!printInfo.View.OptionsPrint.PrintFooter)
			{
				return;
			}
			// count is the largest number of active summaries in any one column, and it sets how
			// many summary lines the panel gets.
			int count = 0; //max sum count

			foreach (PrintColumnInfo colInfo in printInfo.Columns)
			{
				if (ColumnHasSummary(colInfo.Column))
				{
					count = Math.Max(colInfo.Column.Summary.ActiveCount, count);
				}
			}
			if (count == 0)
			{
				return;
			}

			int rowHeight = printInfo.GetFooterPanelHeight();
			var rect = Rectangle.Empty;
			// Example: columns with 1 and 3 active summaries, a footer height of 20 and one row
			// line give count 3 and a panel 60 high. The column with one summary leaves its lower
			// two lines empty.
			int groupTotalHeight = rowHeight * printInfo.RowLineCount * count;
			rect.Y = printInfo.Y;
			rect.X = printInfo.Indent;
			rect.Height = groupTotalHeight;
			rect.Width = printInfo.MaxRowWidth;
			printInfo.SetDefaultBrickStyle(graph, printInfo.Bricks["FooterPanel"]);
			var panel = (IPanelBrick)printInfo.DrawBrick(graph, "PanelBrick", rect);
			panel.SeparableHorz = true;
			IList col = panel.Bricks;
			printInfo.UsePanelBrickDisableDrawing = true;

			// Cloned so that the padding change does not alter the shared FooterPanel style.
			var brickStyle = (BrickStyle)printInfo.Bricks["FooterPanel"].Clone();
			brickStyle.Padding = new PaddingInfo(2, 2, 0, 0);
			graph.DefaultBrickStyle = brickStyle;

			foreach (PrintColumnInfo colInfo in printInfo.Columns)
			{
				if (!ColumnHasSummary(colInfo.Column))
				{
					continue;
				}
				for (int i = 0; i < colInfo.Column.Summary.ActiveCount; i++)
				{
					rect.X = colInfo.Bounds.X + printInfo.Indent;
					// Positions are relative to the panel: X ends at the column's bounds once
					// Indent is added and removed, and summary i sits i lines below its column's
					// row block.
					rect.Y = colInfo.RowIndex * rowHeight * count + rowHeight * i;
					rect.Width = colInfo.Bounds.Width;
					rect.Height = rowHeight * colInfo.RowCount;
					rect.X -= printInfo.Indent;
					var item = GetSummaryActiveItem(colInfo.Column.Summary, i);
					var displayText = StringPainter.Default.RemoveFormat(
							item.GetDisplayText(item.SummaryValue, false), true);

					var b = printInfo.DrawTextBrick(graph, displayText, rect);
					// The raw value and its format go on the brick so exported cells keep numbers,
					// not only display text.
					b.TextValue = item.SummaryValue;
					b.TextValueFormatString = item.DisplayFormat;
					var brick = (TextBrick) b;
					brick.XlsxFormatString = FormatInfoToXlsxFormatString(colInfo.Column.DisplayFormat);
					col.Add(b);
				}
			}
			printInfo.Y += groupTotalHeight;
			printInfo.UsePanelBrickDisableDrawing = false;
		}

		#region RepositoryItemTextBrickBuilder class

		/// <summary>
		/// A text editor whose bricks are passed to a setup action after the base builds them;
		/// bricks that are not text bricks pass through unchanged.
		/// </summary>
		private sealed class RepositoryItemTextBrickBuilder : RepositoryItemTextEdit
		{
			private readonly Action<TextBrick> textBrickSetup;

			public RepositoryItemTextBrickBuilder(Action<TextBrick> textBrickSetup)
			{
				this.textBrickSetup = textBrickSetup;
			}

			public override IVisualBrick GetBrick(DevExpress.XtraEditors.PrintCellHelperInfo info)
			{
				var brick = base.GetBrick(info);
				var textBrick = brick as TextBrick;
				if (textBrick != null && textBrickSetup != null)
				{
					textBrickSetup(textBrick);
				}
				return brick;
			}
		}
		#endregion // RepositoryItemTextBrickBuilder class

		#region RVB

		/// <summary>
		/// Prints fcount nested group footers, starting at prevRowHandle and moving to each parent
		/// group with one less indent level per step. A footer is skipped unless all groups print
		/// expanded, the row is expanded or footers always show, but the walk still moves up.
		/// </summary>
		internal void PrintRowFooterCore(int prevRowHandle, int level, int fcount)
		{
			int groupHeight = printInfo.GetGroupFooterHeight();
			var rect = Rectangle.Empty;

			for (int i = 0; i < fcount; i++)
			{
				if (printInfo.View.OptionsPrint.ExpandAllGroups || printInfo.View.GetRowExpanded(prevRowHandle) ||
				    printInfo.View.OptionsView.GroupFooterShowMode == GroupFooterShowMode.VisibleAlways)
				{
					rect.X = printInfo.Indent + level*printInfo.ViewViewInfo.LevelIndent;
					rect.Width = printInfo.MaxRowWidth - rect.Left;
					rect.Y = printInfo.Y;
					// Two extra units are added to the height, and Y later advances by the same
					// amount so the next footer starts below this one.
					rect.Height = groupHeight*printInfo.RowLineCount + 2;
					printInfo.SetDefaultBrickStyle(printInfo.Graph,
							printInfo.Bricks["GroupFooter"]);
					var panel = (IPanelBrick)printInfo.DrawBrick(printInfo.Graph, "PanelBrick", rect);
					panel.Sides = CalcBrickBorders();
					IList col = panel.Bricks;
					printInfo.UsePanelBrickDisableDrawing = true;

					Rectangle rectSep = rect;
					panel.SeparableHorz = true;
					foreach (PrintColumnInfo pci in printInfo.Columns)
					{
						if (!printInfo.View.IsShowRowFooterCell(prevRowHandle, pci.Column))
						{
							continue;
						}
						int x = pci.Bounds.X + printInfo.Indent;
						// A column starting left of the indented panel is clipped: a panel X of 40
						// with a column X of 20 and width 100 gives X 40 and width 80.
						if (x < rectSep.X)
						{
							rect.Width = pci.Bounds.Width - (rectSep.X - x);
							rect.X = rectSep.X;
						}
						else
						{
							rect.X = x;
							rect.Width = pci.Bounds.Width;
						}
						rect.Y = pci.RowIndex*groupHeight + 1 + printInfo.Y;
						rect.Height = pci.RowCount*groupHeight;

						// Converts to panel-relative coordinates, so Y becomes the column's row
						// offset plus one.
						rect = new Rectangle(rect.X - rectSep.X, rect.Y - rectSep.Y, rect.Width, rect.Height);
						ITextBrick tb = printInfo.DrawTextBrick(printInfo.Graph,
								StringPainter.Default.RemoveFormat(printInfo.View.GetRowFooterCellText(prevRowHandle, pci.Column),
										true), rect);
						var cellValue = printInfo.View.GetRowSummaryItem(prevRowHandle, pci.Column);
						var gridGroupSummaryItem = cellValue.Key as GridGroupSummaryItem;
						// Only group summary items get the raw value and format; other footer
						// cells export their text alone.
						if (gridGroupSummaryItem != null)
						{
							tb.TextValue = cellValue.Value;
							tb.TextValueFormatString = gridGroupSummaryItem.DisplayFormat;
							var brick = (TextBrick) tb;
							brick.XlsxFormatString = FormatInfoToXlsxFormatString(pci.Column.DisplayFormat);
						}
						tb.Sides = CalcBrickBorders();
						col.Add(tb);
					}
					printInfo.UsePanelBrickDisableDrawing = false;
					printInfo.Y += groupHeight*printInfo.RowLineCount + 2;
				}
				prevRowHandle = printInfo.View.GetParentRowHandle(prevRowHandle);
				level--;
			}
		}

		private bool ColumnHasSummary(GridColumn column)
		{
			return column.Summary.Count > 0 && column.Summary.ActiveCount > 0;
		}

		/// <summary>
		/// Returns the index-th item whose type is not None, so for Sum, None, Count, index 1 gives
		/// Count. k advances only for such items because &amp;&amp; skips k++ otherwise.
		/// </summary>
		private GridSummaryItem GetSummaryActiveItem(GridColumnSummaryItemCollection summary, int index)
		{
			if (index >= summary.ActiveCount)
				return null;
			int k = 0;

			for (int n = 0; n < summary.Count; n++)
			{
				if (summary[n].SummaryType != DevExpress.Data.SummaryItemType.None &&
				    index == k++)
				{
					return summary[n];
				}
			}
			return null;
		}

		private BorderSide CalcBrickBorders()
		{
			var ret = BorderSide.None;
			if (printInfo.View.OptionsPrint.PrintHorzLines)
			{
				ret |= BorderSide.Bottom | BorderSide.Top;
			}
			if (printInfo.View.OptionsPrint.PrintVertLines)
			{
				ret |= BorderSide.Left | BorderSide.Right;
			}
			return ret;
		}

		#endregion RVB
	}
}
