/*
 * Appointment validator that adds nothing of its own; all its behavior comes from the
 * OrganizerValidator base, built from the application and localization service.
 */
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Services;

internal class ComposeAppointmentValidator : OrganizerValidator, IComposeAppointmentValidator
{
    public ComposeAppointmentValidator(IApplication application, ILocalizationService localization) : base(application, localization)
    {
    }
}
