/*
 * Lets listeners hear when a group is expanded or collapsed. Grouping raises Expanded or
 * Collapsed, with the group wrapped in GroupEventArgs, whenever OnExpanded or OnCollapsed is
 * called, for example by Expandable's setter.
 */
using System;

namespace GalreRex.Organizer.Wpf.CollectionViews
{
	public sealed class GroupEventArgs<T>
	{
		public GroupEventArgs(T group)
		{
			Group = group;
		}

		public T Group { get; }
	}

	public interface IGroupObservable<T>
	{
		event EventHandler<GroupEventArgs<T>> Collapsed;
		event EventHandler<GroupEventArgs<T>> Expanded;
	}

	public abstract class Grouping<TGroup> : IGroupObservable<TGroup>
	{
		protected Grouping()
		{
		}

		public event EventHandler<GroupEventArgs<TGroup>> Collapsed;
		public event EventHandler<GroupEventArgs<TGroup>> Expanded;

		public void OnExpanded(TGroup group)
		{
			Expanded?.Invoke(this, new GroupEventArgs<TGroup>(group));
		}

		public void OnCollapsed(TGroup group)
		{
			Collapsed?.Invoke(this, new GroupEventArgs<TGroup>(group));
		}
	}
}
