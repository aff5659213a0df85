/*
 * Shows only the selected period's first day. PeriodDaysLength is then 1, so the base class
 * formats the heading as a single full date.
 */
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions
{
    internal class OneDayViewDefinition : DayViewDefinition
    {
        public OneDayViewDefinition(IDaysViewModel viewModel, IScheduleViewContext context,
            ILocalizationService localizationService) : base(viewModel, context, localizationService)
        {
        }

        public override void GoToSelection()
        {
            viewModel.ShowDays(new[] { context.SelectedPeriodFirstDay });
        }
    }
}
