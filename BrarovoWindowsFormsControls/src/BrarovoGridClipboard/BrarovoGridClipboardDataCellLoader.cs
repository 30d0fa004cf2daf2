/*
 * Pastes into a single cell: pasted values are written into the focused column's property on the
 * focused row, and no new rows are added. The base LoadData builds one value per record through
 * CreateObject, then calls PasteData to write each value that is not cancelled, raising the
 * clipboard's before and after paste calls around it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Brarovo.Framework.UI.BrarovoGrid;

namespace Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard
{
	public class BrarovoGridClipboardDataCellLoader : BrarovoGridClipboardDataLoader
	{
		protected override object CreateObject(Type gridDataSourceType, Dictionary<string, object> record)
		{
			var newRecord = Activator.CreateInstance(gridDataSourceType, true);
			// current starts as the new instance and is replaced by each record value in turn. So
			// when the focused column allows paste, the record's last value is returned; otherwise
			// the empty instance is returned.
			var current = newRecord;

			try
			{
				if (current is IClipboardDataRecord)
				{
					(current as IClipboardDataRecord).ClipboardStartPasteRecord();
				}

				var column = (BrarovoGridColumn)gridView.FocusedColumn;

				if (column != null && column.AllowPaste)
				{
					foreach (KeyValuePair<string, object> element in record)
					{
						current = element.Value;
					}
				}
				return current;
			}
			finally
			{
				if (newRecord is IClipboardDataRecord)
				{
					(newRecord as IClipboardDataRecord).ClipboardEndPasteRecord();
				}
			}
		}

		protected override List<int> PasteData(List<object> pastedRecords, BrarovoGridClipboard clipboard)
		{

			var listIndex = new List<int>();

			if (gridView.DataSource is IList gridDataSource)
			{
				if (gridView.IsValidRowHandle(gridView.FocusedRowHandle) && gridView.FocusedColumn != null)
				{
					var operationInfo = new BrarovoClipboardOperationInfoCell(BrarovoClipboardOperationType.Paste)
					{
						FocusedColumn = gridView.FocusedColumn,
						FocusedRowHandle = gridView.FocusedRowHandle
					};

					Type[] gridSourceTypes = GetDataSource().GetType().GetGenericArguments();

					foreach (object item in pastedRecords)
					{
						operationInfo.Item = item;
						// A handler may cancel the item or replace operationInfo.Item. The
						// replaced value is the one written, while AfterPasteObject receives the
						// original item. Cancelled items skip AfterPasteObject.
						clipboard.BeforePasteObject(operationInfo);
						if (operationInfo.Cancel)
						{
							continue;
						}

						Type type = instanceType ?? gridSourceTypes[0];

						// The value is written only when its runtime type equals the property type
						// exactly, so a boxed int is not written to an int? or long property. The
						// row index is recorded either way.
						if (operationInfo.Item != null && type.GetProperty(gridView.FocusedColumn.FieldName)?.PropertyType == operationInfo.Item.GetType())
						{
							Brarovo.Framework.UI.Common.ReflectionHelper.SetProperty(
								gridDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)], 
								gridView.FocusedColumn.FieldName, operationInfo.Item);
						}

						listIndex.Add(gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle));
						clipboard.AfterPasteObject(item);
					}
				}
			}

			return listIndex;
		}
	}
}
