using System.Resources;

namespace Brarovo.Common.Localization
{
	/// <summary>
	/// Именованное значение, локализованное имя которого берётся из таблицы ресурсов.
	/// </summary>
	public interface ILocalizedValue
	{
		string Name { get; }

		ResourceManager NameResources { get; }
	}

	public static class LocalizationExtensions
	{
		/// <summary>
		/// Локализованное имя значения; если его нет в таблице, имя значения.
		/// </summary>
		public static string GetLocalName(this ILocalizedValue value)
		{
			return value.NameResources.GetString(value.Name) ?? value.Name;
		}
	}
}
