/*
 * Provides the record classes used for export preview. The abstract item record exposes the
 * document's header values as read-only properties that read through Document. Document must
 * therefore be set, as ExternalDocumentItem.Create does, before any of them is read, or a
 * NullReferenceException follows. The empty subclasses add no members and serve only as distinct
 * runtime types per document kind. The last three classes derive from document classes rather than
 * from the item class.
 */
using System;
using Brarovo.Data;

namespace Brarovo.Export
{
	/// <summary>
	/// Запись выгрузки для одной позиции документа: колонки берутся из документа позиции.
	/// </summary>
	public abstract class ExternalDocumentItemPreviewItem : ExternalDocumentItem
	{
		/// <summary>
		/// Read on each access, so later changes to the document show up in the record.
		/// </summary>
		public DateTime? Date
		{
			get { return Document.Date; }
		}

		public Guid? RmsDocumentGuid
		{
			get { return Document.RmsDocumentGuid; }
		}

		/// <summary>
		/// Null department values come back as empty strings.
		/// </summary>
		public string DepartmentId
		{
			get { return Document.GetDepartmentId(); }
		}

		public string DepartmentName
		{
			get { return Document.GetDepartmentName(); }
		}
	}

	/// <summary>
	/// A type like this is what gets passed to Create, e.g.
	/// typeof(ExternalSaleDocumentPreviewItem).
	/// </summary>
	public class ExternalSaleDocumentPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalInvoiceDocumentPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalProductionDocumentPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalTransformationDocumentPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalInternalTransferPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalWriteoffPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalOutgoingInvoicePreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalProfitTakingPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalInventoryPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalReturnedInvoicePreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalIncomingServiceDocumentPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalOutgoingServiceDocumentPreviewItem : ExternalDocumentItemPreviewItem { }

	public class ExternalDisassembleDocumentPreviewItem : ExternalDocumentItemPreviewItem { }

	/// <summary>
	/// Запись выгрузки движения денежных средств.
	/// </summary>
	public class ExternalCashFlowPreviewItem : ExternalCashFlow { }

	/// <summary>
	/// Документ табеля учёта рабочего времени, выгружаемый одной записью.
	/// </summary>
	public class ExternalEmploeeTimeSheetPreviewItem : ExternalDocument { }

	/// <summary>
	/// Заказ кассовой смены, выгружаемый одной записью.
	/// </summary>
	public class ExternalOrderDocumentPreviewItem : ExternalDocument { }
}
