/*
 * Builds and holds, for each external document type, a converter that turns exported documents
 * into CSV-ready records along with their column headers. The static Csv1CDictionary pairs each
 * type with a header array and a Csv1CDataConverter<T> built from that array. A caller passes a
 * type's documents to that converter's Update, which replaces the records and per-document counts
 * held in its Csv1CData. Only one converter exists per type, so each Update overwrites what the
 * previous call left there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Export;
using Brarovo.Framework.Common.XmlSerialization;

namespace BrarovoExport.Core
{
	/// <summary>
	/// Output of one converter: rows in Records, column definitions in HeadersInfo, and one
	/// ExternalDocInfo per source document giving how many rows it produced.
	/// </summary>
	public class Csv1CData
	{
		public Csv1CData(List<DocumentPreviewItemInfo> headersInfo)
		{
			HeadersInfo = headersInfo;
			DocsInfo = new List<ExternalDocInfo>();
		}

		public System.Collections.IList Records { get; set; }

		public List<DocumentPreviewItemInfo> HeadersInfo { get; private set; }

		public List<ExternalDocInfo> DocsInfo {get; set;}

		/// <summary>
		/// Records must already be assigned, as Update does, before this is called; an empty list
		/// gives false.
		/// </summary>
		public bool ContainData()
		{
			return Records.Count > 0;
		}
	}

	public static class Csv1CDictionary
	{
		public static Dictionary<ExternalDocumentType, DocumentPreviewItemInfo[]> DocTypeToHeader { get; set; }
		public static Dictionary<ExternalDocumentType, ICsv1CDataConverter> DocTypeToConverter { get; private set; }

		static Csv1CDictionary()
		{
			// Must be filled before the converters below, since AddConverterByType reads the
			// header array for its type from here. PRODUCTION_DOCUMENT and TRANSFORMATION_DOCUMENT
			// share one column set.
			DocTypeToHeader = new Dictionary<ExternalDocumentType, DocumentPreviewItemInfo[]>
            {
				{ ExternalDocumentType.SALES_DOCUMENT,			DocumentPreviewItemInfo.SalesInfo },
				{ ExternalDocumentType.INCOMING_INVOICE,		DocumentPreviewItemInfo.InvoiceInfo },
				{ ExternalDocumentType.PRODUCTION_DOCUMENT,		DocumentPreviewItemInfo.ProductionInfo },
				{ ExternalDocumentType.TRANSFORMATION_DOCUMENT,	DocumentPreviewItemInfo.ProductionInfo },
				{ ExternalDocumentType.INTERNAL_TRANSFER,		DocumentPreviewItemInfo.InternalTransferInfo },
				{ ExternalDocumentType.WRITEOFF_DOCUMENT,		DocumentPreviewItemInfo.WriteoffInfo },
				{ ExternalDocumentType.OUTGOING_INVOICE,		DocumentPreviewItemInfo.OutgoingInvoiceInfo },
				{ ExternalDocumentType.PROFIT_TAKING_DOCUMENT,  DocumentPreviewItemInfo.ProfitTakingInfo },
				{ ExternalDocumentType.INCOMING_INVENTORY,		DocumentPreviewItemInfo.InventoryInfo },
				{ ExternalDocumentType.RETURNED_INVOICE,		DocumentPreviewItemInfo.ReturnedInvoiceInfo },
				{ ExternalDocumentType.CASH_FLOW,				DocumentPreviewItemInfo.CashFlowInfo },
				{ ExternalDocumentType.EMPLOYEE_TIME_ACCOUNTING,DocumentPreviewItemInfo.TimeSheetInfo },
				{ ExternalDocumentType.SESSION_ORDERS,		    DocumentPreviewItemInfo.SessionOrders },
				{ ExternalDocumentType.INCOMING_SERVICE,		DocumentPreviewItemInfo.IncomingServiceInfo },
				{ ExternalDocumentType.OUTGOING_SERVICE,		DocumentPreviewItemInfo.OutgoingServiceInfo },
				{ ExternalDocumentType.DISASSEMBLE_DOCUMENT,	DocumentPreviewItemInfo.DisassembleDocumentInfo }
			};

			// Each type gets one converter for the application's lifetime; reassigning
			// DocTypeToHeader later does not change the headers these converters already hold.
			DocTypeToConverter = new Dictionary<ExternalDocumentType, ICsv1CDataConverter>();
			AddConverterByType<ExternalSaleDocumentPreviewItem>(ExternalDocumentType.SALES_DOCUMENT);
			AddConverterByType<ExternalInvoiceDocumentPreviewItem>(ExternalDocumentType.INCOMING_INVOICE);
			AddConverterByType<ExternalProductionDocumentPreviewItem>(ExternalDocumentType.PRODUCTION_DOCUMENT);
			AddConverterByType<ExternalTransformationDocumentPreviewItem>(ExternalDocumentType.TRANSFORMATION_DOCUMENT);
			AddConverterByType<ExternalInternalTransferPreviewItem>(ExternalDocumentType.INTERNAL_TRANSFER);
			AddConverterByType<ExternalWriteoffPreviewItem>(ExternalDocumentType.WRITEOFF_DOCUMENT);
			AddConverterByType<ExternalOutgoingInvoicePreviewItem>(ExternalDocumentType.OUTGOING_INVOICE);
			AddConverterByType<ExternalProfitTakingPreviewItem>(ExternalDocumentType.PROFIT_TAKING_DOCUMENT);
			AddConverterByType<ExternalInventoryPreviewItem>(ExternalDocumentType.INCOMING_INVENTORY);
			AddConverterByType<ExternalReturnedInvoicePreviewItem>(ExternalDocumentType.RETURNED_INVOICE);
			AddConverterByType<ExternalCashFlowPreviewItem>(ExternalDocumentType.CASH_FLOW);
			AddConverterByType<ExternalEmploeeTimeSheetPreviewItem>(ExternalDocumentType.EMPLOYEE_TIME_ACCOUNTING);
			AddConverterByType<ExternalOrderDocumentPreviewItem>(ExternalDocumentType.SESSION_ORDERS);
			AddConverterByType<ExternalIncomingServiceDocumentPreviewItem>(ExternalDocumentType.INCOMING_SERVICE);
			AddConverterByType<ExternalOutgoingServiceDocumentPreviewItem>(ExternalDocumentType.OUTGOING_SERVICE);
			AddConverterByType<ExternalDisassembleDocumentPreviewItem>(ExternalDocumentType.DISASSEMBLE_DOCUMENT);
		}

		private static void AddConverterByType<T>(ExternalDocumentType type)
			where T : class
		{
			// Throws if the type has no header entry or already has a converter.
			DocTypeToConverter.Add(type, new Csv1CDataConverter<T>(DocTypeToHeader[type]));
		}
	}

	public class Csv1CDataConverter<T> : ICsv1CDataConverter
	{
		public Csv1CDataConverter(DocumentPreviewItemInfo[] infoArray)
		{
			// ToList gives the converter its own list, so later reassignments in the source array
			// do not alter HeadersInfo.
			Csv1CData = new Csv1CData(infoArray.ToList());
		}

		public Csv1CData Csv1CData { get; private set; }

		public Type Type
		{
			get
			{
				return typeof(T);
			}
		}

		public void Update(List<ExternalDocument> docs)
		{
			// A fresh List<T> on each call drops the previous batch; Csv1CDataSaver.WriteToStream
			// later reads T back from this list's generic argument.
			Csv1CData.Records = new List<T>();
            Csv1CData.DocsInfo.Clear();
			foreach (var doc in docs)
			{
				// Cash flow documents skip the T-based branches: each is copied into a preview
				// item and counted as one record.
				if (doc is ExternalCashFlow)
				{
					var payout = new ExternalCashFlowPreviewItem();
					((ExternalCashFlow)doc).FieldsCopy(payout);
					Csv1CData.Records.Add(payout);
                    Csv1CData.DocsInfo.Add(new ExternalDocInfo(doc.RmsDocumentGuid.GetValueOrFakeDefault(), 1));
					continue;
				}
                // When T is a document type, the document itself is the record; otherwise each
                // line item becomes one record built for T. For example, a document with 3 items
                // adds 3 records and a DocsInfo entry with count 3, while a document with no items
                // adds no records but still gets an entry with count 0.
                if (typeof(T).IsSubclassOf(typeof(ExternalDocument)))
                {
                    // The cast goes through object because T has no constraint linking it to
                    // ExternalDocument.
                    object result = doc;
                    Csv1CData.Records.Add((T)result);
                    Csv1CData.DocsInfo.Add(new ExternalDocInfo(doc.RmsDocumentGuid.GetValueOrFakeDefault(), 1));
                }
                else
                {
                    foreach (var item in doc.Items)
					{
						var result = (T)(object)ExternalDocumentItem.Create(typeof(T), doc, item);
						Csv1CData.Records.Add(result);
					}
                    Csv1CData.DocsInfo.Add(new ExternalDocInfo(doc.RmsDocumentGuid.GetValueOrFakeDefault(), doc.Items.Count));
				}
			}
		}
	}
}
