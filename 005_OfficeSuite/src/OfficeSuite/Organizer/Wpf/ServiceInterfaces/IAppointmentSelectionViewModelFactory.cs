/*
 * Counterpart of the occurrence-based factory that takes IAppointmentData items instead, with the
 * same alias rule fixing the result type to the ViewModels class.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using AppointmentSelectionViewModel = OfficeSuite.Organizer.Wpf.ViewModels.AppointmentSelectionViewModel;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces {
    public interface IAppointmentSelectionViewModelFactory {
        AppointmentSelectionViewModel Create(IEnumerable<IAppointmentData> occurrences);
    }
}
