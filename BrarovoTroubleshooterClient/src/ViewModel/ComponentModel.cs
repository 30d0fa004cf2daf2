/*
 * View model for one component and its collectors, which keeps a three-state selection in step in
 * both directions. A tracked object path watches IsSelected on the collectors, and when it reports
 * a change the component's IsSelected is recomputed. The result is true when all collectors are
 * selected, false when none are, and null when they are mixed. Setting the component's IsSelected
 * to true or false pushes that value down to every collector, while null leaves them alone.
 * Marking the component not installed clears its selection, and Dispose stops the tracking started
 * in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.ObjectPaths;
using JetBrains.Annotations;

namespace Brarovo.Troubleshooter.Client.ViewModel
{
    public sealed class ComponentModel : DependencyObject, IDisposable
    {
        public static DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                "IsSelected", typeof(bool?), typeof(ComponentModel), new HandleChangesPropertyMetadata(true, IsSelectedPropertyChanged));

        public static DependencyProperty IsInstalledProperty =
            DependencyProperty.Register(
                "IsInstalled", typeof(bool), typeof(ComponentModel), new HandleChangesPropertyMetadata(true, IsInstalledPropertyChanged));

        public static readonly DependencyProperty NameProperty =
                DependencyProperty.Register(
                    "Name", typeof(string), typeof(ComponentModel), new HandleChangesPropertyMetadata());

        private readonly ObservableCollection<CollectorModel> collectors;

        private readonly ObjectPath.LinearPath childIsSelectedPath;


        public bool? IsSelected
        {
            get { return (bool?) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsInstalled
        {
            get { return (bool) GetValue(IsInstalledProperty); }
            set { SetValue(IsInstalledProperty, value); }
        }

        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public ReadOnlyObservableCollection<CollectorModel> Collectors { get; private set; }


        public ComponentModel(string name, bool isInstalled)
        {
            Name = name;

            collectors = new ObservableCollection<CollectorModel>();
            Collectors = new ReadOnlyObservableCollection<CollectorModel>(collectors);

            // Because the default is true, passing false here runs IsInstalledPropertyChanged,
            // setting IsSelected to false while the collector list is still empty.
            IsInstalled = isInstalled;

            childIsSelectedPath = ObjectPath
                .Create<ComponentModel>(model => model.Collectors)
                .Combine(CollectorModel.IsSelectedProperty);
            childIsSelectedPath.PathDataChanged += childIsSelectedPath_PathDataChanged;
            // Tracking is tied to this instance and released only by Dispose.
            childIsSelectedPath.StartTrackingChanges(this);
        }

        private void childIsSelectedPath_PathDataChanged(ObjectPath.Path path, DependencyObject dependencyObject)
        {
            // For example, 3 collectors with 2 selected give count 2, so IsSelected becomes null,
            // and with 0 selected it becomes false. An empty list gives 0 equal to Count 0, so the
            // result is true.
            var count = Collectors.Count(collector => collector.IsSelected);
            if (count == Collectors.Count)
            {
                IsSelected = true;
            }
            else
            {
                IsSelected = count == 0
                                 ? (bool?) false
                                 : null;
            }
        }

        private static void IsSelectedPropertyChanged(DependencyObject dependencyObject,
                                                      DependencyPropertyChangedEventArgs changedEventArgs)
        {
            var component = (ComponentModel) dependencyObject;
            var isSelected = component.IsSelected;
            // Null comes from a mixed set of collectors, so it must not overwrite their individual
            // values.
            if (!isSelected.HasValue)
            {
                return;
            }

            foreach (var collector in component.Collectors)
            {
                collector.IsSelected = isSelected.Value;
            }
        }

        private static void IsInstalledPropertyChanged(DependencyObject dependencyObject,
                                                      DependencyPropertyChangedEventArgs changedEventArgs)
        {
            var component = (ComponentModel)dependencyObject;

            // Only the change to not installed acts; reinstalling does not restore the selection.
            if (!component.IsInstalled)
            {
                component.IsSelected = false;
            }
        }

        public void AddCollector([NotNull] CollectorModel collector)
        {
            if (collector == null)
            {
                throw new ArgumentNullException("collector");
            }

            // The item goes into the private list that the read-only Collectors wraps, so
            // observers of Collectors see it.
            collectors.Add(collector);
        }

        public void Dispose()
        {
            // This detaches the path tracking from this instance, mirroring StartTrackingChanges
            // in the constructor.
            childIsSelectedPath.StopTrackingChanges(this);
        }
    }
}
