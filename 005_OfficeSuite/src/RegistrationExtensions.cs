/*
 * Registers the organizer's presentation services with the dependency-injection container and
 * picks desktop notifiers by platform. Most entries map an interface to a type as a singleton or
 * transient. Lambda factories let callers build view models with runtime arguments, passed as
 * named constructor parameter overrides. The HTML word extractor reads the indexer process name
 * from the global settings when it is first resolved. Two worker services share one interface
 * under different names. Both methods return the collection they were given, so calls can chain.
 */
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;
using ISecurityPolicy = OfficeSuite.Organizer.Wpf.Interfaces.ISecurityPolicy;
using System.IO;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.Cef.Interfaces;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Translation;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DesktopNotifications;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Organizer.Wpf.Translation;
using GalreRex.Organizer.Wpf.Services;
using Prism.Mvvm;

public static partial class RegistrationExtensions
{
    /// <summary>
    /// Resolves IGlobalSettings and strips the directory and extension from
    /// MailIndexerServiceProcessName, so "dir\name.exe" gives "name". It then passes that name as
    /// HtmlWordExtractor's serviceProcessName constructor argument.
    /// </summary>
    private static IHtmlWordExtractor HtmlWordExtractorFactory(IServiceProvider provider)
    {
        var processName = Path.GetFileNameWithoutExtension(provider.GetService<IGlobalSettings>().MailIndexerServiceProcessName);
        return provider.GetService<HtmlWordExtractor>(ConstructorParameterOverride.With("serviceProcessName", processName));
    }

