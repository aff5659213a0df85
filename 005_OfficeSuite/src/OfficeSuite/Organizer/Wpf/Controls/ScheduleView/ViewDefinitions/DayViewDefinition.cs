/*
 * Serves as the base for schedule views that display an explicit list of days from IDaysViewModel.
 * It listens to the view model and, whenever Days changes, passes the new list to the base class
 * so it can rebuild the range heading. Interval and PeriodDaysLength are derived from the first
 * and last entries of Days. Subclasses implement GoToSelection, usually by building consecutive
 * dates with GetDays and passing them to ShowDays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions
{
    internal abstract class DayViewDefinition : TimePeriodViewDefinition, IViewDefinition
    {
        protected readonly IDaysViewModel viewModel;
        protected readonly IScheduleViewContext context;

        public DayViewDefinition(IDaysViewModel viewModel, IScheduleViewContext context,
            ILocalizationService localizationService) : base(viewModel, localizationService)
        {
            this.viewModel = viewModel;
            this.context = context;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IDaysViewModel.Days))
            {
                OnVisibileRangeChanged(viewModel.Days);
            }
        }

        public abstract void GoToSelection();

        public DateTimeSpan Interval
        {
            get
            {
                // An empty Days list yields DateTimeSpan.Null.
                var interval = DateTimeSpan.Null;
                if (viewModel.Days.Count > 0)
                {
                    var start = viewModel.Days[0].ToDateTime(TimeOnly.MinValue);
                    // The end is midnight at the start of the last day, not the end of that day.
                    var end = viewModel.Days[^1].ToDateTime(TimeOnly.MinValue);
                    interval = new DateTimeSpan(start, end);
                }

                return interval;
            }
        }

        public virtual int PeriodDaysLength
        {
            get
            {
                var periodDaysLength = 0;
                if (viewModel.Days.Count > 0)
                {
                    // Counts the calendar days from first to last inclusive, including any gaps.
                    // For example, day numbers 3 to 7 give 7 - 3 + 1 = 5, even if only three of
                    // those dates are in the list.
                    periodDaysLength = viewModel.Days[^1].DayNumber - viewModel.Days[0].DayNumber + 1;
                }

                return periodDaysLength;
            }
        }

        protected override string FormatVisibleRangeText(IFormatProvider formatInfo, IEnumerable<DateOnly> daysPeriod)
        {
            var datePeriodBegin = daysPeriod.FirstOrDefault();
            // The empty check comes after FirstOrDefault, so the default date read on an empty
            // sequence is never used.
            if (!daysPeriod.Any())
            {
                return "";
            }

            if (daysPeriod.Count() == 1)
            {
                return datePeriodBegin.ToString("d MMMM yyyy", formatInfo) ?? "";
            }

            // The end date comes from PeriodDaysLength, not from the last entry in the list, so a
            // subclass that overrides the length changes the end shown in the heading.
            var datePeriodEnd = datePeriodBegin.AddDays(PeriodDaysLength - 1);
            // A range from the 28th of one month to the 3rd of the next gives the long form "d
            // MMMM - d MMMM yyyy". A range within one month prints the start day as two digits
            // only, and in both cases only the end carries the year.
            if (datePeriodBegin.Month != datePeriodEnd.Month)
            {
                return datePeriodBegin.ToString("d MMMM", formatInfo) + " - " +
                       datePeriodEnd.ToString("d MMMM yyyy", formatInfo);
            }
            else
            {
                return datePeriodBegin.ToString("dd", formatInfo) + " - " +
                       datePeriodEnd.ToString("d MMMM yyyy", formatInfo);
            }
        }

        protected IEnumerable<DateOnly> GetDays(DateOnly start, int count)
        {
            var addedDays = new List<DateOnly>(count);
            // The loop stops one day before DateOnly.MaxValue, so near that limit fewer than count
            // dates are returned rather than AddDays throwing.
            for (var i = 0; i < count && start.DayNumber + i < DateOnly.MaxValue.DayNumber; i++)
            {
                addedDays.Add(start.AddDays(i));
            }

            return addedDays;
        }
    }
}
