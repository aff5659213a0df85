/*
 * Adds no registrations; returns the given scope unchanged for chaining.
 */
using OfficeSuite.DependencyInjection;

public static partial class RegistrationExtensions
{
    public static IApplicationScope AddOrganizerConfigurationServices(this IApplicationScope scope)
    {
        return scope;
    }
}
