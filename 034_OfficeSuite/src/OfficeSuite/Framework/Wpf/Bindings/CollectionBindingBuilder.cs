using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;

namespace OfficeSuite.Framework.Wpf.Bindings
{
	/// <summary>
	/// The <see cref="CollectionBindingBuilder{TSubscriber, TProperty, TCollection}"/> is a simple class used to build a
	/// binding that subscribes to collection events from a different class. For example,
	/// if object A needs to be informed whenever a collection in object B changes, the binding
	/// watches the collection property of B and the <see cref="INotifyCollectionChanged"/> events of the collection.
	/// Whenever items are added or removed, the binding executes an <see cref="Action{T}"/> delegate with those items.
	/// </summary>
	/// <typeparam name="TSubscriber">The object that exposes the watched collection property.</typeparam>
	/// <typeparam name="TProperty">The type held in the collection </typeparam>
	/// <typeparam name="TCollection">The type of the watched collection.</typeparam>
	public class CollectionBindingBuilder<TSubscriber, TProperty, TCollection>
		where TSubscriber : INotifyPropertyChanged
		where TCollection : IEnumerable<TProperty>, INotifyCollectionChanged
	{
		/// <summary>
		/// Set Subscriber, Property and CollectionGetter before calling OnAdd, OnRemove or
		/// OnChange; if any of them is null, the binding constructor throws ArgumentNullException.
		/// </summary>
		protected internal TSubscriber Subscriber { get; set; }
		protected internal bool Async { get; set; }
		protected internal DispatcherPriority Priority { get; set; }
		protected internal PropertyInfo Property { get; set; }
		protected internal Func<TSubscriber, TCollection> CollectionGetter { get; set; }

		/// <summary>
		/// Builds and subscribes immediately, on the dispatcher thread, reporting existing items to
		/// onAdded; calling OnRemove on the result sets the removal delegate.
		/// </summary>
		public ICollectionRemovableBinding<TProperty> OnAdd(Action<IEnumerable<TProperty>> onAdded)
		{
			return new CollectionBinding<TSubscriber, TProperty, TCollection>(Subscriber, CollectionGetter, Property, onAdded, null, Async, Priority);
		}

		public ICollectionAddableBinding<TProperty> OnRemove(Action<IEnumerable<TProperty>> onRemoved)
		{
			return new CollectionBinding<TSubscriber, TProperty, TCollection>(Subscriber, CollectionGetter, Property, null, onRemoved, Async, Priority);
		}

		public IBinding OnChange(Action<IEnumerable<TProperty>> onChange)
		{
			// One delegate receives both additions and removals, so it cannot tell them apart.
			return new CollectionBinding<TSubscriber, TProperty, TCollection>(Subscriber, CollectionGetter, Property, onChange, onChange, Async, Priority);
		}
	}
}
