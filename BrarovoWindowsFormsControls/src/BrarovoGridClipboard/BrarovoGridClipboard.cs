using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DevExpress.XtraGrid.Views.Grid;
using Brarovo.Framework.UI.BrarovoGrid;

namespace Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard
{
	/// <summary>
	/// Скопированные строки: в каждой значения колонок по их BoundedDataId.
	/// </summary>
	[DataContract]
	public class BrarovoClipboardData
	{
		public BrarovoClipboardData()
		{
			DataSource = new List<Dictionary<string, object>>();
		}

		[DataMember]
		public List<Dictionary<string, object>> DataSource { get; private set; }
	}

	public interface IBrarovoClipboard
	{
		void CopyToClipboard(BrarovoClipboardData data);

		BrarovoClipboardData LoadFromClipboard();
	}

	public interface IBrarovoClipboardDataLoader
	{
		/// <summary>
		/// Вставляет данные буфера обмена в представление; возвращает индексы изменённых строк источника.
		/// </summary>
		List<int> LoadData(BrarovoClipboardData clipboardData, BrarovoGridClipboard clipboard, GridView view);
	}

	/// <summary>
	/// Копирование и вставка строк таблицы через буфер обмена.
	/// </summary>
	public class BrarovoGridClipboard
	{
		private readonly BrarovoGridView view;
		private readonly IBrarovoClipboard clipboard;

		public BrarovoGridClipboard(BrarovoGridView view, IBrarovoClipboard clipboard)
		{
			this.view = view;
			this.clipboard = clipboard;
			DataLoader = new BrarovoGridClipboardDataLoader();
		}

		/// <summary>
		/// Чем вставлять: строками (по умолчанию) или в ячейку.
		/// </summary>
		public IBrarovoClipboardDataLoader DataLoader { get; set; }

		/// <summary>
		/// Копирует выделенные строки: значения колонок с AllowCopy по их BoundedDataId.
		/// </summary>
		public void Copy()
		{
			var columns = view.Columns.OfType<IBrarovoGridClipboardColumn>()
				.Where(column => column.AllowCopy && !string.IsNullOrEmpty(column.BoundedDataId)).ToList();
			var data = new BrarovoClipboardData();
			foreach (var rowHandle in view.GetSelectedRows())
			{
				data.DataSource.Add(columns.ToDictionary(column => column.BoundedDataId, column => view.GetRowCellValue(rowHandle, column.Column)));
			}
			clipboard.CopyToClipboard(data);
		}

		public List<int> Paste()
		{
			var data = clipboard.LoadFromClipboard();
			return data == null ? new List<int>() : DataLoader.LoadData(data, this, view);
		}

		public void BeforePasteObject(BrarovoClipboardOperationInfo operationInfo)
		{
			view.OnBeforePasteObject(operationInfo);
		}

		public void AfterPasteObject(object item)
		{
			view.OnAfterPasteObject(item);
		}
	}
}
