namespace OfficeSuite.Calendar.Core;

using OfficeSuite.DependencyInjection;

public static partial class RegistrationExtensions
{
    /// <summary>
    /// The calendar core's services of the application's scope (credentials, host data, connection tester, the
    /// iCalendar loader and the recurrence factories), as the contacts core adds its own.
    /// </summary>
    public static IApplicationScope AddCalendarCoreApplicationServices(this IApplicationScope scope)
    {
        AddCalendarCoreApplicationServices(scope.Services);
        return scope;
    }
}
