/*
 * Wraps one group with an expanded flag and reports each change of that flag to a Grouping, which
 * raises its Expanded or Collapsed event for the group.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    internal sealed class Expandable<TGroup>
    {
        private readonly TGroup group;
        private readonly Grouping<TGroup> groupObserver;
        /// <summary>
        /// Groups start expanded, and the constructor raises nothing.
        /// </summary>
        private bool isExpanded = true;


        public Expandable(TGroup group, Grouping<TGroup> groupObserver)
        {
            this.group = group;
            this.groupObserver = groupObserver;
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                // Assigning the current value again raises no event.
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;

                    if (this.isExpanded)
                    {
                        this.groupObserver.OnExpanded(group);
                    }
                    else
                    {
                        this.groupObserver.OnCollapsed(group);
                    }
                }
            }
        }
    }
}
