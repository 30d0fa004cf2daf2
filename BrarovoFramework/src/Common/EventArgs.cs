using System;
using System.Collections.Generic;

namespace Brarovo.Framework.Common
{
	/// <summary>
	/// Аргументы события с одним значением.
	/// </summary>
	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}

	public static class ListExtensions
	{
		/// <summary>
		/// Заменяет содержимое списка элементами <paramref name="items"/>.
		/// </summary>
		public static void Set<T>(this List<T> list, IEnumerable<T> items)
		{
			list.Clear();
			list.AddRange(items);
		}
	}
}

namespace Brarovo.Framework.Common
{
	using System.Linq;

	public static class ObjectExtensions
	{
		/// <summary>
		/// Значение не равно ни одному из <paramref name="values"/>.
		/// </summary>
		public static bool NotIn<T>(this T value, params T[] values)
		{
			return !values.Contains(value);
		}
	}
}
