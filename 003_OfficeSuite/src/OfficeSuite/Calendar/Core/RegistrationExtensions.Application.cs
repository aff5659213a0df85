namespace OfficeSuite.Calendar.Core;

using Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.DependencyInjection;

public static partial class RegistrationExtensions
{
    /// <summary>
    /// The calendar core's services of the application's scope (credentials, host data, connection tester, the
    /// iCalendar loader and the recurrence factories), as the contacts core adds its own, with the iCalendar adapters
    /// that the event data, invitation and CalDAV services take: a stored event set to iCalendar and back.
    /// </summary>
    public static IApplicationScope AddCalendarCoreApplicationServices(this IApplicationScope scope)
    {
        AddCalendarCoreApplicationServices(scope.Services);
        scope.Services.AddTransient<ICalNetAdapterFactory, CalNetAdapterFactory>();
        scope.Services.AddTransient<IEventDatasetAdapterFactory, EventDatasetAdapterFactory>();
        // The iCalendar text of an event set, which the CalDAV account puts on the server and the event actions forward.
        scope.Services.AddTransient<ServiceInterfaces.IDatasetSerializer, Serialization.DatasetSerializer>();
        return scope;
    }
}
