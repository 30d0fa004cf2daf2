using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.ServiceModel;
using System.Text;
using log4net;
using Brarovo.Troubleshooter.Client;
using Brarovo.Troubleshooter.Client.Helpers;
using Brarovo.Troubleshooter.Core.Multicast;
using Brarovo.Troubleshooter.Service;
using Xunit;

namespace Brarovo.Tests
{
    public class TroubleshooterTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance gives each test its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "troubleshooter-" + Guid.NewGuid());
        private readonly string output;
        private readonly ServiceHost[] hosts;

        public TroubleshooterTests()
        {
            output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            var data = Path.Combine(folder, "data");
            Directory.CreateDirectory(Path.Combine(data, "Front", "Logs"));
            Directory.CreateDirectory(Path.Combine(data, "Front", "Dumps"));
            File.WriteAllText(Path.Combine(data, "Front", "Logs", "front.log"), "log");
            File.WriteAllText(Path.Combine(data, "Front", "Dumps", "old.dmp"), "old");
            // The dump is 30 days old, outside the seven-day window asked for in Collect, so only
            // front.log is expected in the archives.
            File.SetLastWriteTime(Path.Combine(data, "Front", "Dumps", "old.dmp"), DateTime.Now.AddDays(-30));
            // Both services read the same data folder, so each computer yields the same archive
            // content.
            hosts = new[] { "127.0.0.1", "127.0.0.2" }.Select(ip => Program.Open(new TroubleshooterService(data), ip)).ToArray();
        }

        public void Dispose()
        {
            foreach (var host in hosts)
                host.Close();
            Directory.Delete(folder, true);
        }

        private string Collect(params string[] ips)
        {
            var requests = ips.Select(ip => new ComputerRequestInfo(ip, "PC" + ip.Last(), new[] { "Front/Logs", "Front/Dumps" }));
            var collector = new DataCollector(LogManager.GetLogger(typeof(TroubleshooterTests)), DateTime.Now.AddDays(-7), DateTime.Now.AddMinutes(1), output, requests);
            // Blocks until the collector finishes, then returns the path of the written zip.
            return collector.CollectAsync().Result;
        }

        /// <summary>
        /// Returns the entry paths in sorted order; disposing the archive also closes the given
        /// stream.
        /// </summary>
        private static string[] Entries(Stream zip)
        {
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Read))
                return archive.Entries.Select(entry => entry.FullName).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void CollectsOneComputerIntoItsZip()
        {
            var file = Collect("127.0.0.1");

            Assert.StartsWith(Path.Combine(output, "braratro_PC1_"), file);
            Assert.Equal(new[] { "Front/Logs/front.log" }, Entries(File.OpenRead(file)));
        }

        [Fact]
        public void CollectsSeveralComputersIntoMultipleZipLeavingOutFailures()
        {
            var file = Collect("127.0.0.1", "127.0.0.2", "127.0.0.3");

            Assert.StartsWith(Path.Combine(output, "braratro_MULTIPLE_"), file);
            using (var archive = ZipFile.OpenRead(file))
            {
                // 13 characters is the length of "braratro_PC1_", so the dates after it do not
                // affect the comparison.
                Assert.Equal(new[] { "braratro_PC1_", "braratro_PC2_" }, archive.Entries.Select(entry => entry.Name.Substring(0, 13)).OrderBy(name => name));
                Assert.Equal(new[] { "Front/Logs/front.log" }, Entries(archive.Entries[0].Open()));
            }
        }

        [Fact]
        public void DoesNotOverwriteAnExistingFile()
        {
            var now = DateTime.Now;
            // Files are created for the current second and the next four in the expected name
            // pattern, with a 12-hour clock. Whichever of those seconds the collector stamps, the
            // name is already taken, so the test expects " (1)" and the old files left intact.
            for (var second = 0; second < 5; second++)
                File.WriteAllText(Path.Combine(output, string.Format("braratro_PC1_{0:dd-MM-yy}_{1:dd-MM-yy}_{2:hh-mm-ss}.zip", now.AddDays(-7), now.AddMinutes(1), now.AddSeconds(second))), "kept");

            var file = Collect("127.0.0.1");

            Assert.EndsWith(" (1).zip", file);
            Assert.All(Directory.GetFiles(output).Where(name => !name.EndsWith(" (1).zip")), name => Assert.Equal("kept", File.ReadAllText(name)));
        }

        [Fact]
        public void ListenerHearsTheServiceAnnouncement()
        {
            // The listener is started before the announcement is sent, so the datagram is not
            // missed.
            var listener = new MulticastServer("224.7.8.9", 18511);
            listener.Start();

            Program.Announce(IPAddress.Parse("127.0.0.2"), "Касса", new IPEndPoint(IPAddress.Parse("224.7.8.9"), 18511));

            var buf = listener.GetSocketData(10000).FirstAsync().Wait();
            // The expected layout is four bytes of IPv4 address, a four-byte length at offset 4,
            // then that many bytes of UTF-8 name from offset 8.
            Assert.Equal("127.0.0.2", new IPAddress(buf.Take(4).ToArray()).ToString());
            Assert.Equal("Касса", Encoding.UTF8.GetString(buf, 8, BitConverter.ToInt32(buf, 4)));
        }

        [Fact]
        public void PoolingRulesAdmitEachComputerOnce()
        {
            var pool = new ServicesPoolInfo();
            // A computer can start pooling only once at a time. A failure lets it try again, a
            // success keeps it out until the pool is cleared, and a null name throws.
            Assert.True(pool.TryStartPooling("a"));
            Assert.False(pool.TryStartPooling("a"));
            pool.PoolingFailed("a");
            Assert.True(pool.TryStartPooling("a"));
            pool.PoolingSucceeded("a");
            Assert.False(pool.TryStartPooling("a"));
            pool.ClearPooledComputers();
            Assert.True(pool.TryStartPooling("a"));
            Assert.Throws<ArgumentNullException>(() => pool.TryStartPooling(null));
        }
    }
}
