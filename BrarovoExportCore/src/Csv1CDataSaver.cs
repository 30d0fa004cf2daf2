/*
 * Writes converted export data to semicolon-separated CSV files in the Windows-1251 code page and
 * keeps a running log of each export. For each document type, the public ExportData passes its
 * Csv1CData to the private overload. That overload resets shared state, writes every record
 * through WriteToStream, appends a summary line to the type's .log file, lists the files written,
 * and closes all streams in a finally block. GetStreamForExport routes each record to a file named
 * from the configured mask, so output can be split by type, department or date. The stream maps,
 * the date mask data and the export date are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Brarovo.Common.Extensions;
using Brarovo.Common.Localization;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Export;

namespace BrarovoExport.Core
{
	/// <summary>
	/// Сохранение 1С выгрузки
	/// </summary>
	public class Csv1CDataSaver
	{
		private const string CsvRazd = ";";
		public const string MaskDocumentType = "[DocumentType]";
		private const string MaskDocumentDate = "[Date:";
		private const string MaskExportDate = "[ExportDate:";
		private const string MaskDepartmentId = "[DepartmentId]";
		private const string MaskDepartmentName = "[DepartmentName]";

		/// <summary>
		/// Caps how many files the per-type comment lists before it ends with "...".
		/// </summary>
		private const int MaxCommentItemCount = 10;

		private readonly ILog log = LogManager.GetLogger(typeof(Csv1CDataSaver));

		/// <summary>
		/// Captured at construction; decimal columns are formatted with it, so the decimal
		/// separator follows the culture that was current at that moment.
		/// </summary>
		private readonly CultureInfo culture = CultureInfo.CurrentCulture;
		private readonly string path;
		private readonly string exportFileNameMask;

		/// <summary>
		/// Per-export routing state: exportStreams maps a document to its open writer, and
		/// streamCache holds one entry per file opened. Both are cleared at the start of each
		/// document type, and their writers are closed at its end.
		/// </summary>
		private static readonly Dictionary<ExternalDocument, StreamWriter> exportStreams = new Dictionary<ExternalDocument, StreamWriter>();
		private static readonly List<ExportFileInfo> streamCache = new List<ExportFileInfo>();
		private static readonly DateMaskInfo documentDateMaskInfo = new DateMaskInfo();
		private static readonly DateMaskInfo exportDateMaskInfo = new DateMaskInfo();
		/// <summary>
		/// Set once per document type, so every file of that type gets the same export date in its
		/// name.
		/// </summary>
		private static DateTime exportDate;

		/// <summary>
		/// Информация о файле выгрузки
		/// </summary>
		private sealed class ExportFileInfo
		{
			/// <summary>
			/// Имя файла
			/// </summary>
			public string FileName { get; set; }

			/// <summary>
			/// Поток, куда выгружаем данные в файл
			/// </summary>
			public StreamWriter Stream { get; set; }

			/// <summary>
			/// Количество чеков в файле
			/// </summary>
			public int DocumentCount { get; set; }

			/// <summary>
			/// Количество позиций в чеке
			/// </summary>
			public int DocumentItemCount { get; set; }
		}
		
		/// <summary>
		/// Лог
		/// </summary>
		public StringBuilder Log { get; private set; }

		/// <summary>
		/// Лог выгруженных в Csv файлах
		/// </summary>
		public StringBuilder ExportedFilesInfoLog { get; private set; }

		/// <summary>
		/// Информация выгрузки для маски имени файла
		/// </summary>
		private sealed class DateMaskInfo
		{
			/// <summary>
			/// Format string taken from inside the date placeholder, or null when the mask has
			/// none.
			/// </summary>
			public string DateTimeMask { get; set; }

			/// <summary>
			/// The whole placeholder text, brackets included, which gets replaced in the file name.
			/// </summary>
			public string FullDateMask { get; set; }
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="path">Путь выгрузки</param>
		/// <param name="exportFileNameMask">Маска имени экспортного файла</param>
		public Csv1CDataSaver(string path, string exportFileNameMask = MaskDocumentType)
		{
			this.exportFileNameMask = exportFileNameMask;
			this.path = path;
		}

		/// <summary>
		/// Экспортировать документы
		/// </summary>
		/// <param name="data">Документы</param>
		/// <param name="state">Фоновое состояние</param>
		/// <param name="docDateInterval">Временной интервал</param>
		/// <returns>Данные о выгрузке</returns>
		public Dictionary<ExternalDocumentType, Tuple<string, DateTime>> ExportData(
			List<Tuple<ExternalDocumentType, Csv1CData>> data,
			DateInterval docDateInterval,
			IWorkerState state)
		{
			// One timestamp for the whole run, shared by every type's log line and result entry.
			var dtNow = DateTime.Now;
			var result = new Dictionary<ExternalDocumentType, Tuple<string, DateTime>>();

			// With no input, Log and ExportedFilesInfoLog keep whatever the previous call left
			// (null before any non-empty call).
			if (!data.Any())
			{
				return result;
			}
			ExportedFilesInfoLog = new StringBuilder();
			Log = new StringBuilder();
			ExportedFilesInfoLog.Append(Properties.Resources.UnloadingInfo);
			Log.AppendLine(Properties.Resources.UnloadedFilesInfo + dtNow + ":");
			string filesInfo;
			string comment;			
			foreach (var item in data)
			{
				comment = string.Empty;
				// The overload's out value is the list of files written, and its ref value is the
				// summary line. The summary goes to Log and to the result, and the file list goes
				// to ExportedFilesInfoLog. Types with no records return false and are left out of
				// the result.
				if (ExportData(item.Item1, item.Item2, docDateInterval, dtNow, out filesInfo, ref comment))
				{
					Log.AppendLine(@" [" + item.Item1.GetLocalName() + "] :" + Environment.NewLine);
					Log.AppendLine(comment);
					ExportedFilesInfoLog.Append(filesInfo);
					// Add throws if data lists the same type twice and both entries export.
					result.Add(item.Item1, new Tuple<string, DateTime>(comment, dtNow));
				}
				// Cancellation is checked only after a type finishes, so the type in progress is
				// written in full before stopping.
				if (state.CancellationPending)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Exports one type and returns false only when it has no records; write or I/O errors
		/// propagate after the finally block closes any files already opened.
		/// </summary>
		private bool ExportData(ExternalDocumentType type, Csv1CData data, DateInterval docDateInterval, DateTime dtNow, out string comment, ref string logStr)
		{
			try
			{
				// Mask parsing and the cache reset must come before WriteToStream, which names and
				// opens files from this state.
				FillDateMask(documentDateMaskInfo, MaskDocumentDate);
				FillDateMask(exportDateMaskInfo, MaskExportDate);
				exportDate = DateTime.Now;
				exportStreams.Clear();
				streamCache.Clear();

				comment = string.Empty;
				if (!data.ContainData())
				{
					return false;
				}

				var recordsCount = WriteToStream(data);
				var logFile = GetLogFilePath(type, path);
				// Checked before the writer opens the file in append mode, since opening creates
				// it; the caption line is therefore written only once per log file.
				var isNewFile = !File.Exists(logFile);
				using (var sw = new StreamWriter(logFile, true, Encoding.GetEncoding(1251)))
				{
					if (isNewFile)
					{
						sw.WriteLine(Properties.Resources.ExportDataDataTime);
					}
					logStr = string.Format(Properties.Resources.ExportItem, dtNow.ToString("dd.MM.yyyy"), dtNow.ToString("HH.mm.ss"), docDateInterval.From.GetValueOrFakeDefault().ToString("dd.MM.yyyy"), 
				                 docDateInterval.To.GetValueOrFakeDefault().ToString("dd.MM.yyyy"),
				                 data.DocsInfo.Count,
				                 recordsCount);
					sw.WriteLine(logStr);
				}
				comment =string.Empty;
				var i = 0;
				// Lists up to MaxCommentItemCount files: with 12 files, the first 10 are added,
				// and the 11th pass appends "..." and stops.
				foreach (var item in streamCache)
				{
					if(i++ >= MaxCommentItemCount)
					{
						comment += "...";
						break;
					}
					comment += string.Format(Properties.Resources.ExportDataCommentMask, item.FileName, item.DocumentCount, item.DocumentItemCount);
				}
			}
			finally
			{
				// Runs even on early return or an exception, closing every writer opened for this
				// type.
				FinishExport();
			}
			return true;
		}

		/// <summary>
		/// Получить лог сохраненных файлов выгрузки в папке
		/// </summary>
		/// <param name="pathToFolder">Папка выгрузки</param>
		/// <returns>Содержимое лога выгрузки</returns>
		public static string GetLog(string pathToFolder)
		{
			var logContent = new StringBuilder();
			// Joins the log of every known type that has one in the folder, each under its
			// localized type name.
			foreach (var documentType in ExternalDocumentType.VALUES)
			{
				var typeLog = GetLogFilePath(documentType, pathToFolder);
				if (File.Exists(typeLog))
				{
					logContent.AppendLine(@" [" + documentType.GetLocalName() + "] :");
                    using (var reader = new StreamReader(typeLog, Encoding.GetEncoding(1251)))
						logContent.AppendLine(reader.ReadToEnd());
				}
			}
			return logContent.ToString();
		}

		public static string GetLogFilePath(ExternalDocumentType type, string pathToFolder)
		{
			// One log per type, named from the type's localized name made file-safe with '_'.
			return Path.Combine(pathToFolder, FileHelper.NormalizeFileName(type.GetLocalName(), '_') + ".log");
		}

		/// <summary>
		/// Получить полное имя файла для экспорта
		/// </summary>
		/// <param name="doc">Экспортируемый документ</param>
		/// <returns>Полный путь</returns>
		private string GetFullFileName(ExternalDocument doc)
		{
			// Placeholders are replaced in order: type name, department id and department name,
			// then the date placeholders parsed by FillDateMask. For example, the mask
			// "[DocumentType]_[Date:yyyyMMdd]" gives DateTimeMask "yyyyMMdd", and the document
			// date formatted that way takes the place of "[Date:yyyyMMdd]".
			var fileName = exportFileNameMask.Replace(MaskDocumentType, doc.Type.GetLocalName())
				                 .Replace(MaskDepartmentId, doc.GetDepartmentId())
				                 .Replace(MaskDepartmentName, doc.GetDepartmentName());
			if (documentDateMaskInfo.DateTimeMask != null)
			{
				fileName = fileName.Replace(documentDateMaskInfo.FullDateMask, doc.Date.GetValueOrFakeDefault().ToString(documentDateMaskInfo.DateTimeMask));
			}
			if (exportDateMaskInfo.DateTimeMask != null)
			{
				fileName = fileName.Replace(exportDateMaskInfo.FullDateMask, exportDate.ToString(exportDateMaskInfo.DateTimeMask));
			}
			fileName = FileHelper.NormalizeFileName(fileName, string.Empty, null) + ".csv";
			log.Debug(string.Format("Export path: {0}; fileName: {1}", path, fileName));
			return Path.Combine(path, fileName);
		}

		/// <summary>
		/// Парсим дату по маске
		/// </summary>
		/// <param name="info">Данные о параметрах даты</param>
		private void FillDateMask(DateMaskInfo info, string mask)
		{
			info.DateTimeMask = null;
			info.FullDateMask = null;
			// Only the first occurrence of the marker is parsed, and the format is the text
			// between the marker and the next ']'. With no closing bracket, both fields stay null
			// and the placeholder is not replaced.
			var index = exportFileNameMask.IndexOf(mask, StringComparison.Ordinal);
			if (index >= 0)
			{
				var endIndex = exportFileNameMask.IndexOf("]", index, StringComparison.Ordinal);
				if (endIndex > 0)
				{
					info.DateTimeMask = exportFileNameMask.Substring(index + mask.Length, endIndex - index - mask.Length);
					info.FullDateMask = exportFileNameMask.Substring(index, endIndex - index + 1);
				}
			}
		}

		private void FinishExport()
		{
			foreach (var exportStreamInfo in streamCache)
			{
				exportStreamInfo.Stream.Close();
			}
		}

		private StreamWriter GetStreamForExport(ExternalDocument doc, Csv1CData data)
		{
			// A document that is already routed only adds one line to its file's count.
			if (exportStreams.ContainsKey(doc))
			{
				var stream = exportStreams[doc];
				var info = streamCache.FirstOrDefault(i => i.Stream == stream);
				if (info != null)
				{
					info.DocumentItemCount += 1;
				}
				return stream;
			}
			var fileName = GetFullFileName(doc);
			// Different documents whose names resolve to the same file share one writer. With the
			// default mask, every document of a type lands in one file.
			var exportStreamInfo = streamCache.FirstOrDefault(i => i.FileName == fileName);
			if (exportStreamInfo != null)
			{
				exportStreams.Add(doc, exportStreamInfo.Stream);
				exportStreamInfo.DocumentCount += 1;
				exportStreamInfo.DocumentItemCount += 1;
				return exportStreamInfo.Stream;
			}
			// For a new file, the header row is written before any record goes in.
			var newStreamInfo = new ExportFileInfo { FileName = fileName, Stream = TryCreateStreamWriter(fileName), DocumentCount = 1, DocumentItemCount = 1};
			streamCache.Add(newStreamInfo);
			exportStreams.Add(doc, newStreamInfo.Stream);
			newStreamInfo.Stream.WriteLine(GetExportHeader(data.HeadersInfo));
			return newStreamInfo.Stream;
		}

	    private StreamWriter TryCreateStreamWriter(string fullFileName)
	    {
	        try
	        {
	            // Opens with append false, so an existing file of the same name is overwritten. An
	            // IOException is logged and replaced by a BrarovoException naming the file.
	            return new StreamWriter(fullFileName, false, Encoding.GetEncoding(1251));
	        }
	        catch (IOException ex)
	        {
	            var exception = new BrarovoException(string.Format(Properties.Resources.UnableToExportToFileErrorMessage, fullFileName));
                log.Error(ex);
	            throw exception;
	        }
	    }

	    private int WriteToStream(Csv1CData data)
		{
			var position = 0;
			Type recordType;
			var type = data.Records.GetType();
			// The record type comes from the List<T> built in Csv1CDataConverter.Update; any other
			// collection counts as no data, and nothing is written.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				recordType = type.GetGenericArguments()[0];
			}
			else
			{
				//Если пришли не лист - значит нет данных
				return 0;
			}
			foreach (var record in data.Records)
			{
				var line = new StringBuilder();
				ExternalDocument externalDoc = null;
				// The owning document decides the output file: a document record is its own owner,
				// and an item record uses its Document.
				if (record is ExternalDocument)
				{
					externalDoc = (ExternalDocument)record;
				}
				else if (record is ExternalDocumentItem)
				{
					externalDoc = ((ExternalDocumentItem)record).Document;
				}
				foreach (var info in data.HeadersInfo)
				{
					if (line.Length > 0)
					{
						line.Append(CsvRazd);
					}
					// Reads the header's FieldName by reflection as a property, public or not, on
					// the record object.
					var fieldValue = recordType.InvokeMember(info.FieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, record, null);
					if(fieldValue == null)
					{
						continue;
					}
					// Dates use fixed dd.MM.yyyy patterns. Decimals use the captured culture, with
					// M taking its number of decimal places from CurrencyHelper.GetMoneyPrecision.
					switch (info.Type)
					{
						case GridType.DATETIME: line.Append(((DateTime) fieldValue).ToString("dd.MM.yyyy HH:mm"));
							break;
						case GridType.TIME: line.Append(((DateTime)fieldValue).ToString("dd.MM.yyyy HH:mm:ss"));
							break;
						case GridType.DATE: line.Append(((DateTime)fieldValue).ToString("dd.MM.yyyy"));
							break;
						case GridType.P2: line.Append(((decimal)fieldValue).ToString("F2", culture));
							break;
						case GridType.P4: line.Append(((decimal)fieldValue).ToString("F4", culture));
							break;
						case GridType.M: line.Append(((decimal)fieldValue).ToString("F" + CurrencyHelper.GetMoneyPrecision(), culture));
							break;
						default: string stringValue = fieldValue.ToString();
							// Line breaks become spaces, so each record stays on one CSV line.
							stringValue = Regex.Replace(stringValue, "\\r\\n|\\r|\\n", " ");
							line.Append(stringValue);
							break;
					}									
				}
				GetStreamForExport(externalDoc, data).WriteLine(line.ToString());
				position++;
			}
			// Count of data rows written, header rows excluded; it is reported as the record count
			// in the log line.
			return position;
		}

		private string GetExportHeader(List<DocumentPreviewItemInfo> headersInfo)
		{
			// Column captions in the same order as the values WriteToStream writes.
			return string.Join(CsvRazd, headersInfo.Select(i => i.Name).ToArray());
		}
	}
}
