/*
 * Gathers diagnostic data from several computers in parallel through the troubleshooter WCF
 * service and saves it to the output folder. CollectAsync runs CollectData, which starts one task
 * per request, and then hands the successful results to WriteResultsToDisk. One result is copied
 * as its own zip; several results are packed as entries of one combined zip. Computers that fail
 * are logged and skipped. The task's result is the path written, or an empty string when nothing
 * was written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.IO.Compression;
using JetBrains.Annotations;
using log4net;
using Brarovo.Framework.Common;

using Brarovo.Troubleshooter.Core;
using Brarovo.Troubleshooter.Core.Contracts;


using Brarovo.Framework.Src.WcfCommon;

namespace Brarovo.Troubleshooter.Client.Helpers 
{
	internal sealed class DataCollector
	{
		public DataCollector([NotNull] ILog log, DateTime fromDate, DateTime toDate, [NotNull] string outputDir,
			[NotNull] IEnumerable<ComputerRequestInfo> requests)
		{
			if ( log == null )
				throw new ArgumentNullException("log");
			if ( outputDir == null )
				throw new ArgumentNullException("outputDir");
			if ( requests == null )
				throw new ArgumentNullException("requests");

			this.log = log;
			this.fromDate = fromDate;
			this.toDate = toDate;
			this.outputDir = outputDir;
			this.requests = requests.ToList();
		}

		[NotNull]
		public Task<string> CollectAsync()
		{
			// LongRunning asks for dedicated threads, since the work blocks on service calls and
			// disk I/O.
			return Task.Factory
				.StartNew(() => CollectData(), TaskCreationOptions.LongRunning)
				.ContinueWith(task => WriteResultsToDisk(task.Result), TaskContinuationOptions.LongRunning);
		}

		private List<CollectDataResult> CollectData()
		{
			var tasks = requests
				.Select(request => Task.Factory.StartNew(() => CollectData(request), TaskCreationOptions.LongRunning))
				.ToArray();
			try
			{
				// WaitAll throws AggregateException when any request fails. Each failure is
				// already logged per computer, so the exception is swallowed and only completed
				// tasks are kept. Example: three requests with one failure give two results and a
				// combined zip.
				Task.WaitAll(tasks);
			}
			catch ( AggregateException )
			{ }

			return tasks.Where(task => task.Status == TaskStatus.RanToCompletion).Select(task => task.Result).ToList();
		}

		private CollectDataResult CollectData(ComputerRequestInfo request)
		{
			log.InfoFormat("Calling CollectDataResult of {0} with ip {1}", request.ComputerName, request.IpAddress);
			try
			{
				var stream = ServiceCaller.Call<ITroubleshooterWcfService, Stream>(service =>
					service.CollectData(new CollectDataRequest {FromDate = fromDate, ToDate = toDate, DataCollectorsId = request.CollectorsId}),
					request.IpAddress);
				log.InfoFormat("{0} is collected", request.ComputerName);
			    // The name takes the form braratro_<computer>_<from>_<to>_<time>.zip, following
			    // OutputFileNameFormat.
			    var outputFileName = string.Format(OutputFileNameFormat, request.ComputerName, fromDate, toDate, DateTime.Now);
				return new CollectDataResult(outputFileName, stream);
			}
			catch ( Exception e )
			{
				log.Error(string.Format("{0} is not collected. {1}", request.ComputerName, e.GetBaseException().Message), e);
				// Rethrowing faults this task, so CollectData leaves it out of the results.
				throw;
			}
		}

		private string WriteResultsToDisk(List<CollectDataResult> collectDataResults)
		{
			if ( !collectDataResults.Any() )
				return String.Empty;

			if ( collectDataResults.Count > 1 )
				return WriteGeneralZipFileToOutput(collectDataResults);

			return WriteZipFileToOutput(collectDataResults.Single());
		}

		private string WriteZipFileToOutput([NotNull] CollectDataResult collectDataResult)
		{
            var fileName = string.Empty;
            try
			{
				fileName = SetOutputDirectoryWithFileName(collectDataResult.OutputFileName);
				// Disposing the service stream here releases it whether the copy succeeds or
				// fails.
				using ( collectDataResult.OutputFileStream )
				{
					// CreateNew fails if the file appeared after the name was checked. That
					// failure is logged, and an empty string is returned.
					using ( var fileStream = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.None, 4096,
						FileOptions.WriteThrough) )
						collectDataResult.OutputFileStream.CopyTo(fileStream);
				}
			}
			catch ( Exception e )
			{
				log.Error(String.Format("Zip file '{0}' not writed to output. {1}", fileName, e.GetBaseException().Message), e);
				return String.Empty;
			}
			return fileName;
		}

		private string WriteGeneralZipFileToOutput(List<CollectDataResult> collectDataResults)
		{
			var fileName = String.Empty;
			try
			{
				var zipFileName = string.Format(OutputFileNameFormat, MultipleSelectedComputersName, fromDate, toDate, DateTime.Now);
				fileName = SetOutputDirectoryWithFileName(zipFileName);
				// Each entry is named with that computer's own zip file name.
				using ( var zipArchive = new ZipArchive(File.OpenWrite(fileName), ZipArchiveMode.Create) )
				{
					foreach ( var collectDataResult in collectDataResults )
						ZipHelper.AddEntry(zipArchive, collectDataResult.OutputFileName, collectDataResult.OutputFileStream);
				}
			}
			catch ( Exception e )
			{
				log.Error(String.Format("General zip file '{0}' not writed to output. {1}", fileName, e.GetBaseException().Message), e);
				return String.Empty;
			}
			finally
			{
				// The source streams are disposed whether or not the archive was written.
				collectDataResults.ForEach(dr => dr.OutputFileStream.Dispose());
			}
			return fileName;
		}

		private string SetOutputDirectoryWithFileName(string outputFileName)
		{
			var fullOutputDir = Path.GetFullPath(outputDir);
			var fullFileName = Path.Combine(fullOutputDir, outputFileName);
			var needInsertIndex = 1;

			while ( File.Exists(fullFileName) )
			{
				var fileIndexText = string.Format(" ({0})", needInsertIndex);
				// The index goes before the last four characters, that is before ".zip". If a.zip
				// exists, it tries a (1).zip, then a (2).zip, and so on.
				fullFileName = Path.Combine(fullOutputDir, outputFileName.Insert(outputFileName.Length - 4, fileIndexText));
				needInsertIndex++;
			}

			return fullFileName;
		}

		private const string OutputFileNameFormat = @"braratro_{0}_{1:dd-MM-yy}_{2:dd-MM-yy}_{3:hh-mm-ss}.zip";
		/// <summary>
		/// Takes the place of the computer name in the combined zip's file name.
		/// </summary>
		private const string MultipleSelectedComputersName = @"MULTIPLE";
		private readonly ILog log;
		private readonly DateTime fromDate;
		private readonly DateTime toDate;
		private readonly string outputDir;
		private readonly List<ComputerRequestInfo> requests;
	}
}
