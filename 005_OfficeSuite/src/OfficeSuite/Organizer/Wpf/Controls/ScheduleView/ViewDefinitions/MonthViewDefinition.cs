/*
 * Defines the month grid view over IMonthsViewModel. It chooses five or six week rows so that the
 * whole month fits, starting from the month's first day and the configured first day of the week.
 * When FirstVisibleDay changes, only that one date is passed to the base class, which formats the
 * heading from it. Interval and PeriodDaysLength are derived from FirstVisibleDay and the view
 * model's VisibleWeeksCount.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using System.Linq;
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions
{
    internal class MonthViewDefinition : TimePeriodViewDefinition, IViewDefinition
    {
        private readonly IMonthsViewModel viewModel;
        private readonly IScheduleViewContext context;
        private readonly ILocalizationService localizationService;

        public const int StandardVisibleWeeksCount = 5;
        public const int ExtendedVisibleWeeksCount = 6;
        /// <summary>
        /// 7 × 5 = 35 and 7 × 6 = 42 cells. Declaring DaysPerWeekCount after these constants is
        /// fine for const fields.
        /// </summary>
        public const int StandardVisibleDaysCount = DaysPerWeekCount * StandardVisibleWeeksCount;
        public const int ExtendedVisibleDaysCount = DaysPerWeekCount * ExtendedVisibleWeeksCount;
        public const int DaysPerWeekCount = 7;

        public MonthViewDefinition(IMonthsViewModel viewModel, IScheduleViewContext context,
            ILocalizationService localizationService)
            : base(viewModel, localizationService)
        {
            this.viewModel = viewModel;
            this.context = context;
            this.localizationService = localizationService;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IMonthsViewModel.FirstVisibleDay))
            {
                OnVisibileRangeChanged(new[] { viewModel.FirstVisibleDay });
            }
        }

        public DateTimeSpan Interval
        {
            get
            {
                var firstDayDate = viewModel.FirstVisibleDay.ToDateTime(TimeOnly.MinValue);
                // With five weeks the last day is first + 34, so the interval covers all 35 cells.
                var lastDayDate = firstDayDate.AddDays(PeriodDaysLength - 1);
                return new DateTimeSpan(firstDayDate, lastDayDate);
            }
        }

        public int PeriodDaysLength => viewModel.VisibleWeeksCount * DaysPerWeekCount;

        private int CalculateVisibleWeeksCount(DateOnly date, DayOfWeek firstDayOfWeek)
        {
            var startRoundedToWeek = date.RoundDateToFirstDayOfWeek(firstDayOfWeek);
            // This is the number of days between the week's first day and the 1st of the month,
            // that is, the empty cells before the month begins.
            int firstWeekLeftoverDays = date.DayNumber - startRoundedToWeek.DayNumber;
            int daysInDateMonth = DateTime.DaysInMonth(date.Year, date.Month);

            int visibleWeeksCount;

            // For example, a 31-day month with 4 leading cells needs 35 cells and gets 5 weeks,
            // while one with 5 leading cells needs 36 and gets 6. Six weeks always fit, since at
            // most 6 + 31 = 37 cells are needed.
            if (firstWeekLeftoverDays + daysInDateMonth <= StandardVisibleDaysCount)
            {
                visibleWeeksCount = StandardVisibleWeeksCount;
            }
            else
            {
                visibleWeeksCount = ExtendedVisibleWeeksCount;
            }

            return visibleWeeksCount;
        }

        public void ShowFirstDayOfMonth(DateOnly date, DayOfWeek firstDayOfWeek)
        {
            var firstDayOfMonthDate = new DateOnly(date.Year, date.Month, 1);
            int visibleWeeksCount = CalculateVisibleWeeksCount(firstDayOfMonthDate, firstDayOfWeek);
            viewModel.ShowDate(firstDayOfMonthDate, visibleWeeksCount);
        }

        /// <summary>
        /// Does the same as ShowFirstDayOfMonth, but takes the date and the week start from the
        /// context's selection.
        /// </summary>
        public void GoToSelection()
        {
            var date = context.SelectedPeriodFirstDay;
            DateOnly firstDayOfMonthDate = new DateOnly(date.Year, date.Month, 1);

            int visibleWeeksCount = CalculateVisibleWeeksCount(firstDayOfMonthDate, context.FirstDayOfWeek);

            viewModel.ShowDate(firstDayOfMonthDate, visibleWeeksCount);
        }


        protected override string FormatVisibleRangeText(IFormatProvider formatInfo, IEnumerable<DateOnly> daysPeriod)
        {
            var dateBegin = daysPeriod.FirstOrDefault();
            // A first visible day on the 1st means the grid starts exactly at that month.
            if (dateBegin.Day == 1)
            {
                return dateBegin.ToString("MMMM yyyy", formatInfo);
            }

            // If the first visible day is in the last six days of its month, most of the grid
            // belongs to the next month, so only that month is named. For example, the 27th of a
            // 30-day month gives 27 + 6 = 33 > 30.
            if (DoesMonthEndWithinOneWeek(dateBegin.ToDateTime(TimeOnly.MinValue)))
            {
                return dateBegin.AddMonths(1).ToString("MMMM yyyy", formatInfo);
            }

            // Otherwise both months are named, with the year taken from the later one.
            return dateBegin.ToString("MMMM", formatInfo) + " - " +
                   dateBegin.AddMonths(1).ToString("MMMM yyyy", formatInfo);
        }

        private bool DoesMonthEndWithinOneWeek(DateTime date)
        {
            int month = localizationService.CultureInfo.Calendar.GetMonth(date);
            int year = localizationService.CultureInfo.Calendar.GetYear(date);
            int day = localizationService.CultureInfo.Calendar.GetDayOfMonth(date);

            int daysInMonth = localizationService.CultureInfo.Calendar.GetDaysInMonth(year, month);
            return day + 6 > daysInMonth;
        }
    }
}
