using JetBrains.Annotations;
using Brarovo.Common;

namespace Brarovo.Data
{
	/// <summary>
	/// Фабрика клиентских сервисов Delivery.
	/// </summary>
	public interface IDeliveryServiceClientFactory
	{
		/// <summary>
		/// Сервис Delivery: история заказов клиентов.
		/// </summary>
		ICustomerOrdersHistoryService CustomerOrdersHistoryService { get; }

		/// <summary>
		/// Сервис Delivery: черновики заказов.
		/// </summary>
		IDeliveryOrdersDraftService DeliveryOrdersDraftService { get; }
		
		/// <summary>
		/// Сервис Delivery: заказы.
		/// </summary>
		IDeliveryOrdersService DeliveryOrdersService { get; }
		
		/// <summary>
		/// Сервис Delivery: стоп-листы.
		/// </summary>
		IDeliveryStopListService DeliveryStopListService { get; }
		
		/// <summary>
		/// Сервис Delivery: загрузка заказов.
		/// </summary>
		IDeliveryOrdersLoadingService DeliveryOrdersLoadingService { get; }

		/// <summary>
		/// Сервис: рассылка геопозиций курьеров.
		/// </summary>
		IDeliveryCourierLocationService DeliveryCourierLocationService { get; }
	}

	/// <summary>
	/// Интерфейс сервиса Delivery: стоп-листы.
	/// </summary>
	public interface IDeliveryStopListService
	{
		/// <summary>
		/// Очищает все стоп-листы во всех филиалах.
		/// </summary>
		IServiceMethodCall<object> ClearAllStopLists();

		/// <summary>
		/// <see cref="ClearAllStopLists()"/>
		/// </summary>
		void ClearAllStopLists(AsyncErrorHandler errorHandler, System.Action resultHandler);

		/// <summary>
		/// <see cref="ClearAllStopLists()"/>
		/// </summary>
		System.Threading.Tasks.Task<object> ClearAllStopLists([CanBeNull] object asyncState);
	}
}
