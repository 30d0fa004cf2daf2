// Stand-in for the Troubleshooter service that runs on each computer: a small working
// replacement that serves the components and data collectors found in a folder.
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Brarovo.Framework.Src.WcfCommon;
using Brarovo.Troubleshooter.Core;
using Brarovo.Troubleshooter.Core.Contracts;

namespace Brarovo.Troubleshooter.Service
{
    /// <summary>
    /// Components are the folders of the data folder, and their collectors the folders in them;
    /// a collector's data is the files under its folder.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class TroubleshooterService : ITroubleshooterWcfService
    {
        private readonly string folder;

        public TroubleshooterService(string folder)
        {
            this.folder = Path.GetFullPath(folder);
        }

        public ComputerInfo GetComputerInfo()
        {
            return new ComputerInfo
            {
                ComputerName = Environment.MachineName,
                Components = Directory.GetDirectories(folder).OrderBy(path => path).Select(component => new ComponentInfo
                {
                    Name = Path.GetFileName(component),
                    IsInstalled = true,
                    DataCollectors = Directory.GetDirectories(component).OrderBy(path => path).Select(collector => new DataCollectorInfo
                    {
                        Id = Path.GetFileName(component) + "/" + Path.GetFileName(collector),
                        Name = Path.GetFileName(collector)
                    }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// A zip of the chosen collectors' files written within the request's dates.
        /// </summary>
        public Stream CollectData(CollectDataRequest request)
        {
            var known = GetComputerInfo().Components.SelectMany(component => component.DataCollectors).Select(collector => collector.Id);
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (var id in request.DataCollectorsId.Intersect(known))
                {
                    var collectorFolder = Path.Combine(folder, id);
                    foreach (var file in Directory.GetFiles(collectorFolder, "*", SearchOption.AllDirectories))
                    {
                        var written = File.GetLastWriteTime(file);
                        if (written < request.FromDate || written > request.ToDate)
                            continue;
                        using (var content = File.OpenRead(file))
                            ZipHelper.AddEntry(archive, id + file.Substring(collectorFolder.Length).Replace('\\', '/'), content);
                    }
                }
            }
            zip.Position = 0;
            return zip;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.WriteLine("usage: TroubleshooterService.exe <data folder>");
                Environment.Exit(1);
            }
            var settings = ConfigurationManager.AppSettings;
            var address = settings["ServiceAddress"];
            var host = Open(new TroubleshooterService(args[0]), address);
            Console.WriteLine("Troubleshooter service stand-in for {0} at {1}", Path.GetFullPath(args[0]), host.Description.Endpoints[0].Address);
            var group = new IPEndPoint(IPAddress.Parse(settings["AnnounceMulticastIPAddress"]), int.Parse(settings["AnnounceMulticastPort"]));
            while (true)
            {
                Announce(IPAddress.Parse(address), Environment.MachineName, group);
                Thread.Sleep(5000);
            }
        }

        public static ServiceHost Open(ITroubleshooterWcfService service, string address)
        {
            var host = new ServiceHost(service);
            var binding = ServiceCaller.CreateBinding();
            binding.HostNameComparisonMode = HostNameComparisonMode.Exact;
            host.AddServiceEndpoint(typeof(ITroubleshooterWcfService), binding, ServiceCaller.GetAddress<ITroubleshooterWcfService>(address));
            host.Open();
            return host;
        }

        /// <summary>
        /// Sends 4 bytes of IPv4 (the service's own address), the name's length as Int32 and the UTF-8
        /// name to the group on the default interface with TTL 0, so that the datagram is looped back
        /// to this machine's members and nothing leaves the machine.
        /// </summary>
        public static void Announce(IPAddress address, string computerName, IPEndPoint group)
        {
            var name = Encoding.UTF8.GetBytes(computerName);
            var payload = address.GetAddressBytes().Concat(BitConverter.GetBytes(name.Length)).Concat(name).ToArray();
            using (var udp = new UdpClient(AddressFamily.InterNetwork))
            {
                udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 0);
                udp.Send(payload, payload.Length, group);
            }
        }
    }
}
