/*
 * Registers the organizer core's services. Application-level services are added once through the
 * application scope, and account-level services are added to each account's scope. A spooler is
 * wired as a chain of registrations: a named dispatcher thread is keyed by protocol, an execution
 * context wraps that thread, and the spooler singleton receives that context.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core;

public static class RegistrationExtensions
{
    public static IServiceCollection AddSpooler<TInterface, TImplementation>(this IServiceCollection services, string protocolName)
        where TInterface : class, Tasks.ISpooler
        where TImplementation : TInterface
    {
        // The thread's name is the protocol name, then "Spooler ", then the account's mail
        // address. For "Imap" this gives "ImapSpooler " followed by the address. The account
        // settings service must be resolvable when the thread is created.
        services.AddTransient<Sync.Dispatching.SpoolerContextThread>(provider =>
        {
            ServiceInterfaces.IAccountSettingsService settingsService = provider.GetService<ServiceInterfaces.IAccountSettingsService>();

            return provider.GetService<Sync.Dispatching.SpoolerContextThread>(ConstructorParameterOverride.With("name",
                protocolName + "Spooler " + settingsService.GetValue<string>(AccountSettingsDefinitions.MailAddress)));
        }, protocolName);

        // Registered under the key "DispatcherThreadExecutionContext". It resolves the spooler
        // thread by its protocolName key and injects that thread into the dispatcher context.
        services.AddTransient<Spooling.IThreadExecutionContext>(provider =>
            provider.GetService<Spooling.DispatcherThreadExecutionContext>(
                DependencyOverride.With<Sync.Dispatching.SpoolerContextThread>(
                    provider.GetService<Sync.Dispatching.SpoolerContextThread>(protocolName))), "DispatcherThreadExecutionContext");

        // A thread-pool alternative under its own key. The spooler registration below does not ask
        // for it.
        services.AddTransient<Spooling.IThreadExecutionContext, Spooling.ThreadPoolExecutionContext>("ThreadPoolExecutionContext");

        // The spooler is a singleton. Its implementation is built with the dispatcher-backed
        // context in place of any other IThreadExecutionContext.
        services.AddSingleton<TInterface>(
            provider => provider.GetService<TImplementation>(
                DependencyOverride.With<Spooling.IThreadExecutionContext>(
                    provider.GetService<Spooling.IThreadExecutionContext>("DispatcherThreadExecutionContext"))));

        return services;
    }

    public static IServiceScope<IOrganizerAccount> AddOrganizerCoreOrganizerAccountServices(this IServiceScope<IOrganizerAccount> scope,
        bool isExchange)
    {
        IServiceCollection services = scope.Services;

        // For Exchange accounts no synchronization operation executor is registered here. Other
        // accounts get the DAV executor.
        if (!isExchange)
            services.AddTransient<Sync.Interfaces.ISynchronizationOperationExecutor, Sync.Protocols.Dav.Services.DavSynchronizationOperationExecutor>();

        // Mail, calendar and contacts folder dispatchers are registered separately, each with the
        // same FolderActionThreadPoolDispatcher type.
        services.AddSingleton<Threading.IMailFolderActionThreadPoolDispatcher, OfficeSuite.Mail.Core.Threading.FolderActionThreadPoolDispatcher>();
        services.AddSingleton<Threading.ICalendarFolderActionThreadPoolDispatcher, OfficeSuite.Mail.Core.Threading.FolderActionThreadPoolDispatcher>();
        services.AddSingleton<Threading.IContactsFolderActionThreadPoolDispatcher, OfficeSuite.Mail.Core.Threading.FolderActionThreadPoolDispatcher>();
        services.AddSingletonObservableSubjectRegistration<Messages.ActivityInfo>();
        // The account's OAuth access token, renewed from its stored refresh token (the calendar's and mail's authentication read it).
        services.AddSingleton<ServiceInterfaces.IOAuthAccessTokenProvider, Services.OAuthAccessTokenProvider>();

        return scope;
    }

    /// <summary>
    /// Returns the scope so that calls can be chained.
    /// </summary>
    public static IApplicationScope AddOrganizerCoreApplicationServices(this IApplicationScope scope)
    {
        scope.Services.AddOrganizerCoreApplicationServices();
        return scope;
    }

    private static IServiceCollection AddOrganizerCoreApplicationServices(this IServiceCollection services)
    {
        services.AddTransient<Interfaces.IOrganizerAccountBehavior, NullOrganizerAccountBehavior>();
        services.AddSingleton<Interfaces.IIgnoredEmailAddressesService, Services.IgnoredEmailAddressesService>();
        services.AddTransient<ServiceInterfaces.IOrganizerAccountConfigurator, Services.OrganizerAccountConfigurator>();
        services.AddTransient<Threading.IThreadPoolDispatcher, OfficeSuite.Mail.Core.Threading.SequentialThreadPoolDispatcher>();
        // Every resolution returns a factory, and every factory call creates a new
        // DispatcherThread with the given name.
        services.AddTransient<Func<string, Threading.IDispatcherThread>>(sp => name => new Threading.DispatcherThread(name));
        services.AddTransient<Threading.IUnreadCountThreadPoolDispatcher, OfficeSuite.Mail.Core.Threading.FolderActionThreadPoolDispatcher>();
        services.AddSingleton<ServiceInterfaces.IEmailAddressWhitelistService, Services.EmailAddressWhitelistService>();
        services.AddSingleton<ServiceInterfaces.IApplicationSettingsService, Services.ApplicationSettingsService>();
        services.AddSingleton<Interfaces.IStorageManager, StorageManager>();
        services.AddSingleton<IMemoryStreamFactory, RecyclableMemoryStreamFactory>();
        services.AddSingleton<ServiceInterfaces.Workers.IWorkersManager, Services.WorkersManager>();
        // CoreResourcesProvider is registered twice: transient under the key "CoreResources", and
        // as the unkeyed singleton IResourceProvider.
        services.AddTransient<IResourceProvider, Resources.CoreResourcesProvider>("CoreResources");
        services.AddSingleton<IResourceProvider, Resources.CoreResourcesProvider>();
        services.AddSingleton<ServiceInterfaces.ISignatureService, Services.SignatureService>();
        services.AddSingleton<ServiceInterfaces.IServerProviderTypeService, Services.ServerProviderTypeService>();
        services.AddSingleton<Interfaces.ISearchSuggestionsService, Services.SearchSuggestionsService>();
        // The accounts' logins in Windows' credential manager (047), which the mail, calendar and contacts credentials managers take.
        services.AddSingleton<OfficeSuite.Credentials.ICredentialsStore, OfficeSuite.Credentials.CredentialsStore>();

        // The singleton is the collection returned by GetAllServices for IWorkerService, built by
        // this factory.
        services.AddSingleton(sp => sp.GetAllServices<ServiceInterfaces.Workers.IWorkerService>());
        services.AddTransient<Interfaces.IEventsBuffer, EventsBuffer>();

        // translation service
        services.AddTransient<Common.Services.ITranslationService, Translation.TranslationService>();
        // Transient, so the logger and the API key from the organizer configuration are read again
        // on each resolution.
        services.AddTransient<Translation.IClouldTranslationService>(sp =>
        {
            var logger = sp.GetService<ILogger>();
            var apiKey = sp.GetService<Interfaces.IOrganizerConfigurationProvider>().GetMailTranslationsConfig().ApiKey;

            return new Translation.GoogleCloudTranslationService(logger, apiKey, 0, 0, 0);
        });

        return services;
    }
}
