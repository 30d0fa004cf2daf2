using System;
using System.Configuration;
using System.ServiceModel;

namespace Brarovo.Framework.Src.WcfCommon
{
	/// <summary>
	/// Вызов WCF-сервиса на компьютере по его адресу.
	/// </summary>
	public static class ServiceCaller
	{
		/// <summary>
		/// Порт сервисов берётся из настройки приложения ServicePort.
		/// </summary>
		public static int ServicePort
		{
			get { return int.Parse(ConfigurationManager.AppSettings["ServicePort"]); }
		}

		/// <summary>
		/// Привязка сервисов: BasicHttpBinding с потоковой передачей.
		/// </summary>
		public static BasicHttpBinding CreateBinding()
		{
			return new BasicHttpBinding
			{
				TransferMode = TransferMode.Streamed,
				MaxReceivedMessageSize = long.MaxValue,
				SendTimeout = TimeSpan.FromMinutes(10)
			};
		}

		/// <summary>
		/// Адрес сервиса контракта <typeparamref name="TService"/> на компьютере.
		/// </summary>
		public static Uri GetAddress<TService>(string ipAddress)
		{
			return new Uri(string.Format("http://{0}:{1}/{2}", ipAddress, ServicePort, typeof(TService).Name));
		}

		public static TResult Call<TService, TResult>(Func<TService, TResult> call, string ipAddress)
		{
			var factory = new ChannelFactory<TService>(CreateBinding(), new EndpointAddress(GetAddress<TService>(ipAddress)));
			var channel = factory.CreateChannel();
			try
			{
				var result = call(channel);
				((ICommunicationObject)channel).Close();
				return result;
			}
			catch
			{
				((ICommunicationObject)channel).Abort();
				throw;
			}
		}
	}
}
