/*
 * Extension hooks for organizer common services; neither one registers anything.
 */
using OfficeSuite.DependencyInjection;

public static partial class RegistrationExtensions
{
    public static IApplicationScope AddOrganizerCommonApplicationServices(this IApplicationScope rootScope)
    {
        // Returns the same scope unchanged, so calls can be chained.
        return rootScope;
    }

    static void AddEventArgs(IServiceCollection services)
    {
    }
}
