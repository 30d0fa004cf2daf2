using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Brarovo.Troubleshooter.Core
{
	/// <summary>
	/// Собранные данные одного компьютера: имя файла и поток его содержимого.
	/// </summary>
	public sealed class CollectDataResult
	{
		public CollectDataResult(string outputFileName, Stream outputFileStream)
		{
			OutputFileName = outputFileName;
			OutputFileStream = outputFileStream;
		}

		public string OutputFileName { get; private set; }

		public Stream OutputFileStream { get; private set; }
	}

	public static class ZipHelper
	{
		/// <summary>
		/// Добавляет в архив запись с содержимым потока.
		/// </summary>
		public static void AddEntry(ZipArchive archive, string entryName, Stream content)
		{
			using (var entry = archive.CreateEntry(entryName).Open())
			{
				content.CopyTo(entry);
			}
		}
	}
}

namespace Brarovo.Troubleshooter.Core.Extensions
{
	public static class IPAddressExtensions
	{
		/// <summary>
		/// Адрес IPv4 из диапазона групповой рассылки 224.0.0.0–239.255.255.255.
		/// </summary>
		public static bool IsMulticastIpv4(this IPAddress address)
		{
			if (address.AddressFamily != AddressFamily.InterNetwork)
				return false;
			var first = address.GetAddressBytes()[0];
			return first >= 224 && first <= 239;
		}
	}
}

namespace Brarovo.Troubleshooter.Core.Multicast
{
	/// <summary>
	/// Приём датаграмм группы рассылки.
	/// </summary>
	public sealed class MulticastServer
	{
		private readonly IPAddress group;
		private readonly int port;
		private UdpClient client;

		public MulticastServer(string ip, int port)
		{
			group = IPAddress.Parse(ip);
			this.port = port;
		}

		/// <summary>
		/// Открывает порт и вступает в группу.
		/// </summary>
		public void Start()
		{
			client = new UdpClient();
			client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			client.Client.Bind(new IPEndPoint(IPAddress.Any, port));
			client.JoinMulticastGroup(group);
		}

		/// <summary>
		/// Датаграммы группы; последовательность завершается, когда за <paramref name="timeout"/> мс ничего не пришло.
		/// </summary>
		public IObservable<byte[]> GetSocketData(int timeout)
		{
			return Observable.Create<byte[]>((observer, cancel) => Task.Run(() =>
			{
				client.Client.ReceiveTimeout = timeout;
				while (!cancel.IsCancellationRequested)
				{
					var remote = new IPEndPoint(IPAddress.Any, 0);
					byte[] data;
					try
					{
						data = client.Receive(ref remote);
					}
					catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
					{
						break;
					}
					observer.OnNext(data);
				}
				observer.OnCompleted();
			}, cancel));
		}
	}
}
