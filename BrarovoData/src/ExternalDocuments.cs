/*
 * Defines the kinds of exportable documents as a closed set of named instances, along with the
 * document, item and cash-flow classes that export code fills. Each ExternalDocumentType adds
 * itself to a shared list during static initialization, so VALUES lists the kinds in declaration
 * order. A kind's localized name is looked up in a resource table using its Name as the key. An
 * ExternalDocument holds header fields and its items. ExternalDocumentItem.Create turns an item
 * into a record of a chosen runtime type by copying matching properties and then linking the
 * record to the document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Resources;
using Brarovo.Common.Localization;
using Brarovo.Framework.Data;

namespace Brarovo.Data
{
	/// <summary>
	/// Тип внешнего (выгружаемого) документа.
	/// </summary>
	[DataClass("ExternalDocumentType")]
	public sealed class ExternalDocumentType : ILocalizedValue
	{
		/// <summary>
		/// Both lists must stay declared above the instances, because static initializers run in
		/// text order. The constructor adds to values, which would still be null if it were
		/// declared later.
		/// </summary>
		private static readonly ResourceManager names = new ResourceManager("Brarovo.Data.ExternalDocumentTypeNames", typeof(ExternalDocumentType).Assembly);
		private static readonly List<ExternalDocumentType> values = new List<ExternalDocumentType>();

		public static readonly ExternalDocumentType SALES_DOCUMENT = new ExternalDocumentType("SALES_DOCUMENT");
		public static readonly ExternalDocumentType INCOMING_INVOICE = new ExternalDocumentType("INCOMING_INVOICE");
		public static readonly ExternalDocumentType PRODUCTION_DOCUMENT = new ExternalDocumentType("PRODUCTION_DOCUMENT");
		public static readonly ExternalDocumentType TRANSFORMATION_DOCUMENT = new ExternalDocumentType("TRANSFORMATION_DOCUMENT");
		public static readonly ExternalDocumentType INTERNAL_TRANSFER = new ExternalDocumentType("INTERNAL_TRANSFER");
		public static readonly ExternalDocumentType WRITEOFF_DOCUMENT = new ExternalDocumentType("WRITEOFF_DOCUMENT");
		public static readonly ExternalDocumentType OUTGOING_INVOICE = new ExternalDocumentType("OUTGOING_INVOICE");
		public static readonly ExternalDocumentType PROFIT_TAKING_DOCUMENT = new ExternalDocumentType("PROFIT_TAKING_DOCUMENT");
		public static readonly ExternalDocumentType INCOMING_INVENTORY = new ExternalDocumentType("INCOMING_INVENTORY");
		public static readonly ExternalDocumentType RETURNED_INVOICE = new ExternalDocumentType("RETURNED_INVOICE");
		public static readonly ExternalDocumentType CASH_FLOW = new ExternalDocumentType("CASH_FLOW");
		public static readonly ExternalDocumentType EMPLOYEE_TIME_ACCOUNTING = new ExternalDocumentType("EMPLOYEE_TIME_ACCOUNTING");
		public static readonly ExternalDocumentType SESSION_ORDERS = new ExternalDocumentType("SESSION_ORDERS");
		public static readonly ExternalDocumentType INCOMING_SERVICE = new ExternalDocumentType("INCOMING_SERVICE");
		public static readonly ExternalDocumentType OUTGOING_SERVICE = new ExternalDocumentType("OUTGOING_SERVICE");
		public static readonly ExternalDocumentType DISASSEMBLE_DOCUMENT = new ExternalDocumentType("DISASSEMBLE_DOCUMENT");

		/// <summary>
		/// Все типы в порядке объявления.
		/// </summary>
		public static readonly ReadOnlyCollection<ExternalDocumentType> VALUES = values.AsReadOnly();

		/// <summary>
		/// Private, so the only kinds are the static fields above; each construction appends to
		/// values, and that is how VALUES gets its order.
		/// </summary>
		private ExternalDocumentType(string name)
		{
			Name = name;
			values.Add(this);
		}

		/// <summary>
		/// Name serves both as the resource key for the localized name and as the ToString result.
		/// </summary>
		public string Name { get; private set; }

		public ResourceManager NameResources
		{
			get { return names; }
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// Внешний (выгружаемый) документ.
	/// </summary>
	public class ExternalDocument
	{
		public ExternalDocument()
		{
			Items = new List<ExternalDocumentItem>();
		}

		public ExternalDocumentType Type { get; set; }

		public DateTime? Date { get; set; }

		public Guid? RmsDocumentGuid { get; set; }

		public string DepartmentId { get; set; }

		public string DepartmentName { get; set; }

		public List<ExternalDocumentItem> Items { get; private set; }

		/// <summary>
		/// Null becomes an empty string, so callers such as the preview item properties never see
		/// null.
		/// </summary>
		public string GetDepartmentId()
		{
			return DepartmentId ?? string.Empty;
		}

		public string GetDepartmentName()
		{
			return DepartmentName ?? string.Empty;
		}
	}

	/// <summary>
	/// Позиция внешнего документа.
	/// </summary>
	public class ExternalDocumentItem
	{
		public ExternalDocument Document { get; set; }

		/// <summary>
		/// Создаёт запись типа <paramref name="type"/> для позиции документа: переносит в неё
		/// одноимённые свойства позиции и привязывает её к документу.
		/// </summary>
		public static ExternalDocumentItem Create(Type type, ExternalDocument document, ExternalDocumentItem item)
		{
			// The type needs a public parameterless constructor and must derive from
			// ExternalDocumentItem; otherwise creation or the cast throws.
			var record = (ExternalDocumentItem)Activator.CreateInstance(type);
			foreach (var property in item.GetType().GetProperties())
			{
				var target = type.GetProperty(property.Name);
				// A property is copied only when the target type has a writable public property of
				// the same name whose type can hold the source value; read-only target properties
				// are skipped.
				if (target != null && target.CanWrite && property.CanRead && target.PropertyType.IsAssignableFrom(property.PropertyType))
				{
					target.SetValue(record, property.GetValue(item, null), null);
				}
			}
			// Set after the copy loop so it overrides any Document value taken from the source
			// item.
			record.Document = document;
			return record;
		}
	}

	/// <summary>
	/// Движение денежных средств.
	/// </summary>
	public class ExternalCashFlow : ExternalDocument
	{
		public ExternalCashFlow()
		{
			// Subclasses get CASH_FLOW as their kind unless they overwrite Type.
			Type = ExternalDocumentType.CASH_FLOW;
		}

		/// <summary>
		/// Копирует поля движения в <paramref name="target"/>.
		/// </summary>
		public void FieldsCopy(ExternalCashFlow target)
		{
			target.Type = Type;
			target.Date = Date;
			target.RmsDocumentGuid = RmsDocumentGuid;
			target.DepartmentId = DepartmentId;
			target.DepartmentName = DepartmentName;
			// Items are appended to whatever the target already holds, and the same item objects
			// end up in both lists.
			target.Items.AddRange(Items);
		}
	}

	/// <summary>
	/// Запись документа к выгрузке.
	/// </summary>
	public class ExportDocumentRecordWrapper
	{
		public object Record { get; set; }

		public ExternalDocument ExternalDocument { get; set; }
	}

	/// <summary>
	/// Запись выгрузки движений денежных средств.
	/// </summary>
	public class CashFlowExportDocumentRecord
	{
		public CashFlowExportDocumentRecord()
		{
			CashFlows = new List<ExternalCashFlow>();
		}

		public List<ExternalCashFlow> CashFlows { get; private set; }
	}
}
