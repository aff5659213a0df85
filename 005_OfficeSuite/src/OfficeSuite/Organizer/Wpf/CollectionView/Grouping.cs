/*
 * Turns expand and collapse calls for a group into Expanded and Collapsed events, each carrying
 * the group in a new GroupEventArgs. Expandable makes these calls when its flag changes.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public sealed class GroupEventArgs<T>
    {
        public GroupEventArgs(T group)
        {
            this.Group = group;
        }

        public T Group { get; }
    }

    public abstract class Grouping<TGroup> : IGroupObservable<TGroup>
    {
        public event EventHandler<GroupEventArgs<TGroup>> Collapsed;
        public event EventHandler<GroupEventArgs<TGroup>> Expanded;

        /// <summary>
        /// With no subscribers, nothing is raised and no arguments are created.
        /// </summary>
        public void OnExpanded(TGroup group)
        {
            this.Expanded?.Invoke(this, new GroupEventArgs<TGroup>(group));
        }

        public void OnCollapsed(TGroup group)
        {
            this.Collapsed?.Invoke(this, new GroupEventArgs<TGroup>(group));
        }
    }
}
