/*
 * Wraps one storage-layer AppointmentLight entity in a new AppointmentLightViewModel, creating a
 * fresh instance on every call.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels;

namespace OfficeSuite.Calendar.Wpf.Services;

public class AppointmentLightViewModelFactory
{
    public AppointmentLightViewModel Create(AppointmentLight appointmentLight)
    {
        return new AppointmentLightViewModel(appointmentLight);
    }
}
