/*
 * Detects unsaved edits by taking snapshots of two value lists supplied by subclasses, one for
 * scheduling values and one for other values. It then compares fresh lists with those snapshots
 * position by position. SaveCurrentInfo must run before HasChanges is read, because the comparison
 * reads the Count of the saved list.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace GalreRex.Calendar.Wpf.ViewModels.Appointments
{
    public abstract class AppointmentSchedulingViewModel : ViewModelBase
    {
        private List<object> savedSchedulingInfo;
        private List<object> savedOtherInfo;

        protected abstract List<object> GetCurrentOtherInfo();
        protected abstract List<object> GetCurrentSchedulingInfo();

        /// <summary>
        /// Returns false until the first save, and after that returns true when any scheduling
        /// value differs from the snapshot.
        /// </summary>
        public bool HasRescheduling
        {
            get
            {
                if (savedSchedulingInfo == null)
                {
                    return false;
                }
                var currentInfo = GetCurrentSchedulingInfo();
                return !ListsEqual(currentInfo, savedSchedulingInfo);
            }
        }

        public bool HasChanges
        {
            get
            {
                var currentInfo = GetCurrentOtherInfo();
                // A reschedule counts as a change, so a difference in either list makes this true.
                return HasRescheduling || !ListsEqual(currentInfo, savedOtherInfo);
            }
        }

        public void SaveCurrentInfo()
        {
            // The snapshot keeps the list objects that are returned here, so later changes to
            // those same objects would also change it.
            savedSchedulingInfo = GetCurrentSchedulingInfo();
            savedOtherInfo = GetCurrentOtherInfo();
        }

        /// <summary>
        /// Lists of different lengths are unequal. Otherwise every position must match by Equals,
        /// and two nulls count as a match: [a, null] against [a, null] matches 2 of 2.
        /// </summary>
        private bool ListsEqual(List<object> src, List<object> dst)
        {
            var equals = false;
            if (src.Count == dst.Count)
            {
                var count = 0;
                for (var i = 0; i < src.Count; i++)
                {
                    if (src[i] == null ? dst[i] == null : src[i].Equals(dst[i]))
                    {
                        count++;
                    }
                }
                equals = src.Count == count;
            }
            return equals;
        }
    }
}
