/*
 * Builds an AppointmentSelectionViewModel from schedule-view occurrences. The using alias takes
 * precedence over same-named types in the imported namespaces, so the name resolves to the
 * ViewModels class.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using AppointmentSelectionViewModel = OfficeSuite.Organizer.Wpf.ViewModels.AppointmentSelectionViewModel;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces {
    public interface IAppointmentSelectionScheduleViewViewModelFactory {
        AppointmentSelectionViewModel Create(IEnumerable<IOccurrence> occurrences);
    }
}
