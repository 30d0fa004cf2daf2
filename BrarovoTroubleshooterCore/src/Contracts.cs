using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Brarovo.Troubleshooter.Core.Contracts
{
	/// <summary>
	/// Сервис Troubleshooter, работающий на каждом компьютере.
	/// </summary>
	[ServiceContract]
	public interface ITroubleshooterWcfService
	{
		/// <summary>
		/// Имя компьютера и его компоненты со сборщиками данных.
		/// </summary>
		[OperationContract]
		ComputerInfo GetComputerInfo();

		/// <summary>
		/// Zip-архив данных выбранных сборщиков за интервал дат.
		/// </summary>
		[OperationContract]
		Stream CollectData(CollectDataRequest request);
	}

	[DataContract]
	public class ComputerInfo
	{
		[DataMember]
		public string ComputerName { get; set; }

		[DataMember]
		public List<ComponentInfo> Components { get; set; }
	}

	[DataContract]
	public class ComponentInfo
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool IsInstalled { get; set; }

		[DataMember]
		public List<DataCollectorInfo> DataCollectors { get; set; }
	}

	[DataContract]
	public class DataCollectorInfo
	{
		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string Name { get; set; }
	}

	[DataContract]
	public class CollectDataRequest
	{
		[DataMember]
		public DateTime FromDate { get; set; }

		[DataMember]
		public DateTime ToDate { get; set; }

		[DataMember]
		public IEnumerable<string> DataCollectorsId { get; set; }
	}
}
