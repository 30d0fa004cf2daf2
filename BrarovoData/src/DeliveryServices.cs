namespace Brarovo.Data
{
	/// <summary>
	/// Интерфейс сервиса Delivery: история заказов клиентов.
	/// </summary>
	public interface ICustomerOrdersHistoryService
	{
	}

	/// <summary>
	/// Интерфейс сервиса Delivery: черновики заказов.
	/// </summary>
	public interface IDeliveryOrdersDraftService
	{
	}

	/// <summary>
	/// Интерфейс сервиса Delivery: заказы.
	/// </summary>
	public interface IDeliveryOrdersService
	{
	}

	/// <summary>
	/// Интерфейс сервиса Delivery: загрузка заказов.
	/// </summary>
	public interface IDeliveryOrdersLoadingService
	{
	}

	/// <summary>
	/// Интерфейс сервиса: рассылка геопозиций курьеров.
	/// </summary>
	public interface IDeliveryCourierLocationService
	{
	}
}
