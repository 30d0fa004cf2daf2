using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Brarovo.Data;
using Brarovo.Export;
using Brarovo.Framework.Common;
using BrarovoExport.Core;
using Xunit;

namespace Brarovo.Tests
{
    public class ExportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid());
        private static readonly DateTime Day = new DateTime(2026, 12, 1, 9, 30, 5);
        private static readonly DateInterval Interval = new DateInterval(Day.Date, Day.Date.AddDays(1));

        public ExportTests()
        {
            Directory.CreateDirectory(folder);
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private sealed class State : IWorkerState
        {
            public bool CancellationPending { get; set; }
        }

        public sealed class AmountItem : ExternalDocumentItem
        {
            public decimal Amount { get; set; }
            public decimal Price { get; set; }
            public decimal Sum { get; set; }
            public DateTime? Date { get; set; }
            public string Comment { get; set; }
        }

        private static T Doc<T>(T doc, ExternalDocumentType type, string department, int items = 0) where T : ExternalDocument
        {
            doc.Type = type;
            doc.Date = Day;
            doc.RmsDocumentGuid = Guid.NewGuid();
            doc.DepartmentId = department;
            doc.DepartmentName = "Dep" + department;
            for (var i = 0; i < items; i++)
                doc.Items.Add(new ExternalDocumentItem());
            return doc;
        }

        private static Csv1CData Build(ExternalDocumentType type, params ExternalDocument[] docs)
        {
            var converter = Csv1CDictionary.DocTypeToConverter[type];
            converter.Update(docs.ToList());
            return converter.Csv1CData;
        }

        private static string[] Lines(string file)
        {
            return File.ReadAllLines(file, Encoding.GetEncoding(1251));
        }

        [Fact]
        public void ConvertGroupsByTypeAndCashFlows()
        {
            var sale = Doc(new ExternalDocument(), ExternalDocumentType.SALES_DOCUMENT, "1");
            var skipped = Doc(new ExternalDocument(), ExternalDocumentType.WRITEOFF_DOCUMENT, "1");
            var cashFlows = new CashFlowExportDocumentRecord();
            cashFlows.CashFlows.Add(Doc(new ExternalCashFlow(), ExternalDocumentType.CASH_FLOW, "1"));
            cashFlows.CashFlows.Add(Doc(new ExternalCashFlow(), ExternalDocumentType.CASH_FLOW, "2"));
            var records = new List<ExportDocumentRecordWrapper>
            {
                new ExportDocumentRecordWrapper { Record = sale, ExternalDocument = sale },
                new ExportDocumentRecordWrapper { Record = skipped, ExternalDocument = skipped },
                new ExportDocumentRecordWrapper { Record = cashFlows }
            };

            var result = records.Convert(record => record.ExternalDocument != skipped);

            Assert.Equal(new[] { sale }, result[ExternalDocumentType.SALES_DOCUMENT]);
            Assert.Equal(cashFlows.CashFlows, result[ExternalDocumentType.CASH_FLOW]);
            Assert.False(result.ContainsKey(ExternalDocumentType.WRITEOFF_DOCUMENT));
        }

        [Fact]
        public void BuildMakesItemDocumentAndCashFlowRecords()
        {
            var sale = Doc(new ExternalDocument(), ExternalDocumentType.SALES_DOCUMENT, "1", 2);
            sale.Items.Add(new AmountItem { Amount = 3 });
            var items = Build(ExternalDocumentType.SALES_DOCUMENT, sale);
            Assert.Equal(3, items.Records.Count);
            Assert.All(items.Records.Cast<ExternalSaleDocumentPreviewItem>(), record => Assert.Same(sale, record.Document));
            Assert.Equal(3, items.DocsInfo.Single().RecordCount);

            var order = Doc(new ExternalOrderDocumentPreviewItem(), ExternalDocumentType.SESSION_ORDERS, "1");
            Assert.Same(order, Build(ExternalDocumentType.SESSION_ORDERS, order).Records.Cast<object>().Single());

            var cashFlow = Doc(new ExternalCashFlow(), ExternalDocumentType.CASH_FLOW, "2");
            var copy = (ExternalCashFlowPreviewItem)Build(ExternalDocumentType.CASH_FLOW, cashFlow).Records[0];
            Assert.Equal(new object[] { cashFlow.Type, cashFlow.Date, cashFlow.RmsDocumentGuid, "2", "Dep2" },
                new object[] { copy.Type, copy.Date, copy.RmsDocumentGuid, copy.GetDepartmentId(), copy.GetDepartmentName() });
        }

        [Fact]
        public void ExportWritesFilesByMaskInColumnFormatsAndLog()
        {
            var doc = Doc(new ExternalDocument(), ExternalDocumentType.INCOMING_INVOICE, "1");
            doc.Items.Add(new AmountItem { Amount = 1.23456m, Price = 2.5m, Sum = 10m, Date = Day, Comment = "a\r\nb" });
            doc.Items.Add(new AmountItem { Amount = 1m });
            var data = new Csv1CData(new List<DocumentPreviewItemInfo>
            {
                new DocumentPreviewItemInfo("Amount", "Amount", GridType.P4),
                new DocumentPreviewItemInfo("Price", "Price", GridType.P2),
                new DocumentPreviewItemInfo("Sum", "Sum", GridType.M),
                new DocumentPreviewItemInfo("DateTime", "Date", GridType.DATETIME),
                new DocumentPreviewItemInfo("Date", "Date", GridType.DATE),
                new DocumentPreviewItemInfo("Time", "Date", GridType.TIME),
                new DocumentPreviewItemInfo("Comment", "Comment", GridType.TEXT)
            }) { Records = doc.Items.Cast<AmountItem>().Select(item => { item.Document = doc; return item; }).ToList() };
            var sales = Build(ExternalDocumentType.SALES_DOCUMENT, Doc(new ExternalDocument(), ExternalDocumentType.SALES_DOCUMENT, "1", 1),
                Doc(new ExternalDocument(), ExternalDocumentType.SALES_DOCUMENT, "2", 1));
            var saver = new Csv1CDataSaver(folder, "[DocumentType]-[DepartmentId]-[DepartmentName]-[Date:yyyyMMdd]-[ExportDate:yyyy]");

            var result = saver.ExportData(new List<Tuple<ExternalDocumentType, Csv1CData>>
            {
                Tuple.Create(ExternalDocumentType.INCOMING_INVOICE, data),
                Tuple.Create(ExternalDocumentType.SALES_DOCUMENT, sales)
            }, Interval, new State());

            var year = DateTime.Now.Year;
            Assert.Equal(new[]
            {
                "Amount;Price;Sum;DateTime;Date;Time;Comment",
                "1.2346;2.50;10.00;01.12.2026 09:30;01.12.2026;01.12.2026 09:30:05;a b",
                "1.0000;0.00;0.00;;;;"
            }, Lines(Path.Combine(folder, "Приходные накладные-1-Dep1-20261201-" + year + ".csv")));
            Assert.Equal(2, Lines(Path.Combine(folder, "Продажи-2-Dep2-20261201-" + year + ".csv")).Length);
            Assert.EndsWith(";01.12.2026;02.12.2026;0;2", result[ExternalDocumentType.INCOMING_INVOICE].Item1);
            Assert.Contains("Продажи-1-Dep1", saver.ExportedFilesInfoLog.ToString());

            var log = Csv1CDataSaver.GetLog(folder);
            Assert.Contains(" [Приходные накладные] :", log);
            Assert.Contains(result[ExternalDocumentType.SALES_DOCUMENT].Item1, log);
        }

        [Fact]
        public void ExportStopsAfterTypeWhenCancelled()
        {
            var saver = new Csv1CDataSaver(folder);
            var first = Build(ExternalDocumentType.SALES_DOCUMENT, Doc(new ExternalDocument(), ExternalDocumentType.SALES_DOCUMENT, "1", 1));
            var second = Build(ExternalDocumentType.WRITEOFF_DOCUMENT, Doc(new ExternalDocument(), ExternalDocumentType.WRITEOFF_DOCUMENT, "1", 1));

            var result = saver.ExportData(new List<Tuple<ExternalDocumentType, Csv1CData>>
            {
                Tuple.Create(ExternalDocumentType.SALES_DOCUMENT, first),
                Tuple.Create(ExternalDocumentType.WRITEOFF_DOCUMENT, second)
            }, Interval, new State { CancellationPending = true });

            Assert.Equal(new[] { ExternalDocumentType.SALES_DOCUMENT }, result.Keys);
            Assert.False(File.Exists(Path.Combine(folder, "Акты списания.csv")));
        }

        [Fact]
        public void ExportToFolderThatCannotBeOpenedThrowsBrarovoException()
        {
            var saver = new Csv1CDataSaver(Path.Combine(folder, "missing"));
            var data = Build(ExternalDocumentType.SALES_DOCUMENT, Doc(new ExternalDocument(), ExternalDocumentType.SALES_DOCUMENT, "1", 1));

            var error = Assert.Throws<BrarovoException>(() => saver.ExportData(
                new List<Tuple<ExternalDocumentType, Csv1CData>> { Tuple.Create(ExternalDocumentType.SALES_DOCUMENT, data) },
                Interval, new State()));
            Assert.Contains("Продажи.csv", error.Message);
        }
    }
}
