using Brarovo.Framework.Data;

namespace Brarovo.Data {
	#region BraratroCard5

	/// <summary>
	/// Описывает по какому атрибуту карточки будет осуществлять поиск
	/// </summary>
	[DataClass( "BraratroCard51SearchScope" )]
	public enum BraratroCard51SearchScope {
		/// <summary>
		/// По номеру телефона
		/// </summary>
		PHONE,

		/// <summary>
		/// По номеру карты лояльности
		/// </summary>
		CARD_NUMBER,

		/// <summary>
		/// По строке с карты лояльности
		/// </summary>
		CARD_TRACK,

		/// <summary>
		/// По платёжному токену
		/// </summary>
		PAYMENT_TOKEN,

		/// <summary>
		/// По email
		/// </summary>
		EMAIL

	};

	#endregion

	#region BraratroNet

	/// <summary>
	/// Вид внешнего идентификатора.
	/// </summary>
	[DataClass( "BraratroNetExternalIdType" )]
	public enum BraratroNetExternalIdType {
		/// <summary>
		/// Телефон.
		/// </summary>
		PHONE,
		/// <summary>
		/// Номер карты.
		/// </summary>
		MAGNET_CARD,
		/// <summary>
		/// Штрихкод программы.
		/// </summary>
		BARCODE,
		/// <summary>
		/// ID клиента в Brarovo.
		/// </summary>
		ID
	};

	#endregion
}
