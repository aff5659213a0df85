/*
 * Bindable model of one day cell in the month view. Setting Date recomputes whether the day is the
 * first of its month, in the past or today, measured against the system date at that moment; the
 * later flags are not refreshed when the system date changes. Equality and the hash cover the date
 * and all five flags, so two items for the same date differ when, for example, only one is
 * selected.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Controls.ScheduleView.Extensions;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    public class MonthsViewDayItem : BindableBase, IEquatable<MonthsViewDayItem>
    {
        private DateOnly date;

        public DateOnly Date
        {
            get => date;
            
            set
            {
                // Derived flags are recomputed only when the date actually changes.
                if (SetProperty(ref date, value))
                {
                    IsFirstDayOfMonth = Date.Day == 1;
                    // DayNumber times ticks per day gives the ticks of that date's midnight, the
                    // same scale as DateTime.Today.Ticks; for today's date they match, so IsToday
                    // is true and IsInThePast false.
                    long dateTicks = Date.DayNumber * TimeSpan.TicksPerDay;
                    IsInThePast = dateTicks < DateTime.Today.Ticks;
                    IsToday = dateTicks == DateTime.Today.Ticks;
                }
            }
        }

        private bool isFirstDayOfMonth;
        public bool IsFirstDayOfMonth
        {
            get => isFirstDayOfMonth;
            private set => SetProperty(ref isFirstDayOfMonth, value);
        }

        private bool isFirstVisibleDayOfMonth;
        public bool IsFirstVisibleDayOfMonth
        {
            get => isFirstVisibleDayOfMonth;
            set => SetProperty(ref isFirstVisibleDayOfMonth, value);
        }

        private bool isInThePast;
        public bool IsInThePast
        {
            get => isInThePast;
            private set => SetProperty(ref isInThePast, value);
        }

        private bool isToday;
        public bool IsToday
        {
            get => isToday;
            private set => SetProperty(ref isToday, value);
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonthsViewDayItem);
        }

        /// <summary>
        /// Combines the same six values that Equals compares, so the hash changes whenever any of
        /// them changes.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -445486188;
            hashCode = hashCode * -1521134295 + Date.GetHashCode();
            hashCode = hashCode * -1521134295 + IsFirstDayOfMonth.GetHashCode();
            hashCode = hashCode * -1521134295 + IsFirstVisibleDayOfMonth.GetHashCode();
            hashCode = hashCode * -1521134295 + IsInThePast.GetHashCode();
            hashCode = hashCode * -1521134295 + IsToday.GetHashCode();
            hashCode = hashCode * -1521134295 + IsSelected.GetHashCode();
            return hashCode;
        }

        public bool Equals(MonthsViewDayItem other)
        {
            return other is not null
                   && date.Equals(other.date)
                   && IsFirstDayOfMonth.Equals(other.IsFirstDayOfMonth)
                   && IsFirstVisibleDayOfMonth.Equals(other.IsFirstVisibleDayOfMonth)
                   && IsInThePast.Equals(other.IsInThePast)
                   && IsToday.Equals(other.IsToday)
                   && IsSelected.Equals(other.IsSelected);
        }

        /// <summary>
        /// Goes through the default comparer, so two nulls are equal and a null never equals an
        /// instance.
        /// </summary>
        public static bool operator == (MonthsViewDayItem left, MonthsViewDayItem right)
        {
            return EqualityComparer<MonthsViewDayItem>.Default.Equals(left, right);
        }

        public static bool operator != (MonthsViewDayItem left, MonthsViewDayItem right)
        {
            return !(left == right);
        }
    }
}
