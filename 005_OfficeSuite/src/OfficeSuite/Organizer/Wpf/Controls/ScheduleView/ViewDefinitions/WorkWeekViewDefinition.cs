/*
 * Works like the week view, but keeps only the days for which the work-shift service returns
 * working hours under the context's shift definition. The filtering can leave anywhere from zero
 * to seven days on screen.
 */
using System.Linq;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions
{
    internal class WorkWeekViewDefinition : DayViewDefinition
    {
        private readonly IWorkShiftService workShiftService;

        public WorkWeekViewDefinition(IDaysViewModel viewModel, IScheduleViewContext context,
            IWorkShiftService workShiftService, ILocalizationService localizationService) : base(
            viewModel, context, localizationService)
        {
            this.workShiftService = workShiftService;
        }

        public override void GoToSelection()
        {
            var roundedStart =
                context.SelectedPeriodFirstDay.RoundDateToFirstDayOfWeek(context.FirstDayOfWeek);

            var weekDays = GetDays(roundedStart, 7)
                .Where(x => workShiftService.GetWorkingHours(context.WorkShiftDefinition, x).Any()).ToArray();

            viewModel.ShowDays(weekDays);
        }

        /// <summary>
        /// With Monday to Friday shown, the base class would count 5 days; the fixed value of 7
        /// makes the heading end six days after the first shown day.
        /// </summary>
        public override int PeriodDaysLength => 7;
    }
}
