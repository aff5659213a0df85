using OfficeSuite.DependencyInjection;
using OfficeSuite.OAuth2;
using OfficeSuite.OAuth2.Providers;

public static partial class RegistrationExtensions
{
    /// <summary>
    /// The sign-in service and its providers, one of each for the program.
    /// </summary>
    public static IServiceCollection AddOAuth2Services(this IServiceCollection services)
    {
        return services
            .AddSingleton<IOAuthProviderService, OAuthProviderService>()
            .AddSingleton<IOAuthService, OAuthService>();
    }
}
