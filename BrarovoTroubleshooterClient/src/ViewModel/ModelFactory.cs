/*
 * Turns the ComputerInfo, ComponentInfo and DataCollectorInfo contracts into computer, component
 * and collector view models, building the tree from the top down.
 */
using JetBrains.Annotations;
using Brarovo.Framework.Common;
using Brarovo.Troubleshooter.Core.Contracts;

namespace Brarovo.Troubleshooter.Client.ViewModel
{
	static public class ModelFactory
	{
		public static ComputerModel GetComputerModel( [NotNull] ComputerInfo computerInfo, [NotNull] Pair<string, string> computer )
		{
			if ( computerInfo == null )
				throw new System.ArgumentNullException( "computerInfo" );
			// The pair's Second must equal the reported computer name, otherwise null is returned.
			// First becomes the model's IP address.
			if (computerInfo.ComputerName == computer.Second)
			{
				var resultComputerModel = new ComputerModel( computerInfo.ComputerName, computer.First );
				foreach ( var computerInfoComponent in computerInfo.Components )
					resultComputerModel.AddComponent( GetComponentModel( computerInfoComponent ) );
				return resultComputerModel;
			}
			return null;
		}

		private static ComponentModel GetComponentModel( [NotNull] ComponentInfo componentInfo )
		{
			if ( componentInfo == null )
				throw new System.ArgumentNullException( "componentInfo" );
			var resultComponentModel = new ComponentModel( componentInfo.Name, componentInfo.IsInstalled );
			foreach ( var componentInfoDataCollector in componentInfo.DataCollectors )
				resultComponentModel.AddCollector( GetCollectorModel( componentInfoDataCollector, resultComponentModel.IsInstalled ) );
			return resultComponentModel;
		}

		private static CollectorModel GetCollectorModel( [NotNull] DataCollectorInfo dataCollectorInfo, bool isInstalled )
		{
			if ( dataCollectorInfo == null )
				throw new System.ArgumentNullException( "dataCollectorInfo" );
			return new CollectorModel( dataCollectorInfo.Id, dataCollectorInfo.Name, isInstalled );
		}
	}
}
