/*
 * Holds two values that cannot change after construction; Tuples.Pair infers the type arguments,
 * e.g. Tuples.Pair(1, "a") gives a Pair<int, string>.
 */
namespace Brarovo.Framework.Common
{
	public sealed class Pair<TFirst, TSecond>
	{
		public Pair(TFirst first, TSecond second)
		{
			First = first;
			Second = second;
		}

		public TFirst First { get; private set; }

		public TSecond Second { get; private set; }
	}

	public static class Tuples
	{
		public static Pair<TFirst, TSecond> Pair<TFirst, TSecond>(TFirst first, TSecond second)
		{
			return new Pair<TFirst, TSecond>(first, second);
		}
	}
}
