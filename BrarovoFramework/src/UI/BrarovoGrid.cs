using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Printing;
using DevExpress.XtraPrinting;

namespace Brarovo.Framework.UI.BrarovoGrid
{
	/// <summary>
	/// Колонка таблицы, участвующая в копировании и вставке через буфер обмена.
	/// </summary>
	public interface IBrarovoGridClipboardColumn
	{
		/// <summary>
		/// Ключ значения колонки в данных буфера обмена.
		/// </summary>
		string BoundedDataId { get; set; }

		bool AllowCopy { get; set; }

		bool AllowPaste { get; set; }

		bool AddToFieldChooser { get; set; }

		GridColumn Column { get; }
	}

	/// <summary>
	/// Запись, которой сообщают о начале и конце вставки в неё значений из буфера обмена.
	/// </summary>
	public interface IClipboardDataRecord
	{
		void ClipboardStartPasteRecord();

		void ClipboardEndPasteRecord();
	}

	public enum BrarovoClipboardOperationType
	{
		Copy,
		Paste
	}

	/// <summary>
	/// Операция с буфером обмена над одним объектом; обработчик может её отменить.
	/// </summary>
	public class BrarovoClipboardOperationInfo
	{
		public BrarovoClipboardOperationInfo(BrarovoClipboardOperationType operationType)
		{
			OperationType = operationType;
		}

		public BrarovoClipboardOperationType OperationType { get; private set; }

		public object Item { get; set; }

		public bool Cancel { get; set; }
	}

	/// <summary>
	/// Операция с буфером обмена над ячейкой.
	/// </summary>
	public class BrarovoClipboardOperationInfoCell : BrarovoClipboardOperationInfo
	{
		public BrarovoClipboardOperationInfoCell(BrarovoClipboardOperationType operationType)
			: base(operationType)
		{
		}

		public GridColumn FocusedColumn { get; set; }

		public int FocusedRowHandle { get; set; }
	}
}

namespace Brarovo.Framework.UI.Common
{
	public static class ReflectionHelper
	{
		/// <summary>
		/// Записывает значение в открытое свойство объекта.
		/// </summary>
		public static void SetProperty(object target, string propertyName, object value)
		{
			target.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public).SetValue(target, value, null);
		}
	}
}

namespace Brarovo.Framework.UI.Patches
{
	/// <summary>
	/// Сведения печати таблицы, доступные форматированию выгрузки.
	/// </summary>
	public interface IGridViewPrintInfo
	{
		void BasePrintRowCell(int rowHandle, GridCellInfo cell, Rectangle r);

		GridView View { get; }

		List<PrintColumnInfo> Columns { get; }

		IBrickGraphics Graph { get; }

		GridViewInfo ViewViewInfo { get; }

		Dictionary<string, BrickStyle> Bricks { get; }

		int Y { get; set; }

		int Indent { get; }

		int MaxRowWidth { get; }

		int RowLineCount { get; }

		bool UsePanelBrickDisableDrawing { get; set; }

		int GetFooterPanelHeight();

		int GetGroupFooterHeight();

		void SetDefaultBrickStyle(IBrickGraphics graph, BrickStyle style);

		IVisualBrick DrawBrick(IBrickGraphics graph, string brickType, Rectangle rect);

		ITextBrick DrawTextBrick(IBrickGraphics graph, string text, Rectangle rect);
	}
}
