using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// A panel of the schedule view that knows the view it is part of. The view is the nearest
    /// ScheduleView above it; OnFirstMeasure runs once, before the first measure, when the panel
    /// is in the view's tree. The container methods are called by the panel's
    /// ItemContainerGenerators.
    /// </summary>
    public abstract class ScheduleViewPanel : Panel
    {
        private ScheduleView scheduleView;
        private bool measured;

        internal ScheduleView ScheduleView => scheduleView ??= this.FindParent<ScheduleView>(includingSelf: false);

        internal DevicePixelSnap DevicePixelSnap => ScheduleView.DevicePixelSnap;

        internal DateTimeSpan SelectedPeriod
        {
            get => ScheduleView.SelectedPeriod;
            set => ScheduleView.SelectedPeriod = value;
        }

        protected virtual void OnFirstMeasure()
        {
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (!measured)
            {
                measured = true;
                OnFirstMeasure();
            }

            return base.MeasureOverride(availableSize);
        }

        internal virtual void PrepareContainerForItem(object item, UIElement container)
        {
        }

        internal virtual void PrepareContainerForRecycle(UIElement container)
        {
        }

        internal virtual void RecycleContainer(UIElement container)
        {
        }
    }

    /// <summary>
    /// A panel that shows one period kind of the schedule view (days or months).
    /// </summary>
    internal interface IScheduleViewPanel
    {
    }

    /// <summary>
    /// Keeps one container (a child of the owner panel) for each item that the owner shows.
    /// GenerateContainersForItems keeps the containers of items that stay, takes containers for
    /// new items from the detached ones (shared between panels of the same kind) or creates them,
    /// and detaches the containers of items that went.
    /// </summary>
    public class ItemContainerGenerator<TItem, TContainer> where TContainer : UIElement, new()
    {
        private readonly ScheduleViewPanel owner;
        private readonly DetachedItemContainerCollection detachedContainers;
        private readonly Dictionary<TItem, TContainer> containers = new Dictionary<TItem, TContainer>();

        public ItemContainerGenerator(ScheduleViewPanel owner)
            : this(owner, new DetachedItemContainerCollection())
        {
        }

        public ItemContainerGenerator(ScheduleViewPanel owner, DetachedItemContainerCollection detachedContainers)
        {
            this.owner = owner;
            this.detachedContainers = detachedContainers;
        }

        public void GenerateContainersForItems(IEnumerable<TItem> items)
        {
            var wanted = new HashSet<TItem>(items);
            foreach (var gone in containers.Keys.Where(item => !wanted.Contains(item)).ToList())
            {
                var container = containers[gone];
                containers.Remove(gone);
                owner.PrepareContainerForRecycle(container);
                owner.Children.Remove(container);
                owner.RecycleContainer(container);
                detachedContainers.Push(container);
            }

            foreach (var item in wanted)
            {
                if (!containers.ContainsKey(item))
                {
                    var container = detachedContainers.Count > 0 ? detachedContainers.Pop() : new TContainer();
                    containers.Add(item, container);
                    owner.Children.Add(container);
                    owner.PrepareContainerForItem(item, container);
                }
            }
        }

        public TContainer GetContainerForItem(TItem item)
        {
            return containers.TryGetValue(item, out var container) ? container : null;
        }

        /// <summary>
        /// Containers that no panel shows, kept for reuse.
        /// </summary>
        public class DetachedItemContainerCollection : Stack<TContainer>
        {
        }
    }
}
