using System;

namespace Brarovo.Common
{
	/// <summary>
	/// Вызов метода сервиса, возвращающий результат типа <typeparamref name="T"/>.
	/// </summary>
	public interface IServiceMethodCall<T>
	{
	}

	/// <summary>
	/// Обработчик ошибки асинхронного вызова сервиса.
	/// </summary>
	public delegate void AsyncErrorHandler(Exception error);
}
