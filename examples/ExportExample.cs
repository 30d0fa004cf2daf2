/*
 * Builds, in memory, two sales documents, a session-orders preview and a cash-flow record for two
 * departments. It turns them into pairs keyed by document type with records.Convert and feeds each
 * pair to that type's Csv1CDictionary converter. The collected CSV data is then saved into the
 * folder under the file name mask from appSettings. Finally it prints each saved entry's key and
 * the first item of its tuple, the saver's log of exported files, and the log read back from the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Brarovo.Data;
using Brarovo.Export;
using Brarovo.Framework.Common;
using BrarovoExport.Core;

namespace Brarovo.Examples
{
    /// <summary>
    /// Sales, session orders and a cash flow of two departments exported to CSV files for 1C.
    /// </summary>
    internal static class ExportExample
    {
        /// <summary>
        /// Never reports a cancellation, so the export always runs to the end.
        /// </summary>
        private sealed class WorkerState : IWorkerState
        {
            public bool CancellationPending
            {
                get { return false; }
            }
        }

        public static void Run(string folder)
        {
            Directory.CreateDirectory(folder);
            // A fixed start time puts the documents on known days: sale2 lands one day later, the
            // order three hours after the start and the cash flow eight hours after it.
            var day = new DateTime(2026, 12, 1, 9, 30, 0);
            var sale1 = Document(new ExternalDocument(), ExternalDocumentType.SALES_DOCUMENT, day, "1", "Центр");
            sale1.Items.Add(new ExternalDocumentItem());
            sale1.Items.Add(new ExternalDocumentItem());
            var sale2 = Document(new ExternalDocument(), ExternalDocumentType.SALES_DOCUMENT, day.AddDays(1), "2", "Вокзал");
            sale2.Items.Add(new ExternalDocumentItem());
            var order = Document(new ExternalOrderDocumentPreviewItem(), ExternalDocumentType.SESSION_ORDERS, day.AddHours(3), "2", "Вокзал");
            var cashFlow = new CashFlowExportDocumentRecord();
            // The cash flow sits inside its record's CashFlows list, and its wrapper below sets
            // only Record, unlike the other three.
            cashFlow.CashFlows.Add(Document(new ExternalCashFlow(), ExternalDocumentType.CASH_FLOW, day.AddHours(8), "1", "Центр"));

            var records = new List<ExportDocumentRecordWrapper>
            {
                new ExportDocumentRecordWrapper { Record = sale1, ExternalDocument = sale1 },
                new ExportDocumentRecordWrapper { Record = sale2, ExternalDocument = sale2 },
                new ExportDocumentRecordWrapper { Record = order, ExternalDocument = order },
                new ExportDocumentRecordWrapper { Record = cashFlow }
            };
            var data = new List<Tuple<ExternalDocumentType, Csv1CData>>();
            // The predicate accepts every record.
            foreach (var pair in records.Convert(record => true))
            {
                var converter = Csv1CDictionary.DocTypeToConverter[pair.Key];
                converter.Update(pair.Value);
                data.Add(Tuple.Create(pair.Key, converter.Csv1CData));
            }

            var saver = new Csv1CDataSaver(folder, ConfigurationManager.AppSettings["ExportFileNameMask"]);
            // The interval spans only the first day, from midnight to the next midnight; day.Date
            // drops the 9:30, so sale2 on the following day lies at the interval's end.
            var result = saver.ExportData(data, new DateInterval(day.Date, day.Date.AddDays(1)), new WorkerState());
            foreach (var pair in result)
            {
                Console.WriteLine("{0}: {1}", pair.Key, pair.Value.Item1);
            }
            Console.WriteLine(saver.ExportedFilesInfoLog);
            Console.WriteLine(Csv1CDataSaver.GetLog(folder));
        }

        /// <summary>
        /// Fills the fields shared by all external documents and returns the same instance typed as
        /// T, so callers keep the subclass; every call gives the document a new GUID.
        /// </summary>
        private static T Document<T>(T document, ExternalDocumentType type, DateTime date, string departmentId, string departmentName)
            where T : ExternalDocument
        {
            document.Type = type;
            document.Date = date;
            document.RmsDocumentGuid = Guid.NewGuid();
            document.DepartmentId = departmentId;
            document.DepartmentName = departmentName;
            return document;
        }
    }
}
