/*
 * Turns deserialized clipboard records into objects of the grid list's item type and inserts them
 * into that list. LoadData is the entry point and must run first, because it stores the view and
 * its clipboard-aware columns, which CreateObject and PasteData read. Each record maps column ids
 * to values. CreateObject builds one instance per non-empty record, and PasteData inserts the
 * accepted instances at the focused position and returns their list indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using JetBrains.Annotations;
using Brarovo.Framework.UI.BrarovoGrid;

namespace Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard
{
	public class BrarovoGridClipboardDataLoader : IBrarovoClipboardDataLoader
	{
		#region Fields

		/// <summary>
		/// Rebuilt from the view on every LoadData call; only columns implementing
		/// IBrarovoGridClipboardColumn take part in paste.
		/// </summary>
		protected List<IBrarovoGridClipboardColumn> columns = new List<IBrarovoGridClipboardColumn>();
		protected GridView gridView;
		/// <summary>
		/// When set, pasted objects are created as this type instead of as the list's generic
		/// argument.
		/// </summary>
		protected readonly Type instanceType;

		#endregion //Fields

		public BrarovoGridClipboardDataLoader(GridView gridView, Type instanceType)
			: this()
		{
			this.instanceType = instanceType;
		}

		public BrarovoGridClipboardDataLoader()
		{
		}

		#region IBrarovoClipboardDataLoader Members

		public List<int> LoadData(BrarovoClipboardData clipboardData, BrarovoGridClipboard clipboard, [NotNull] GridView view)
		{
			gridView = view;
			columns = gridView.Columns.OfType<IBrarovoGridClipboardColumn>().ToList();

			// A BindingSource is unwrapped first, so its inner list must itself be a generic list.
			if (!(GetDataSource() is IList gridDataSource) || !gridDataSource.GetType().IsGenericType)
			{
				throw new Exception("gridView dataSource isn't List<T>");
			}

			Type[] gridSourceTypes = gridDataSource.GetType().GetGenericArguments();

			if (gridSourceTypes.Length < 1)
			{
				return new List<int>();
			}

			var pastedRecords = new List<object>();
			foreach (Dictionary<string, object> record in clipboardData.DataSource)
			{
				if (record.Count == 0)
				{
					continue;
				}

				Type type = instanceType ?? gridSourceTypes[0];
				var newRecord = CreateObject(type, record);
				pastedRecords.Add(newRecord);
			}

			return PasteData(pastedRecords, clipboard);
		}

		#endregion

		protected virtual List<int> PasteData(List<object> pastedRecords, BrarovoGridClipboard clipboard)
		{
			var addedIndexes = new List<int>();
			// Example: with the new-item row focused and 5 rows, the handle becomes 4, and a
			// negative handle becomes 0. The handle is then mapped to a list index, so pasting
			// starts at the focused row's position and shifts that row down.
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle == GridControl.NewItemRowHandle)
			{
				focusedRowHandle = gridView.RowCount - 1;
			}
			if (focusedRowHandle < 0)
			{
				focusedRowHandle = 0;
			}
			focusedRowHandle = Math.Max(0, gridView.GetDataSourceRowIndex(focusedRowHandle));

			if (gridView.DataSource is IList gridDataSource)
			{
				foreach (object item in pastedRecords)
				{
					var operationInfo = new BrarovoClipboardOperationInfo(BrarovoClipboardOperationType.Paste)
						{ Item = item };
					clipboard.BeforePasteObject(operationInfo);
					if (!operationInfo.Cancel)
					{
						// Clamping to Count keeps the index valid if a handler changed the list.
						// The index then advances, so several items keep their clipboard order; a
						// start of 3 gives inserts at 3 and 4.
						focusedRowHandle = Math.Min(focusedRowHandle, Math.Max(0, gridDataSource.Count));
						gridDataSource.Insert(focusedRowHandle, item);
						focusedRowHandle++;

						var addedItemIndex = gridDataSource.IndexOf(item);
						if (addedItemIndex > -1)
						{
							addedIndexes.Add(addedItemIndex);
						}
					}
					// Raised for every item, whether it was cancelled or not.
					clipboard.AfterPasteObject(item);
				}
			}

			return addedIndexes;
		}

		protected virtual object CreateObject(Type gridDataSourceType, Dictionary<string, object> record)
		{
			var newRecord = Activator.CreateInstance(gridDataSourceType, true);
			try
			{
				if (newRecord is IClipboardDataRecord)
				{
					(newRecord as IClipboardDataRecord).ClipboardStartPasteRecord();
				}

				foreach (KeyValuePair<string, object> element in record)
				{
					// Keys match BoundedDataId ignoring case under the current culture. Keys with
					// no matching column are skipped, as are all keys for columns that have no id.
					IBrarovoGridClipboardColumn column = columns.FirstOrDefault(
						col => element.Key.Equals(col.BoundedDataId, StringComparison.CurrentCultureIgnoreCase));
					if (column == null)
					{
						continue;
					}
					//To avoid losing columns after Paste columns bound to unbound data should use BoundedDataId as FieldName after Paste
					string rowFieldName = !string.IsNullOrEmpty(column.BoundedDataId) && column.Column.UnboundType != UnboundColumnType.Bound ? 
						column.BoundedDataId : column.Column.FieldName;
					if (column.AllowPaste)
					{
						SetValueToObject(newRecord, element.Value, rowFieldName);
					}
				}
				return newRecord;
			}
			finally
			{
				// In finally so that the end call pairs with the start call even if a property
				// setter throws.
				if (newRecord is IClipboardDataRecord)
				{
					(newRecord as IClipboardDataRecord).ClipboardEndPasteRecord();
				}
			}
		}

		protected object GetDataSource()
		{
			object dataSource = gridView.DataSource;
			if (dataSource is BindingSource)
			{
				return (dataSource as BindingSource).DataSource;
			}
			return dataSource;
		}

		/// <summary>
		/// Sets the first public writable property whose name matches exactly, case included; a
		/// missing or read-only property is ignored. The value is not converted, so
		/// PropertyInfo.SetValue throws ArgumentException when its type does not fit.
		/// </summary>
		private static void SetValueToObject(object data, object value, string fieldName)
		{
			Type type = data.GetType();
			System.Reflection.PropertyInfo[] props = type.GetProperties();
			foreach (System.Reflection.PropertyInfo prop in props)
			{
				if (prop.Name == fieldName &&
				    prop.CanWrite)
				{
					prop.SetValue(data, value, null);
					break;
				}
			}
		}
	}
}
