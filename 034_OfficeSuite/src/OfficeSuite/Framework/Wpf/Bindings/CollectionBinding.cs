/*
 * Relays item changes of a collection-valued property on a source object to add and remove
 * delegates. The constructor weakly subscribes to the source's PropertyChanged and runs the
 * property handler once, which reads the current collection and reports its items as added. Each
 * later change of that property reports the old collection's items as removed and the new one's as
 * added, then moves the CollectionChanged subscription to the new collection, whose events report
 * their old and new items. Every step must run on the application's dispatcher thread, and async
 * mode queues the reports there at the given priority.
 */
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace OfficeSuite.Framework.Wpf.Bindings
{
	internal class CollectionBinding<TSubscriber, TProperty, TCollection> : ICollectionAddableBinding<TProperty>, ICollectionRemovableBinding<TProperty>
		where TSubscriber : INotifyPropertyChanged
		where TCollection : IEnumerable<TProperty>, INotifyCollectionChanged
	{
		protected TSubscriber Source { get; }
		protected Func<TSubscriber, TCollection> CollectionGetter { get; }
		protected PropertyInfo CollectionPropertyInfo { get; }
		protected Action<IEnumerable<TProperty>> OnItemsAdded { get; set; }
		protected Action<IEnumerable<TProperty>> OnItemsRemoved { get; set; }
		protected DispatcherPriority DispatcherPriority { get; }
		protected bool Async { get; }
		/// <summary>
		/// Collection last read from the source; it is replaced at once on each property change,
		/// before any queued report runs.
		/// </summary>
		private TCollection bindedSource;

		public CollectionBinding(TSubscriber source, Func<TSubscriber, TCollection> collectionGetter, PropertyInfo collectionPropertyInfo, Action<IEnumerable<TProperty>> onItemsAddedDelegate, Action<IEnumerable<TProperty>> onItemsRemovedDelegate, bool async, DispatcherPriority dispatcherPriority)
		{
			// VerifyAccess throws unless called on the application dispatcher's thread, which both
			// handlers also require.
			Application.Current.Dispatcher.VerifyAccess();

			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}

			if (onItemsAddedDelegate == null && onItemsRemovedDelegate == null)
			{
				throw new ArgumentNullException("Parameters onItemsAddedDelegate and onItemsAddedDelegate cannot both be null. Either bind to OnAdded or OrRemoved. There must be a binding to something.");
			}

			Source = source;
			CollectionGetter = collectionGetter ?? throw new ArgumentNullException(nameof(collectionGetter));
			CollectionPropertyInfo = collectionPropertyInfo ?? throw new ArgumentNullException(nameof(collectionPropertyInfo));
			OnItemsAdded = onItemsAddedDelegate;
			OnItemsRemoved = onItemsRemovedDelegate;
			DispatcherPriority = dispatcherPriority;
			Async = async;

			WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Source, nameof(INotifyPropertyChanged.PropertyChanged), OnPropertyChange);
			// The handler is raised by hand so that the collection present at construction is
			// attached and reported without waiting for a change.
			OnPropertyChange(Source, new PropertyChangedEventArgs(CollectionPropertyInfo.Name));
		}

		public void OnPropertyChange(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == CollectionPropertyInfo.Name)
			{
				Application.Current.Dispatcher.VerifyAccess();

				// The old collection is unhooked at once, so none of its events reach this binding
				// while the report below waits in the queue.
				if (bindedSource != null)
				{
					WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(bindedSource, nameof(INotifyCollectionChanged.CollectionChanged), OnCollectionChange);
				}

				// Example: if the property goes from [a, b] to [c], the removal delegate receives
				// [a, b] and then the add delegate receives [c].
				var oldItems = bindedSource;
				bindedSource = CollectionGetter(Source);
				var newItems = bindedSource;

				Action sync = () =>
				{
					if (oldItems != null)
					{
						Notify(oldItems, OnItemsRemoved);
					}

					Notify(newItems, OnItemsAdded);

					// In async mode the property may change again before this runs; subscribing
					// only while the captured collection is still current keeps the binding off a
					// replaced one.
					if (newItems != null && ReferenceEquals(newItems, bindedSource))
					{
						WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(newItems, nameof(INotifyCollectionChanged.CollectionChanged), OnCollectionChange);
					}
				};

				if (Async)
				{
					Application.Current.Dispatcher.InvokeAsync(sync, DispatcherPriority);
				}
				else
				{
					sync();
				}

			}
		}

		private void Notify(IEnumerable<TProperty> items, Action<IEnumerable<TProperty>> onChanged)
		{
			// Null or empty sequences and an unset delegate produce no call, so a delegate never
			// receives an empty sequence.
			if (items != null && items.Any() && onChanged != null)
			{
				onChanged(items);
			}
		}

		public void OnCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
		{
			Application.Current.Dispatcher.VerifyAccess();

			Action sync = () =>
			{
				if (e.OldItems?.Count > 0)
				{
					Notify(e.OldItems.Cast<TProperty>(), OnItemsRemoved);
				}

				if (e.NewItems?.Count > 0)
				{
					Notify(e.NewItems.Cast<TProperty>(), OnItemsAdded);
				}

				// A Reset carries no item lists, so the whole collection, as it stands when the
				// report runs, is reported as added.
				if (e.NewItems == null && e.OldItems == null && e.Action == NotifyCollectionChangedAction.Reset)
				{
					Notify(bindedSource, OnItemsAdded);
				}
			};

			if (Async)
			{
				Application.Current.Dispatcher.InvokeAsync(sync, DispatcherPriority);
			}
			else
			{
				sync();
			}
		}

		public IBinding OnAdd(Action<IEnumerable<TProperty>> onAdded)
		{
			var addedWasUnset = OnItemsAdded == null;
			OnItemsAdded = onAdded;
			// Items already in the collection were not reported at construction; report them now.
			// In async mode the queued first report reads the delegate when it runs and reports them.
			if (addedWasUnset && !Async)
			{
				Notify(bindedSource, OnItemsAdded);
			}
			return this;
		}

		void IBinding.Detach()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Unlike OnAdd, setting this reports nothing for the items already present.
		/// </summary>
		public IBinding OnRemove(Action<IEnumerable<TProperty>> onRemoved)
		{
			OnItemsRemoved = onRemoved;
			return this;
		}

	}
}
