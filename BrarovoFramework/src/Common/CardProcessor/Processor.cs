using System;
using System.Collections.Generic;

namespace Brarovo.Framework.Common.CardProcessor
{
	/// <summary>
	/// Обработчик устройства ввода карт: хост настраивает его, подключает и получает события прокатки карты.
	/// </summary>
	public abstract class Processor
	{
		public event EventHandler<EventArgs<MagnetTrackData>> CardRollSucceeded;
		public event EventHandler<EventArgs<object>> CardRollFailed;
		public event EventHandler CardRollCompleted;
		public event EventHandler CardRollStarted;

		/// <summary>
		/// Нужен ли обработчик при данной настройке.
		/// </summary>
		public abstract bool CheckIsActive(ICardReaderConfig config);

		public abstract bool Enabled { get; set; }

		public abstract void Configurate(ICardReaderConfig config);

		public abstract void Attach();

		public abstract void Detach();

		/// <summary>
		/// Захват устройства хостом; базовому обработчику делать нечего.
		/// </summary>
		public virtual void Claim()
		{
		}

		/// <summary>
		/// Освобождение устройства хостом; базовому обработчику делать нечего.
		/// </summary>
		public virtual void Release()
		{
		}

		protected void OnCardRollSucceeded(object sender, EventArgs<MagnetTrackData> e)
		{
			var handler = CardRollSucceeded;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected void OnCardRollFailed(object sender, EventArgs<object> e)
		{
			var handler = CardRollFailed;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected void OnCardRollCompleted(object sender, EventArgs e)
		{
			var handler = CardRollCompleted;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected void OnCardRollStarted(object sender, EventArgs e)
		{
			var handler = CardRollStarted;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
	}

	/// <summary>
	/// Настройка устройств ввода карт и штрихкодов; её передаёт хост.
	/// </summary>
	public interface ICardReaderConfig
	{
		List<string> OPOSBarcodeScanerName { get; }

		List<string> ComBarcodeScanerPort { get; }

		bool UseKeyboardBarcodeScaner { get; }

		bool Configured { get; }

		/// <summary>
		/// Время ожидания конца ввода, мс.
		/// </summary>
		uint BarcodeReaderTimeout { get; }
	}

	/// <summary>
	/// Настройка клавиатурного считывателя карт: коды виртуальных клавиш префикса и суффикса.
	/// </summary>
	public interface INonPOSCardReaderConfig
	{
		List<int> CardReaderPrefix { get; }

		List<int> CardReaderSuffix { get; }
	}

	/// <summary>
	/// Данные прокатанной карты или считанного штрихкода.
	/// </summary>
	public sealed class MagnetTrackData
	{
		public MagnetTrackData(string source, string data, string deviceName, string track2)
		{
			Source = source;
			Data = data;
			DeviceName = deviceName;
			Track2 = track2;
		}

		/// <summary>
		/// Описание устройства-источника.
		/// </summary>
		public string Source { get; private set; }

		public string Data { get; private set; }

		public string DeviceName { get; private set; }

		public string Track2 { get; private set; }
	}
}
