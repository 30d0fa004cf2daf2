/*
 * Extends the DevExpress grid view in three ways: its columns come from
 * BrarovoGridColumnCollection, Ctrl+C and Ctrl+V copy and paste rows through a
 * BrarovoGridClipboard built over the view, and printing goes through BrarovoGridExportFormatter.
 * During a paste the clipboard object calls OnBeforePasteObject and OnAfterPasteObject, which
 * raise the view's public events for the host. The print info overrides send row cells, the footer
 * panel and group footers to the formatter. The formatter can reach the base cell printing through
 * BasePrintRowCell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Printing;
using DevExpress.XtraPrinting;
using Brarovo.Framework.Common;
using Brarovo.Framework.UI.BrarovoGrid;
using Brarovo.Framework.UI.Patches;
using Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard;
using GridClipboard = Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard.BrarovoGridClipboard;

namespace Brarovo.Windows.Forms.Controls.BrarovoGrid
{
	/// <summary>
	/// Представление таблицы с колонками <see cref="BrarovoGridColumn"/>, копированием и вставкой
	/// строк (Ctrl+C, Ctrl+V) и форматированием выгрузки.
	/// </summary>
	public class BrarovoGridView : GridView
	{
		public BrarovoGridView()
		{
			// The clipboard keeps this view, so it is built here, before any key press can reach
			// the handler below.
			GridClipboard = new GridClipboard(this, new BrarovoGridClipboardHandler());
			KeyDown += BrarovoGridView_KeyDown;
		}

		/// <summary>
		/// Перед вставкой объекта; Cancel пропускает его.
		/// </summary>
		public event EventHandler<BrarovoClipboardOperationInfo> BeforePasteObject;

		public event EventHandler<EventArgs<object>> AfterPasteObject;

		/// <summary>
		/// There is one clipboard object per view, and Copy and Paste act on this view's selection
		/// and focus.
		/// </summary>
		public GridClipboard GridClipboard { get; private set; }

		protected override GridColumnCollection CreateColumnCollection()
		{
			return new BrarovoGridColumnCollection(this);
		}

		/// <summary>
		/// Print and export get their print info from this factory, so every print of the view goes
		/// through the formatter-backed class.
		/// </summary>
		protected override GridViewPrintInfo CreatePrintInfoInstance(BrickGraphics graph)
		{
			return new BrarovoGridViewPrintInfo(this, graph);
		}

		internal void OnBeforePasteObject(BrarovoClipboardOperationInfo operationInfo)
		{
			// Copying the delegate to a local before the null check means a handler removed on
			// another thread between the check and the call cannot lead to calling null.
			var handler = BeforePasteObject;
			if (handler != null)
			{
				handler(this, operationInfo);
			}
		}

		internal void OnAfterPasteObject(object item)
		{
			var handler = AfterPasteObject;
			if (handler != null)
			{
				handler(this, new EventArgs<object>(item));
			}
		}

		/// <summary>
		/// Only Ctrl+C and Ctrl+V are taken; any other key is left unhandled for further
		/// processing.
		/// </summary>
		private void BrarovoGridView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.C)
			{
				GridClipboard.Copy();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.V)
			{
				GridClipboard.Paste();
				e.Handled = true;
			}
		}
	}

	/// <summary>
	/// Печать представления: ячейки, подвал и подвалы групп проходят через <see cref="BrarovoGridExportFormatter"/>.
	/// </summary>
	internal sealed class BrarovoGridViewPrintInfo : GridViewPrintInfo, IGridViewPrintInfo
	{
		private readonly BrarovoGridExportFormatter formatter;

		public BrarovoGridViewPrintInfo(GridView view, BrickGraphics graph)
			: base(view, graph)
		{
			formatter = new BrarovoGridExportFormatter(this);
		}

		/// <summary>
		/// Gives the formatter access to the base class's cell printing, which the override below
		/// otherwise hides.
		/// </summary>
		public void BasePrintRowCell(int rowHandle, GridCellInfo cell, Rectangle r)
		{
			base.PrintRowCell(rowHandle, cell, r);
		}

		/// <summary>
		/// Every data cell goes to the formatter instead of being printed by the base class
		/// directly.
		/// </summary>
		protected override void PrintRowCell(int rowHandle, GridCellInfo cell, Rectangle r)
		{
			formatter.PrintRowCell(rowHandle, cell, r);
		}

		protected override void PrintFooterPanel(IBrickGraphics graph)
		{
			formatter.PrintFooterPanel(graph);
		}

		/// <summary>
		/// Group footers go to the formatter with the last row handle of the group, its level and
		/// its footer count unchanged.
		/// </summary>
		protected override void PrintRowFooterCore(int prevRowHandle, int level, int fcount)
		{
			formatter.PrintRowFooterCore(prevRowHandle, level, fcount);
		}
	}
}
