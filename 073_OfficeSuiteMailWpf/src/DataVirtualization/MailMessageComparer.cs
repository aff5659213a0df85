/*
 * Orders mail items by filling two arrays with the values of the sort's properties, one array per
 * item, and passing both to the injected array comparer, whose result is returned unchanged.
 */
using System;
using System.Collections.Generic;

using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Mail.Wpf.DataVirtualization
{
    public class MailMessageComparer<T> : IComparer<T>
        where T : IHasUtcDeliveryDate, IHasAccount, IHasUid, IHasSize, IHasSubject, IHasSenderCache, IHasToCache, IHasCombinedFlags, IHasImportance, ISupportAttachments
    {
        /// <summary>
        /// Both arrays are sized once to the number of sort properties and are reused by every
        /// Compare call, so each call overwrites the values from the previous one.
        /// </summary>
        private IComparable[] left;
        private IComparable[] right;
        private readonly Sort messageSort;
        private readonly IComparer<IComparable[]> comparer;
        private readonly IDispatcher dispatcher;

        public MailMessageComparer(Sort messageSort, IComparer<IComparable[]> comparer, IDispatcher dispatcher)
        {
            left = new IComparable[messageSort.SortProperties.Length];
            right = new IComparable[messageSort.SortProperties.Length];
            this.messageSort = messageSort;
            this.comparer = comparer;
            this.dispatcher = dispatcher;
        }

        public int Compare(T x, T y)
        {
            // The dispatcher access check runs before the shared arrays are filled.
            dispatcher.VerifyAccess();

            ListDataManagerHelper.GetComparables(messageSort.SortProperties, left, x);
            ListDataManagerHelper.GetComparables(messageSort.SortProperties, right, y);

            return comparer.Compare(left, right);
        }
    }
}
