using System;
using System.IO;
using System.Linq;

namespace Brarovo.Framework.Common
{
	/// <summary>
	/// Интервал дат; любая из границ может быть не задана.
	/// </summary>
	public sealed class DateInterval
	{
		public DateInterval(DateTime? from, DateTime? to)
		{
			From = from;
			To = to;
		}

		public DateTime? From { get; private set; }

		public DateTime? To { get; private set; }
	}

	/// <summary>
	/// Состояние фоновой операции.
	/// </summary>
	public interface IWorkerState
	{
		bool CancellationPending { get; }
	}

	public class BrarovoException : Exception
	{
		public BrarovoException(string message)
			: base(message)
		{
		}
	}

	public static class FileHelper
	{
		public static string NormalizeFileName(string fileName, char replacement)
		{
			return NormalizeFileName(fileName, replacement.ToString(), null);
		}

		/// <summary>
		/// Заменяет символы, недопустимые в имени файла, и дополнительные символы на <paramref name="replacement"/>.
		/// </summary>
		public static string NormalizeFileName(string fileName, string replacement, char[] additionalInvalidChars)
		{
			var invalidChars = Path.GetInvalidFileNameChars().Concat(additionalInvalidChars ?? new char[0]).ToArray();
			return string.Join(replacement, fileName.Split(invalidChars));
		}
	}
}

namespace Brarovo.Framework.Common.Currency
{
	using System.Globalization;

	public static class CurrencyHelper
	{
		/// <summary>
		/// Число знаков после запятой в денежных суммах текущей культуры.
		/// </summary>
		public static int GetMoneyPrecision()
		{
			return CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits;
		}
	}
}
