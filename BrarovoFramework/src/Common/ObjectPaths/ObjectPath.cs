/*
 * Watches one dependency property on every element of a collection reached from a root object.
 * Create compiles an expression into a getter from the root to the collection, and Combine binds
 * the property. The resulting LinearPath subscribes to value changes of each element and, if the
 * collection sends notifications, to its CollectionChanged event. PathDataChanged fires with the
 * element whose property changed or that was added. StopTrackingChanges removes the subscriptions
 * and should be given the same root as StartTrackingChanges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;

namespace Brarovo.Framework.Common.ObjectPaths
{
	/// <summary>
	/// Путь от объекта к данным: коллекция объекта и свойство зависимостей её элементов.
	/// </summary>
	public static class ObjectPath
	{
		public delegate void PathDataChangedHandler(Path path, DependencyObject dependencyObject);

		public static Path Create<T>(Expression<Func<T, object>> expression)
		{
			// Compiled once here; a root that is not a T makes the cast throw
			// InvalidCastException.
			var getter = expression.Compile();
			return new Path(root => getter((T)root));
		}

		public class Path
		{
			protected readonly Func<object, object> getter;

			internal Path(Func<object, object> getter)
			{
				this.getter = getter;
			}

			/// <summary>
			/// Путь до свойства <paramref name="property"/> каждого элемента коллекции.
			/// </summary>
			public LinearPath Combine(DependencyProperty property)
			{
				return new LinearPath(getter, property);
			}
		}

		/// <summary>
		/// Следит за свойством у каждого элемента коллекции, в том числе добавленного позже.
		/// </summary>
		public sealed class LinearPath : Path
		{
			private readonly DependencyProperty property;
			/// <summary>
			/// Elements already subscribed; this list keeps an element from being subscribed twice,
			/// so one change raises one event.
			/// </summary>
			private readonly List<DependencyObject> tracked = new List<DependencyObject>();

			internal LinearPath(Func<object, object> getter, DependencyProperty property)
				: base(getter)
			{
				this.property = property;
			}

			public event PathDataChangedHandler PathDataChanged;

			public void StartTrackingChanges(object root)
			{
				// The getter must return an enumerable, not null; Track skips elements that are
				// not dependency objects.
				var items = getter(root);
				foreach (var item in (IEnumerable)items)
				{
					Track(item as DependencyObject);
				}
				var notifying = items as INotifyCollectionChanged;
				if (notifying != null)
				{
					notifying.CollectionChanged += Items_CollectionChanged;
				}
			}

			public void StopTrackingChanges(object root)
			{
				// The collection is read from the root again, so only the collection the root
				// returns now is unsubscribed.
				var notifying = getter(root) as INotifyCollectionChanged;
				if (notifying != null)
				{
					notifying.CollectionChanged -= Items_CollectionChanged;
				}
				foreach (var item in tracked)
				{
					Descriptor(item).RemoveValueChanged(item, Item_ValueChanged);
				}
				tracked.Clear();
			}

			private DependencyPropertyDescriptor Descriptor(DependencyObject item)
			{
				return DependencyPropertyDescriptor.FromProperty(property, item.GetType());
			}

			private void Track(DependencyObject item)
			{
				if (item == null || tracked.Contains(item))
				{
					return;
				}
				tracked.Add(item);
				Descriptor(item).AddValueChanged(item, Item_ValueChanged);
			}

			/// <summary>
			/// Only added elements are handled; removed ones keep their subscription until
			/// StopTrackingChanges.
			/// </summary>
			private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				// NewItems is null for removals and resets, which then raise nothing.
				foreach (var item in (IEnumerable)e.NewItems ?? new object[0])
				{
					Track(item as DependencyObject);
					// An added element raises the event even if it is not a dependency object, in
					// which case null is passed.
					OnPathDataChanged(item as DependencyObject);
				}
			}

			private void Item_ValueChanged(object sender, EventArgs e)
			{
				OnPathDataChanged((DependencyObject)sender);
			}

			private void OnPathDataChanged(DependencyObject dependencyObject)
			{
				var handler = PathDataChanged;
				if (handler != null)
				{
					handler(this, dependencyObject);
				}
			}
		}
	}

	/// <summary>
	/// Метаданные свойства зависимостей, изменения которого отслеживаются путями <see cref="ObjectPath"/>.
	/// </summary>
	public class HandleChangesPropertyMetadata : PropertyMetadata
	{
		public HandleChangesPropertyMetadata()
		{
		}

		public HandleChangesPropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
			: base(defaultValue, propertyChangedCallback)
		{
		}
	}
}
