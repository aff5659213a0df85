/*
 * Aligns the selected period's first day to the start of its week, using the context's first day
 * of the week, then shows the seven consecutive days from there. For example, a Wednesday
 * selection with Monday as week start shows Monday to Sunday.
 */
using System.Linq;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions
{
    internal class WeekViewDefinition : DayViewDefinition
    {
        public WeekViewDefinition(IDaysViewModel viewModel, IScheduleViewContext context,
            ILocalizationService localizationService) : base(viewModel, context, localizationService)
        {
        }

        public override void GoToSelection()
        {
            var roundedStart =
                context.SelectedPeriodFirstDay.RoundDateToFirstDayOfWeek(context.FirstDayOfWeek);

            var weekDays = GetDays(roundedStart, 7).ToArray();
            viewModel.ShowDays(weekDays);
        }
    }
}
