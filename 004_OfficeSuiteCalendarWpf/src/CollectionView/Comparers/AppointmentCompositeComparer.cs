/*
 * Collects the caller's comparers into a new list and appends two fixed comparers, Id then
 * Account, both ascending. That combined list is what goes to the CompositeComparer base.
 */
using System.Collections.Generic;
using QuareFen;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Comparers;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Comparers
{
    internal class AppointmentCompositeComparer : CompositeComparer<AppointmentLight>
    {
        /// <summary>
        /// Shared by every instance. Its comparers always come after the caller's and keep
        /// ascending order, whatever direction the caller's comparers use.
        /// </summary>
        private static readonly List<IComparer<AppointmentLight>> defaultComparers =
            new List<IComparer<AppointmentLight>>
            {
                new IdComparer<AppointmentLight>(SortDirection.Ascending),
                new AccountComparer<AppointmentLight>(SortDirection.Ascending)
            };

        public AppointmentCompositeComparer(
            IEnumerable<IComparer<AppointmentLight>> comparers) :
            base(MergeWithDefaultComparers(comparers))
        {
        }

        private static IEnumerable<IComparer<AppointmentLight>> MergeWithDefaultComparers(
            IEnumerable<IComparer<AppointmentLight>> comparers)
        {
            // A fresh list on each call, so the static defaults list is never modified and one
            // instance's comparers never reach another instance.
            var list = new List<IComparer<AppointmentLight>>();
            list.AddRange(comparers);
            list.AddRange(defaultComparers);
            return list;
        }
    }
}
