/*
 * Holds the main window's state: date window, output folder, computers and a read-only list of log
 * messages. CollectData checks the selection and the output folder, disables both commands, opens
 * a progress dialog and then starts DataCollector.CollectAsync. A continuation on the UI thread
 * closes the dialog, re-enables the commands and logs any failure. ChooseOutputDir persists the
 * picked folder.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using log4net.Core;
using Brarovo.Troubleshooter.Client.Helpers;
using Brarovo.Troubleshooter.Client.Properties;
using Application = System.Windows.Application;
using Environment = System.Environment;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MessageBox = System.Windows.MessageBox;

namespace Brarovo.Troubleshooter.Client.ViewModel
{
	public sealed class MainWindowModel : DependencyObject
	{
		/// <summary>
		/// Bound views get the read-only wrapper; this class changes the list only through
		/// logMessagesInternal.
		/// </summary>
		public ReadOnlyObservableCollection<string> LogMessages { get; private set; }

		private readonly ObservableCollection<string> logMessagesInternal = new ObservableCollection<string>();

		private readonly ILog log = LogManager.GetLogger(typeof(MainWindowModel));

		private void OnLogMessage(LoggingEvent loggingEvent)
		{
			// TimeOfDay is a TimeSpan, so hh is hours 00 to 23: an event at 14:05:09 becomes
			// "[14:05:09] " followed by the message object's text.
			logMessagesInternal.Add(string.Format("[{0:hh':'mm':'ss}] {1}", loggingEvent.TimeStamp.TimeOfDay, loggingEvent.MessageObject));
		}

		public ObservableCollection<ComputerModel> Computers { get; private set; }

		public static readonly DependencyProperty OutputDirProperty = DependencyProperty.Register(
			"OutputDir", typeof(string), typeof(MainWindowModel), new PropertyMetadata(string.Empty));

		public string OutputDir
		{
			get { return (string)GetValue(OutputDirProperty); }
			set { SetValue(OutputDirProperty, value); }
		}
	
	
		public static readonly DependencyProperty FromDateProperty = DependencyProperty.Register(
			"FromDate", typeof(DateTime), typeof(MainWindowModel));

		public DateTime FromDate
		{
			get { return (DateTime)GetValue(FromDateProperty); }
			set { SetValue(FromDateProperty, value); }
		}
	
		public static readonly DependencyProperty ToDateProperty = DependencyProperty.Register(
			"ToDate", typeof(DateTime), typeof(MainWindowModel));
	
		public DateTime ToDate
		{
			get { return (DateTime)GetValue(ToDateProperty); }
			set { SetValue(ToDateProperty, value); }
		}

		public static readonly string ComputerName = Environment.MachineName;

		private readonly RelayCommand chooseOutputDirCommand;

		public ICommand ChooseOutputDirCommand
		{
			get { return chooseOutputDirCommand; }
		}

		private readonly RelayCommand collectDataCommand;

		public ICommand CollectDataCommand
		{
			get { return collectDataCommand; }
		}

		public MainWindowModel()
		{
			ToDate = DateTime.Now;
			// The window starts at midnight seven days back and ends now; run at 15:30, it covers
			// seven days plus 15.5 hours.
			FromDate = ToDate.AddDays(-7).Date;
			OutputDir = Settings.Default.OutputDir;
			// A blank saved setting falls back to the user's Personal (Documents) folder.
			if (string.IsNullOrWhiteSpace(OutputDir))
			{
				OutputDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}

			LogMessages = new ReadOnlyObservableCollection<string>(logMessagesInternal);
			LogObservable.Instance.Subscribe(OnLogMessage);

			Computers = new ObservableCollection<ComputerModel>();

			chooseOutputDirCommand = new RelayCommand(ChooseOutputDir);
			collectDataCommand = new RelayCommand(CollectData);
		}

		private void EnableCommands()
		{
			chooseOutputDirCommand.Enable();
			collectDataCommand.Enable();
		}

		private void DisableCommands()
		{
			chooseOutputDirCommand.Disable();
			collectDataCommand.Disable();
		}

		public void AddComputer(ComputerModel computerModel)
		{
			// Computers are unique by Name under ordinal, case-sensitive string equality; a later
			// model with a known name is dropped and the first one kept.
			if (Computers.Select(c => c.Name).Contains(computerModel.Name))
			{
				return;
			}
			Computers.Add(computerModel);
		}

		public void ClearComputers()
		{
			Computers.Clear();
		}

		public void ClearLogMessages()
		{
			logMessagesInternal.Clear();
		}

		private void CollectData()
		{
			if (!Computers.Any(comp => comp.AnyComponentSelected))
			{
				MessageBox.Show(Resources.SelectComputers, Resources.DataCollecting);
				return;
			}

			ClearLogMessages();
			
			// Each of the three expected creation failures logs and shows its own resource message
			// with the folder path, and any other shows the exception text; every case returns
			// before the commands are disabled.
			if (!Directory.Exists(OutputDir))
			{
				try
				{
					Directory.CreateDirectory(OutputDir);
				}
				catch (IOException e)
				{
					log.Error(string.Format(Resources.CreateDirectoryIOException, OutputDir), e);
					MessageBox.Show(string.Format(Resources.CreateDirectoryIOException, OutputDir), Resources.OutputDirLabel);
					return;
				}
				catch (UnauthorizedAccessException e)
				{
					log.Error(string.Format(Resources.CreateDirectoryUnauthorizedAccessException, OutputDir), e);
					MessageBox.Show(string.Format(Resources.CreateDirectoryUnauthorizedAccessException, OutputDir), Resources.OutputDirLabel);
					return;
				}
				catch (ArgumentException e)
				{
					log.Error(string.Format(Resources.CreateDirectoryArgumentException, OutputDir), e);
					MessageBox.Show(string.Format(Resources.CreateDirectoryArgumentException, OutputDir), Resources.OutputDirLabel);
					return;
				}
				catch (Exception e)
				{
					log.Error(e.Message, e);
					MessageBox.Show(e.Message, Resources.OutputDirLabel);
					return;
				}
			}

			// Both commands are disabled and the progress dialog opened here; both are undone only
			// in the final continuation.
			DisableCommands();
			IDisposable progressDialog = InProgress.Run();

			// A deferred LINQ query, evaluated when DataCollector enumerates it. Each computer
			// with a selected component becomes its IP, its name and the Ids of the selected
			// collectors across all its components.
			var computersInfo = Computers.Where(computer => computer.AnyComponentSelected).Select(computer =>
					new ComputerRequestInfo(computer.IpAddress, computer.Name, computer.Components.SelectMany(
						component => component.Collectors.Where(collector => collector.IsSelected).Select(collector => collector.Id))));

			var collector = new DataCollector(log, FromDate, ToDate, OutputDir, computersInfo);

			// Neither continuation filters on outcome; the first uses the scheduler current at
			// this call, the second the UI synchronization context.
			collector.CollectAsync()
				.ContinueWith(task =>
				{
					// A non-blank result is opened in Explorer as a selected path; if collection
					// faulted, reading Result rethrows and this continuation faults instead.
					if (!string.IsNullOrWhiteSpace(task.Result))
					{
						ExplorerHelper.OpenFolderAndSelectFiles(task.Result);
					}
				})
				.ContinueWith(task =>
				{
					// Runs after the first continuation however it ended, so the dialog closes and
					// the commands return even on failure; a fault from either step is logged with
					// its innermost exception's message.
					progressDialog.Dispose();
					EnableCommands();
					if (task.IsFaulted)
					{
						log.Error(task.Exception.GetBaseException().Message, task.Exception);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		private void ChooseOutputDir()
		{
			using var folderDialog = new FolderBrowserDialog
			{
				Description = Resources.OutputDirSelectionDialogDescription,
				SelectedPath = OutputDir
			};

			// Cancel leaves OutputDir untouched; on OK the choice is saved to the settings at once
			// and becomes the default at the next start.
			if (folderDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			OutputDir = folderDialog.SelectedPath;
			Settings.Default.OutputDir = OutputDir;
			Settings.Default.Save();
		}
	}
}
