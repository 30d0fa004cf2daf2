namespace Brarovo.Common.Extensions
{
	public static class NullableExtensions
	{
		/// <summary>
		/// Значение или, если его нет, значение типа по умолчанию.
		/// </summary>
		public static T GetValueOrFakeDefault<T>(this T? value) where T : struct
		{
			return value.GetValueOrDefault();
		}
	}
}
