/*
 * Pages of the account wizard; None is 0 and Finished is 10.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public enum WizardView
{
    None,
    Welcome,
    Connect,
    Chooser,
    Standard,
    CalendarPassword,
    OAuth,
    Advanced,
    AdvancedCalendar,
    OneLastStep,
    Finished
}
