/*
 * Groups the export records that pass the condition into lists of external documents keyed by
 * document type. A cash flow record contributes all of its CashFlows under CASH_FLOW, and any
 * other record adds its single ExternalDocument under that document's own type. Lists keep input
 * order, and when no record matches, the dictionary is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;

namespace BrarovoExport.Core
{
    public static class ExportDocumentRecordWrapperEx
    {
        public static Dictionary<ExternalDocumentType, List<ExternalDocument>> Convert(this List<ExportDocumentRecordWrapper> rmsDocuments, 
            System.Func<ExportDocumentRecordWrapper, bool> condition)
        {
            var solvedDocs = new Dictionary<ExternalDocumentType, List<ExternalDocument>>();
            foreach (var rec in rmsDocuments.Where(condition))
            {
                List<ExternalDocument> docs;
                // Cash flow records are read from the record's CashFlows, not from
                // rec.ExternalDocument.
                if (rec.Record is CashFlowExportDocumentRecord)
                {
                    if (!solvedDocs.TryGetValue(ExternalDocumentType.CASH_FLOW, out docs))
                    {
                        docs = new List<ExternalDocument>();
                        solvedDocs.Add(ExternalDocumentType.CASH_FLOW, docs);
                    }
                    docs.AddRange(((CashFlowExportDocumentRecord)rec.Record).CashFlows);
                }
                else
                {
                    if (!solvedDocs.TryGetValue(rec.ExternalDocument.Type, out docs))
                    {
                        docs = new List<ExternalDocument>();
                        solvedDocs.Add(rec.ExternalDocument.Type, docs);
                    }
                    docs.Add(rec.ExternalDocument);
                }
            }
            return solvedDocs;
        }
    }
}
