/*
 * Converts objects to XML text and back using DataContractSerializer. The serialization and
 * deserialization contexts carry whether object references are preserved, and the format settings
 * control indentation. EntityManager holds one application-wide entities provider.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Brarovo.Framework.Common.XmlSerialization.DeserializationContexts;
using Brarovo.Framework.Common.XmlSerialization.SerializationContexts;

namespace Brarovo.Framework.Common.XmlSerialization
{
	/// <summary>
	/// Запись объектов в XML и чтение их обратно (контракты данных).
	/// </summary>
	public static class Serializer
	{
		public static string GetXmlText(object data, DefaultSerializationContext context, SerializationFormatSettings settings)
		{
			// Built for the runtime type of data, so null data throws. With references preserved,
			// shared and cyclic objects are written once and then referred to by id.
			var serializer = new DataContractSerializer(data.GetType(), null, int.MaxValue, false, context.PreserveObjectReferences, null);
			using (var text = new StringWriter())
			{
				// The writer is disposed before the text is read, so all output is flushed; no XML
				// declaration is written.
				using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = settings.Indent, OmitXmlDeclaration = true }))
				{
					serializer.WriteObject(writer, data);
				}
				return text.ToString();
			}
		}

		public static T Deserialize<T>(XmlReader reader, SimpleDeserializationContext context, bool verifyObjectName)
		{
			// Reads a root of type T; with verifyObjectName set to true, a root element with
			// another name throws a SerializationException.
			var serializer = new DataContractSerializer(typeof(T), null, int.MaxValue, false, context.PreserveObjectReferences, null);
			return (T)serializer.ReadObject(reader, verifyObjectName);
		}
	}

	/// <summary>
	/// Оформление XML-текста.
	/// </summary>
	public sealed class SerializationFormatSettings
	{
		/// <summary>
		/// One shared instance with a settable Indent, so changing it changes it for every caller
		/// that uses Default.
		/// </summary>
		public static readonly SerializationFormatSettings Default = new SerializationFormatSettings { Indent = true };

		public bool Indent { get; set; }
	}
}

namespace Brarovo.Framework.Common.XmlSerialization.SerializationContexts
{
	public class DefaultSerializationContext
	{
		public DefaultSerializationContext(bool preserveObjectReferences)
		{
			PreserveObjectReferences = preserveObjectReferences;
		}

		public bool PreserveObjectReferences { get; private set; }
	}
}

namespace Brarovo.Framework.Common.XmlSerialization.DeserializationContexts
{
	public class SimpleDeserializationContext
	{
		public SimpleDeserializationContext(object entitiesProvider, bool preserveObjectReferences)
		{
			EntitiesProvider = entitiesProvider;
			PreserveObjectReferences = preserveObjectReferences;
		}

		/// <summary>
		/// Источник сущностей, на которые ссылаются читаемые данные.
		/// </summary>
		public object EntitiesProvider { get; private set; }

		public bool PreserveObjectReferences { get; private set; }
	}
}

namespace Brarovo.Framework.Data
{
	public static class EntityManager
	{
		/// <summary>
		/// Источник сущностей приложения.
		/// </summary>
		public static object EntitiesProvider { get; set; }
	}
}
