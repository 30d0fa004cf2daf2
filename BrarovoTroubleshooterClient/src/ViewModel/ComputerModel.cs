/*
 * View model for one computer and its components, with a three-state IsSelected kept in step in
 * both directions. Setting it to true or false pushes the value down to every installed component.
 * Any change to a component's IsSelected recomputes the computer's value. That upward link is an
 * ObjectPath over Components and each ComponentModel.IsSelectedProperty; the constructor starts it
 * and Dispose stops it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.ObjectPaths;
using static Brarovo.Framework.Common.ObjectPaths.ObjectPath;
using Brarovo.Troubleshooter.Core.Contracts;

namespace Brarovo.Troubleshooter.Client.ViewModel
{
	sealed public class ComputerModel : DependencyObject, IDisposable
	{
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register( "IsSelected", typeof( bool? ), typeof( ComputerModel ),
				new HandleChangesPropertyMetadata( true, IsSelectedPropertyChanged ) );

		private readonly String name;
		private readonly String ipAddress;
		private readonly ObservableCollection<ComponentModel> components;
		private readonly LinearPath childIsSelectedPath;

		public bool? IsSelected
		{
			get { return (bool?) GetValue( IsSelectedProperty ); }
			set { SetValue( IsSelectedProperty, value ); }
		}

		public bool AnyComponentSelected
		{
			// Null, meaning a mixed state, counts as selected, so only false means nothing is
			// chosen.
			get { return IsSelected ?? true; }
		}

		public bool IsLocal
		{
			get { return Name == MainWindowModel.ComputerName; }
		}

		/// <summary>
		/// Получить имя компьютера.
		/// </summary>
		public String Name
		{
			get { return name; }
		}

		/// <summary>
		/// Получить IP адрес компьютера.
		/// </summary>
		public String IpAddress
		{
			get { return ipAddress; }
		}

		/// <summary>
		/// Получить список компонент.
		/// </summary>
		public ReadOnlyObservableCollection<ComponentModel> Components { get; private set; }

		/// <summary>
		/// Создает экземепляр класса <see cref="ComputerModel"/>.
		/// </summary>
		public ComputerModel( string name, string ipAddress )
		{
			this.name = name;
			this.ipAddress = ipAddress;
			components = new ObservableCollection<ComponentModel>();
			Components = new ReadOnlyObservableCollection<ComponentModel>( components );

			childIsSelectedPath =
				ObjectPath.Create<ComputerModel>( model => model.Components )
					.Combine( ComponentModel.IsSelectedProperty );
			childIsSelectedPath.PathDataChanged += childIsSelectedPath_PathDataChanged;
			childIsSelectedPath.StartTrackingChanges( this );
		}

		/// <summary>
		/// Only installed components count. Example with three installed: two selected gives null;
		/// none selected and none null gives false; all three selected gives true. With no
		/// installed components both counts are zero, so the result is true.
		/// </summary>
		private void childIsSelectedPath_PathDataChanged( Path path, DependencyObject dependencyObject )
		{
			var installedComponents = Components.Where( model => model.IsInstalled ).ToList();
			var selectedItemsCount = installedComponents.Count( component => component.IsSelected == true );
			if ( selectedItemsCount == installedComponents.Count )
				IsSelected = true;
			else
				IsSelected = selectedItemsCount == 0 && !installedComponents.Any( component => component.IsSelected == null )
					? false
					: (bool?) null;
		}

		/// <summary>
		/// Добавить дочерний компонентный объект.
		/// </summary>
		public void AddComponent( [NotNull] ComponentModel component )
		{
			if ( component == null )
				throw new ArgumentNullException( "component" );

			components.Add( component );
		}

		private static void IsSelectedPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var currentModel = (ComputerModel) d;
			var currentModelIsSelected = currentModel.IsSelected;
            // Returning on null keeps a mixed child state intact. When the recomputation sets true
            // or false, the children already hold that value, so pushing it down changes nothing
            // and starts no loop.
            if (currentModelIsSelected == null)
                return;
			foreach ( var componentModel in currentModel.Components.Where( componentModel => componentModel.IsInstalled ) )
				componentModel.IsSelected = currentModelIsSelected;
		}

		public void Dispose()
		{
			// Detaches the path tracking from this model; call it when the model is discarded.
			childIsSelectedPath.StopTrackingChanges( this );
		}
	}
}
