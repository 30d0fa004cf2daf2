/*
 * Describes the export columns for each document kind: each column pairs a header, the name of the
 * record property that supplies its value, and a GridType that sets its format. Every per-kind
 * column set comes from one helper and has the same four columns; only the format of the date
 * column differs. ExternalDocInfo pairs a document identifier with its record count.
 * ICsv1CDataConverter exposes Csv1CData, a Type, and an Update method that takes a list of
 * documents.
 */
using System;
using System.Collections.Generic;
using Brarovo.Data;
using BrarovoExport.Core;

namespace Brarovo.Export
{
	/// <summary>
	/// Вид значения колонки выгрузки: задаёт его формат в файле.
	/// </summary>
	public enum GridType
	{
		TEXT,
		DATETIME,
		TIME,
		DATE,
		P2,
		P4,
		M
	}

	/// <summary>
	/// Колонка выгрузки: заголовок, свойство записи и вид значения.
	/// </summary>
	public class DocumentPreviewItemInfo
	{
		public DocumentPreviewItemInfo(string name, string fieldName, GridType type)
		{
			Name = name;
			FieldName = fieldName;
			Type = type;
		}

		public string Name { get; private set; }

		/// <summary>
		/// Matched by name to a record property, e.g. "DepartmentId" to the DepartmentId property
		/// of the preview items.
		/// </summary>
		public string FieldName { get; private set; }

		public GridType Type { get; private set; }

		/// <summary>
		/// Each field gets its own array, so replacing an element in one set leaves the others
		/// intact; e.g. SalesInfo dates are DATETIME, InvoiceInfo dates are DATE and TimeSheetInfo
		/// dates are TIME.
		/// </summary>
		public static readonly DocumentPreviewItemInfo[] SalesInfo = DocumentColumns(GridType.DATETIME);
		public static readonly DocumentPreviewItemInfo[] InvoiceInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] ProductionInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] InternalTransferInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] WriteoffInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] OutgoingInvoiceInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] ProfitTakingInfo = DocumentColumns(GridType.DATETIME);
		public static readonly DocumentPreviewItemInfo[] InventoryInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] ReturnedInvoiceInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] CashFlowInfo = DocumentColumns(GridType.DATETIME);
		public static readonly DocumentPreviewItemInfo[] TimeSheetInfo = DocumentColumns(GridType.TIME);
		public static readonly DocumentPreviewItemInfo[] SessionOrders = DocumentColumns(GridType.TIME);
		public static readonly DocumentPreviewItemInfo[] IncomingServiceInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] OutgoingServiceInfo = DocumentColumns(GridType.DATE);
		public static readonly DocumentPreviewItemInfo[] DisassembleDocumentInfo = DocumentColumns(GridType.DATE);

		/// <summary>
		/// Always returns four columns in the order date, document, department code, department
		/// name; only the date column's format varies.
		/// </summary>
		private static DocumentPreviewItemInfo[] DocumentColumns(GridType dateType)
		{
			return new[]
			{
				new DocumentPreviewItemInfo("Дата", "Date", dateType),
				new DocumentPreviewItemInfo("Документ", "RmsDocumentGuid", GridType.TEXT),
				new DocumentPreviewItemInfo("Код подразделения", "DepartmentId", GridType.TEXT),
				new DocumentPreviewItemInfo("Подразделение", "DepartmentName", GridType.TEXT)
			};
		}
	}

	/// <summary>
	/// Сведения о выгруженном документе: его идентификатор и число записей.
	/// </summary>
	public class ExternalDocInfo
	{
		public ExternalDocInfo(Guid documentGuid, int recordCount)
		{
			DocumentGuid = documentGuid;
			RecordCount = recordCount;
		}

		public Guid DocumentGuid { get; private set; }

		public int RecordCount { get; private set; }
	}

	/// <summary>
	/// Преобразователь документов одного типа в записи выгрузки.
	/// </summary>
	public interface ICsv1CDataConverter
	{
		Csv1CData Csv1CData { get; }

		Type Type { get; }

		void Update(List<ExternalDocument> docs);
	}
}
