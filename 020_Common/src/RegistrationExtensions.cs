/*
 * Attaches WeekDayTypeConverter to WeekDay through TypeDescriptor when calendar common services
 * are added, and returns the same scope for chaining.
 */
using System.ComponentModel;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.DependencyInjection;

public static partial class RegistrationExtensions
{
    public static IApplicationScope AddCalendarCommonApplicationServices(this IApplicationScope scope)
    {
        ((IServiceScope)scope).Services.AddTypeConverters();

        return scope;
    }

    private static void AddTypeConverters(this IServiceCollection services)
    {
        // Takes effect process-wide through TypeDescriptor rather than through the service
        // collection.
        TypeDescriptor.AddAttributes(typeof(WeekDay), new TypeConverterAttribute(typeof(WeekDayTypeConverter)));
    }
}