    /// <summary>
    /// A lambda registered here runs only when its service is resolved, not while this method runs.
    /// </summary>
    internal static IServiceCollection AddOrganizerPresentationServices(this IServiceCollection services)
    {
        services.AddTransient<IInputOutputService, InputOutputServiceImpl>();
        services.AddTransient<IProfileUtils, ProfileUtils>();
        services.AddSingleton<IDispatcher, MainThreadDispatcher>();
        services.AddSingleton<IRecipientSuggestions, RecipientSuggestions>();
        // The suggestions' choice of one recipient among those of the same address.
        services.AddTransient<IAccountRecipientFilter, AccountRecipientFilter>();
        // Gathers every registered IRecipientSource into one enumerable. It is built once, at
        // first resolution, so consumers that take IEnumerable<IRecipientSource> all get the same
        // set.
        services.AddSingleton<IEnumerable<IRecipientSource>>(provider => provider.GetAllServices<IRecipientSource>());
        services.AddSingleton<IEnumerable<IRemoteRecipientSource>>(provider => provider.GetAllServices<IRemoteRecipientSource>());
        // Maps a wizard step to its view model, giving each one the caller's wizard state as its
        // "state" constructor argument. None yields null, and any step not listed throws
        // NotImplementedException.
        services.AddTransient<Func<MigrationWizardView, MigrationWizardState, BindableBase>>(provider => (migrationWizardView, state) =>
            migrationWizardView switch
            {
                MigrationWizardView.None => null,
                MigrationWizardView.Chooser => provider.GetService<AccountMigrationChooserViewModel>(ConstructorParameterOverride.With("state", state)),
                MigrationWizardView.OAuth => provider.GetService<AccountMigrationOAuthViewModel>(ConstructorParameterOverride.With("state", state)),
                MigrationWizardView.CalendarPassword => provider.GetService<AccountMigrationCalendarPasswordViewModel>(ConstructorParameterOverride.With("state", state)),
                _ => throw new NotImplementedException(),
            });
        // The accounts' migration wizards: the mail accounts' (the menu bar, the folder tree and the calendar's add popup count its accounts) and the contacts accounts' (the menu bar and the contact window offer it).
        services.AddSingleton<IAccountMigrationWindowService, AccountMigrationWindowService>();
        services.AddSingleton<IContactsAccountMigrationWindowService, ContactsAccountMigrationWindowService>();
        // The start's migration of the mail accounts that wait for it (App, once the main window shows).
        services.AddSingleton<IAccountMigrationService, AccountMigrationService>();
        services.AddSingleton<IGlobalCommands, GlobalCommands>();
        services.AddTransient<IErrorDialogService, ErrorDialogService>();
        services.AddSingleton<ILayoutSettings, LayoutSettings>();
        services.AddTransient<IExceptionHelper, ExceptionHelper>();
        services.AddSingleton<IUserManager, OfficeSuiteUserManager>();
        services.AddSingleton<ISecurityPolicy, SecurityPolicy>();
        services.AddSingleton<ILocalizationService, LocalizationService>();
        // Builds an OrganizerAccountViewModel for a given account by overriding its "account"
        // constructor parameter.
        services.AddTransient<Func<Account, OrganizerAccountViewModel>>(provider => account =>
            provider.GetService<OrganizerAccountViewModel>(ConstructorParameterOverride.With("account", account)));
        // Both runtime arguments reach AccountMigrationViewModel's constructor by parameter name,
        // so renaming either parameter breaks this factory.
        services.AddTransient<Func<IEnumerable<OrganizerAccountViewModel>, bool, AccountMigrationViewModel>>(provider => (accounts, isSingleAccount) =>
            provider.GetService<AccountMigrationViewModel>(
                ConstructorParameterOverride.With("accounts", accounts),
                ConstructorParameterOverride.With("isSingleAccount", isSingleAccount)));

        services.AddTransient<IHtmlEditorDialogService, HtmlEditorDialogService>();
        // The compose window's and the signature editor's emoji window.
        services.AddTransient<OfficeSuite.Organizer.Wpf.Emojis.IEmojiWindowService, OfficeSuite.Organizer.Wpf.Emojis.EmojiWindowService>();
        services.AddTransient<IComposeEmailValidator, ComposeEmailValidator>();
        // The empty-field check of the mail's details and the localized strings' lookup of its unseen-messages notice (the older start registered both).
        services.AddTransient<OfficeSuite.Framework.Wpf.Validation.IEmptyValidator, OfficeSuite.Framework.Wpf.Validation.EmptyValidator>();
        services.AddSingleton<MiraLor.Localization.ILocalization, MiraLor.Localization.Localization>();
        services.AddTransient<IEmailParserService, EmailParserService>();
        services.AddTransient<IRecipientGroupExpander, RecipientGroupExpander>();

        services.AddTransient<ICalendarEventDescriptor, CalendarEventDescriptor>();

        services.AddTransient<IHelpService, HelpService>();

        services.AddTransient<IVersionService, VersionService>();

        services.AddSingleton<IApplicationActivityTracker, ApplicationActivityTracker>();
        services.AddSingleton<IOAuthRedirectUrlProvider, OAuthRedirectUrlProvider>();
        services.AddOAuth2Services();
        // Registered as a delegate, so each call asks the provider for an IndexingServiceProxyImpl
        // at that moment, not when the delegate is created.
        services.AddSingleton<Func<IIndexingServiceProxy>>(provider => () => provider.GetService<IndexingServiceProxyImpl>());
        // The indexer's pipe under the user's name, the words of a mail's HTML that the indexers ask it for, and the
        // indexer process itself, a worker started with the others under the settings' MailIndexerServiceName.
        services.AddSingleton<QuareFen.Ipc.IUserPipeNameProvider, QuareFen.Ipc.UserPipeNameProvider>();
        // Uses HtmlWordExtractorFactory, so the settings are read only when the extractor is first
        // resolved.
        services.AddSingleton<IHtmlWordExtractor>(HtmlWordExtractorFactory);
        services.AddSingleton<OfficeSuite.Framework.ProcessManagment.IChildProcessManager, OfficeSuite.Framework.ProcessManagment.ChildProcessManager>();
        // The name keeps this worker distinct from TimeChangedService, which is also registered as
        // an IWorkerService.
        services.AddSingleton<OfficeSuite.Organizer.Core.ServiceInterfaces.Workers.IWorkerService, WordsFromHtmlExtractorService>(nameof(WordsFromHtmlExtractorService));

        services.AddSingleton<ITranslationAnalyticsService, TranslationAnalyticsService>();

        // The calendar selection's allowed actions, and the clock that the calendar views follow (a worker, started with the others).
        services.AddSingleton<IAppointmentSelectionInfoFactory, AppointmentSelectionInfoFactory>();
        services.AddSingleton<OfficeSuite.Organizer.Core.ServiceInterfaces.ITimeChangedService, TimeChangedService>();
        // Casts the resolved ITimeChangedService back to TimeChangedService, so the worker entry
        // is the same singleton instance and not a second clock. The cast throws if
        // ITimeChangedService is ever mapped to another type.
        services.AddSingleton<OfficeSuite.Organizer.Core.ServiceInterfaces.Workers.IWorkerService>(provider => (TimeChangedService)provider.GetService<OfficeSuite.Organizer.Core.ServiceInterfaces.ITimeChangedService>(), nameof(TimeChangedService));

        return services;
    }

    /// <summary>
    /// Chooses the toast implementations or their Null counterparts when each service is first
    /// resolved, not at registration.
    /// </summary>
    internal static IServiceCollection AddDesktopNotifications(
        this IServiceCollection services,
        Func<IServiceProvider, string> getApplicationId,
        Func<bool> isWindows10OrHigher)
    {
        // The platform check runs inside the lambda, at IDesktopNotifier's first resolution. On
        // older systems the Null notifier is returned.
        services.AddSingleton<IDesktopNotifier>(provider =>
            isWindows10OrHigher() ? provider.GetService<ToastDesktopNotifier>() : provider.GetService<NullDesktopNotifier>());

        // Makes the same choice for the activator through its own call to isWindows10OrHigher.
        services.AddSingleton<IToastActivator>(provider =>
            isWindows10OrHigher() ? provider.GetService<ToastActivator>() : provider.GetService<NullToastActivator>());

        return services;
    }
}
