/*
 * WPF-bindable description of one data collector: its id, its display name, whether its component
 * is installed and whether the user selected it. Each is stored as a dependency property, so
 * bindings get change notifications.
 */
using System.Windows;

namespace Brarovo.Troubleshooter.Client.ViewModel
{
    public sealed class CollectorModel : DependencyObject
    {
        /// <summary>
        /// Registered without metadata, so the bool properties default to false and the string
        /// properties default to null.
        /// </summary>
        public static DependencyProperty IsInstalledProperty = DependencyProperty.Register( "IsInstalled", typeof( bool ),
            typeof( CollectorModel ) );

        public static DependencyProperty IsSelectedProperty = DependencyProperty.Register( "IsSelected", typeof( bool ),
            typeof( CollectorModel ) );

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register( "Name", typeof( string ),
            typeof( CollectorModel ) );

        public static readonly DependencyProperty IdProperty = DependencyProperty.Register( "Id", typeof( string ),
            typeof( CollectorModel ) );

        public bool IsInstalled
        {
            get { return (bool) GetValue( IsInstalledProperty ); }
            set { SetValue( IsInstalledProperty, value ); }
        }

        public bool IsSelected
        {
            get { return (bool) GetValue( IsSelectedProperty ); }
            set { SetValue( IsSelectedProperty, value ); }
        }

        /// <summary>
        /// IsSelected is not set here, so every new collector starts unselected. isInstalled comes
        /// from the collector's owning component.
        /// </summary>
        public CollectorModel( string id, string name, bool isInstalled )
        {
            Id = id;
            Name = name;
            IsInstalled = isInstalled;
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
    }
}
