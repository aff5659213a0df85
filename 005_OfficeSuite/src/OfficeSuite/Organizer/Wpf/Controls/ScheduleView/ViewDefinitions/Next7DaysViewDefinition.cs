/*
 * Shows seven consecutive days starting at the selected period's first day, without aligning to
 * the week start. Near DateOnly.MaxValue, GetDays may return fewer days.
 */
using System.Linq;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions
{
    internal class Next7DaysViewDefinition : DayViewDefinition
    {
        public Next7DaysViewDefinition(IDaysViewModel viewModel, IScheduleViewContext context,
            ILocalizationService localizationService) : base(viewModel, context, localizationService)
        {
        }

        public override void GoToSelection()
        {
            var weekDays = GetDays(context.SelectedPeriodFirstDay, 7).ToArray();
            viewModel.ShowDays(weekDays);
        }
    }
}
