/*
 * Registers the Teams meeting integration's services as singletons in the application scope's
 * container and returns the same scope, so calls can be chained. AppSettings and TeamsState are
 * each registered once as concrete types and then exposed through their interfaces by resolving
 * that concrete registration, so all of those interfaces share one instance. The online meeting
 * service is also registered as a named worker, and that worker is resolved through
 * IOnlineMeetingService, so the worker and the meeting service are the same TeamsService object.
 */
using OfficeSuite.Calendar.Meetings.Teams.Authentication;
using OfficeSuite.Calendar.Meetings.Teams.Services;
using OfficeSuite.Calendar.Meetings.Teams.Settings;
using OfficeSuite.Calendar.Meetings.Teams.Utils;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;

public static partial class RegistrationExtensions
{
    public static IApplicationScope AddTeamsServices(this IApplicationScope scope)
    {
        scope.Services.AddSingleton<OfficeSuite.Calendar.Meetings.Teams.Services.ITeamsFlavorDiscoveryService, TeamsFlavorDiscoveryService>();
        scope.Services.AddSingleton<ICredentialsManager, CredentialManager>();
        scope.Services.AddSingleton<ITeamsSecretReader, TeamsSecretReader>();
        scope.Services.AddSingleton<IActiveDirectoryAuthenticationService, ActiveDirectoryAuthenticationService>();
        scope.Services.AddSingleton<IWebAccessManagementService, WebAccessManagementService>();
        scope.Services.AddSingleton<IRequestAuthenticatorFactory, RequestAuthenticatorFactory>();
        scope.Services.AddSingleton<IUserAccountService, UserAccountService>();
        scope.Services.AddSingleton<ITeatordaNoConfigContainerFactory, TeatordaNoConfigContainerFactory>();
        scope.Services.AddSingleton<ISettingsContainerFactory, SettingsContainerFactory>();
        scope.Services.AddSingleton<IRegistry, CustomRegistry>();
        scope.Services.AddSingleton<IRegistryEditorService, RegistryEditorService>();
        scope.Services.AddSingleton<OfficeSuite.Calendar.Meetings.Teams.Discovery.Validation.ITeamsSettingsValidator, OfficeSuite.Calendar.Meetings.Teams.Discovery.Validation.TeamsSettingsValidator>();
        scope.Services.AddSingleton<IFileService, LocalFileService>();
        scope.Services.AddSingleton<ITeamsLibraryLoader, TeamsLibraryLoader>();

        scope.Services.AddSingleton<AppSettings>();
        // Resolves the AppSettings singleton registered above instead of building a second one, so
        // every IAppSettings consumer sees the same initialized settings.
        scope.Services.AddSingleton<IAppSettings>((services) => services.GetService<AppSettings>());
        scope.Services.AddSingleton<TeamsState>();
        // TeamsService writes the discovered flavor and root location into the concrete
        // TeamsState, and consumers of ITeamsState read the same instance.
        scope.Services.AddSingleton<ITeamsState>((services) => services.GetService<TeamsState>());
        // The same AppSettings object also serves as the settings factory.
        scope.Services.AddSingleton<IAppSettingsFactory>((services) => services.GetService<AppSettings>());
        scope.Services.AddSingleton<OfficeSuite.Calendar.Meetings.Teams.Interfaces.ISchedulerServiceWithCache, OfficeSuite.Calendar.Meetings.Teams.Services.SchedulerServiceWithCache>();
        scope.Services.AddSingleton<OfficeSuite.Calendar.Meetings.Teams.Interfaces.ITeamsMeetingCache, OfficeSuite.Calendar.Meetings.Teams.Services.TeamsMeetingFileCache>();
        scope.Services.AddSingleton<OfficeSuite.Calendar.Meetings.Teams.Interfaces.ISchedulerService, OfficeSuite.Calendar.Meetings.Teams.Services.SchedulerService>();
        scope.Services.AddSingleton<OfficeSuite.Organizer.Core.Services.IOnlineMeetingService, OfficeSuite.Calendar.Meetings.Teams.TeamsService>();

        // The worker is registered under the name "TeamsService" and is resolved from the
        // IOnlineMeetingService registration, so no second TeamsService is created.
        scope.Services
            .AddSingleton<IWorkerService>(sp => sp.GetService<OfficeSuite.Organizer.Core.Services.IOnlineMeetingService>(), "TeamsService");

        return scope;
    }
}
