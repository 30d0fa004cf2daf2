using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using log4net;
using Brarovo.Framework.Common;
using Brarovo.Framework.Src.WcfCommon;
using Brarovo.Troubleshooter.Core.Contracts;
using Brarovo.Troubleshooter.Core.Multicast;
using Brarovo.Troubleshooter.Core.Extensions;
using Brarovo.Troubleshooter.Client.Properties;
using Brarovo.Troubleshooter.Client.ViewModel;
using Binding = System.Windows.Data.Binding;
using DataGrid = System.Windows.Controls.DataGrid;
using Label = System.Windows.Controls.Label;
using System.Reactive.Linq;
using Application = System.Windows.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Configuration;

namespace Brarovo.Troubleshooter.Client
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            // A missing key yields null, which TryParse rejects, so the default covers missing and
            // malformed values alike.
            if (!int.TryParse(ConfigurationManager.AppSettings["AnnounceMulticastPort"], out multicastPort)) {
                log.WarnFormat("Invalid AnnounceMulticastPort from current application's default configuration. " +
                               "Setting default value = {0}", 8511);
                multicastPort = 8511;
            }
            if (!IPAddress.TryParse(ConfigurationManager.AppSettings["AnnounceMulticastIPAddress"], out multicastIpAddress))
            {
                log.WarnFormat("Invalid AnnounceMulticastIPAddress from current application's default configuration. " +
                               "Setting default value = {0}", IPAddress.Parse("224.7.8.9"));
                multicastIpAddress = IPAddress.Parse("224.7.8.9");
            }
            else {
                // An address that parses but fails IsMulticastIpv4 is replaced by the default
                // group as well.
                if(!multicastIpAddress.IsMulticastIpv4()){
                    log.WarnFormat("AnnounceMulticastIPAddress from current application's default configuration not multicast ipv4 address. " +
                               "Setting default value = {0}", IPAddress.Parse("224.7.8.9"));
                    multicastIpAddress = IPAddress.Parse("224.7.8.9");
                }
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The model must exist before the subscription below starts, because
            // ProcessComputerInfo reads mainWindowModel.
            mainWindowModel = new MainWindowModel();
            DataContext = mainWindowModel;

            var multicastSocket = new MulticastServer(multicastIpAddress.ToString(), multicastPort);
            multicastSocket.Start();
            // Repeat resubscribes to the socket sequence each time it completes, so announcements
            // keep being received after each round.
            Observable.Repeat(multicastSocket.GetSocketData(10000)
                    .Where(buf => IsValidAnnouncement(buf))
                    .Select((buf) =>
                    {
                        // Packet layout is as follows: bytes 0-3 are the IPv4 address, bytes 4-7 a
                        // name length in machine byte order, then that many UTF-8 name bytes. For
                        // example, a length of 5 reads bytes 8 to 12.
                        byte[] ipBytes = new byte[4];
                        Array.Copy(buf, ipBytes, 4);
                        IPAddress ipAddress = new IPAddress(ipBytes);
                        int computerNameLength = BitConverter.ToInt32(buf, 4);
                        string computerName = Encoding.UTF8.GetString(buf, 8, computerNameLength);
                        // First carries the IP text and Second the computer name, and the methods
                        // below rely on that order.
                        return Tuples.Pair(ipAddress.ToString(), computerName);
                    }))
                .Subscribe(ProcessComputerInfo);
        }

        /// <summary>
        /// Rejects null packets, packets shorter than the 8-byte header, and packets whose declared
        /// name length is negative or runs past the end, so the decoding cannot read out of range.
        /// For example, a 12-byte buffer accepts lengths 0 through 4.
        /// </summary>
        private static bool IsValidAnnouncement(byte[] buf)
        {
            if (buf == null || buf.Length < 8)
            {
                return false;
            }
            int computerNameLength = BitConverter.ToInt32(buf, 4);
            return computerNameLength >= 0 && computerNameLength <= buf.Length - 8;
        }

        private void ProcessComputerInfo(Pair<string, string> computer)
        {
            // Computers belongs to the UI thread, so the lookup is marshalled through
            // Dispatcher.Invoke.
            var alreadyExists = Dispatcher.Invoke(() =>
                                                  mainWindowModel.Computers.Any(model => model.Name == computer.Second));
            if (alreadyExists)
            {
                return;
            }
            // Duplicates are matched by computer name, not by IP, both here and in
            // servicesPoolInfo.
            if (!servicesPoolInfo.TryStartPooling(computer.Second))
            {
                return;
            }
            // LongRunning hints that the blocking service call should get its own thread rather
            // than tie up a pool thread.
            Task.Factory.StartNew(() => PoolService(computer), TaskCreationOptions.LongRunning);
        }

        private void PoolService(Pair<string, string> computer)
        {
            log.InfoFormat("Calling GetComputerInfo of {0} with ip {1}", computer.Second, computer.First);

            try
            {
                // The service is reached at the IP in First, while servicesPoolInfo is told of
                // success or failure by name.
                var computerInfo = ServiceCaller.Call((ITroubleshooterWcfService service) => service.GetComputerInfo(), computer.First);
                servicesPoolInfo.PoolingSucceeded(computer.Second);

                // The new model is added through the dispatcher because the collection backs the
                // UI.
                Dispatcher.Invoke(() => mainWindowModel.AddComputer(ModelFactory.GetComputerModel(computerInfo, computer)));
                log.InfoFormat("{0} replied", computer.Second);
            }
            catch(Exception ex)
            {
                // Any exception lands here, including one thrown while adding to the model after a
                // successful call.
                servicesPoolInfo.PoolingFailed(computer.Second);
                log.Error(string.Format("{0} is not replied", computer.Second), ex);
            }
        }

        private void btnClearComputerList_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            // Pool state is cleared together with the list so the two stay in step for later
            // announcements.
            servicesPoolInfo.ClearPooledComputers();
            mainWindowModel.ClearComputers();
            mainWindowModel.ClearLogMessages();
        }

        private readonly IPAddress multicastIpAddress;

        private readonly int multicastPort;

        private MainWindowModel mainWindowModel;

        private readonly ILog log = LogManager.GetLogger(typeof(MainWindow));

        private readonly ServicesPoolInfo servicesPoolInfo = new ServicesPoolInfo();
    }
}
