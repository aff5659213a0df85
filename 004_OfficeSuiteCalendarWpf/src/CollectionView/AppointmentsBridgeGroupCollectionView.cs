/*
 * Keeps a grouped, sorted view of appointment entries with view models, and applies edits to
 * entries already in it. An edit is looked up by account and id. If the comparer ranks the stored
 * entry differently from the edit, the group view updates the item through OnUpdateItem and makes
 * it current. Otherwise the fields are copied in place. In both cases an already created view
 * model is refreshed. The add, remove, contains and selection interface members forward to the
 * base class.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels;

namespace OfficeSuite.Calendar.Wpf.CollectionView
{
    class AppointmentsBridgeGroupCollectionView<TGroup> :
        LazyLoadingViewModelGroupCollectionView<AppointmentLightViewModel, AppointmentLight, TGroup>,
        IAppointmentsBridgeGroupCollectionView
        where TGroup : AppointmentLight, IGroup<AppointmentLight>
    {
        /// <summary>
        /// The same comparer orders the group view and decides whether an edit must move an entry.
        /// </summary>
        private readonly IComparer<AppointmentLight> comparer;
        private readonly SortType appointmentSortType;

        /// <summary>
        /// The base class creates each item's view model through the factory lambda, and the group
        /// view shares the same list and comparer.
        /// </summary>
        public AppointmentsBridgeGroupCollectionView(
            IAppointmentViewModelFactory appointmentViewModelFactory, 
            List<AppointmentLight> list, 
            IComparer<AppointmentLight> comparer,
            SortType appointmentSortType,
            IGrouping<TGroup, AppointmentLight> grouping)
            : base(item => appointmentViewModelFactory.Create(item), list, grouping, new GroupCollectionView<AppointmentLight, TGroup>(list, comparer, grouping))
        {
            this.comparer = comparer;
            this.appointmentSortType = appointmentSortType;
        }

        public void Update(AppointmentLight entity)
        {
            UpdateMessage(entity.Account, entity);
        }

        public void UpdateMessage(Organizer.Common.Data.Account account, AppointmentLight appointmentLight)
        {
            // An edit for an id the account does not hold is dropped without effect.
            if (accountItemCollection.TryGetValue(account, appointmentLight.Id, out var appointment))
            {
                // A move is needed only when the edit changes the entry's sort position under the
                // comparer; otherwise the stored entry stays where it is, its fields are copied in
                // place and its view model is refreshed.
                if (RequiresMessageMove(appointment, appointmentSortType, appointmentLight))
                {
                    // The group view is given OnUpdateItem to apply the field copy as part of its
                    // own update, and the moved entry is then made the current item.
                    groupCollectionView.UpdateItem(appointment, new UpdateItemContext(appointmentLight), OnUpdateItem);
                    groupCollectionView.MoveCurrentTo(appointment);
                }
                else
                {
                    OnUpdateItem(appointment, new UpdateItemContext(appointmentLight));
                }

                // A view model exists only if one was already created for this entry, so entries
                // without one are not touched here.
                if (itemViewModelMap.TryGetValue(appointment, out AppointmentLightViewModel appointmentLightVM))
                {
                    appointmentLightVM.UpdateFrom(appointmentLight);
                }
            }
        }

        /// <summary>
        /// Copies the edit's fields onto the stored entry. The id and account are not copied, so
        /// the entry keeps the key it is looked up by.
        /// </summary>
        void OnUpdateItem(AppointmentLight message, UpdateItemContext context)
        {
            message.Summary = context.AppointmentLight.Summary;
            message.Location = context.AppointmentLight.Location;
            message.StartDate = context.AppointmentLight.StartDate;
            message.EndDate = context.AppointmentLight.EndDate;
            message.FolderId = context.AppointmentLight.FolderId;
            message.Frequency = context.AppointmentLight.Frequency;
            message.AttendeesCount = context.AppointmentLight.AttendeesCount;
            message.AttendeeStatusEnum = context.AppointmentLight.AttendeeStatusEnum;
            message.UniqueIdentifier = context.AppointmentLight.UniqueIdentifier;
            message.IsAllDay = context.AppointmentLight.IsAllDay;
            message.SyncFlag = context.AppointmentLight.SyncFlag;
        }

        private bool RequiresMessageMove(AppointmentLight appointment, SortType sortType, AppointmentLight updatedAppointment)
        {
            // The stored entry is compared with the edit before any fields are copied, because
            // after OnUpdateItem the two would compare equal. For example, with a comparer on
            // StartDate, moving a start from 9:00 to 10:00 gives a non-zero result and forces a
            // move. Changing only Location gives zero if the comparer ignores it.
            return comparer.Compare(appointment, updatedAppointment) != 0;
        }

        /// <summary>
        /// Carries the edited appointment into the update callback.
        /// </summary>
        struct UpdateItemContext
        {
            public AppointmentLight AppointmentLight;

            public UpdateItemContext(AppointmentLight appointmentLight)
            {
                AppointmentLight = appointmentLight;
            }
        }

        protected override void OnRefreshed()
        {
        }

        /// <summary>
        /// These explicit interface members only forward to the base implementations.
        /// </summary>
        void IAppointmentsBridgeGroupCollectionView.SetSelectedItemId(Organizer.Common.Data.Account account, int messageId)
        {
            SetSelectedItemId(account, messageId);
        }

        void IEntityCollectionView<AppointmentLight>.Add(AppointmentLight entity)
        {
            base.Add(entity);
        }

        void IEntityCollectionView<AppointmentLight>.Remove(Organizer.Common.Data.Account account, int id)
        {
            base.Remove(account, id);
        }

        bool IEntityCollectionView<AppointmentLight>.Contains(Organizer.Common.Data.Account account, int id)
        {
            return base.Contains(account, id);
        }
    }
}
