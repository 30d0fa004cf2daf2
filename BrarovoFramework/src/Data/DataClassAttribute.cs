using System;

namespace Brarovo.Framework.Data
{
	/// <summary>
	/// Помечает тип данных, передаваемый между компонентами, и задаёт его имя.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = false)]
	public sealed class DataClassAttribute : Attribute
	{
		public DataClassAttribute(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Имя класса данных.
		/// </summary>
		public string Name { get; private set; }
	}
}
