/*
 * Common base for the location, status and summary headers. Each header is itself an
 * AppointmentLight, so it can carry the field its comparer reads. Expanded state is kept in an
 * Expandable tied to the owning grouping, while each subclass decides membership through Contains.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    internal abstract class BaseGroup<TGroup> : AppointmentLight, IGroup<AppointmentLight>
        where TGroup : class
    {
        private readonly Expandable<TGroup> expanable;

        public abstract bool Contains(AppointmentLight item);

        public BaseGroup(Grouping<TGroup> groupObserver)
        {
            // The cast through object lets this compile against the type parameter. When TGroup is
            // the deriving class, as in LocationGroup, the Expandable receives this header;
            // otherwise as yields null.
            expanable = new Expandable<TGroup>((object)this as TGroup, groupObserver);
        }

        public bool IsExpanded
        {
            get => expanable.IsExpanded;
            set => expanable.IsExpanded = value;
        }
    }
}
