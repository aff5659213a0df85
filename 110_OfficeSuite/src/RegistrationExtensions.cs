/*
 * Registers dependency-injection services for the organizer application: a factory that builds
 * each mail composer window in its own child scope, the account wizard with its page factories and
 * per-address mail settings factories, a provider of main layout view models, and platform
 * services chosen by whether the process runs as UWP. Several registrations are Func delegates
 * that resolve a concrete type with DependencyOverride values, so arguments known only at call
 * time reach constructors. Only AddWizardScopeRegistrations is public; the other extensions are
 * private.
 */
using QuareFen.Wpf.Controls.Callouts;
using MiraLor;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;
using MiraLor.Utils.UWP;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Organizer.App.Commands;
using OfficeSuite.Organizer.App.Configuration;
using OfficeSuite.Organizer.App.Core;
using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Services;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Shell.Extensions;
using OfficeSuite.Organizer.Wpf.Core;
using System;
using System.Windows;

public static class RegistrationExtensions
{
    /// <summary>
    /// Shared static instance used by AddPlatformSpecificDependencies to pick between UWP and WPF
    /// registrations.
    /// </summary>
    private static IUwpIdentifier uwpIdentifier = new UwpIdentifier();

    /// <summary>
    /// Each call of the registered Func creates a new child scope, so every composer window gets
    /// its own view model and window singletons.
    /// </summary>
    private static IApplicationScope AddMailComposerWindowScope(this IApplicationScope applicationScope)
	{
        ((applicationScope.Services as IServiceCollection).AddSingleton<Func<MailCompositionContext, MailComposerWindow>>((provider) => (mailCompositionContext) =>
		{
			// The child scope's singletons are singletons only within this scope, not across
			// windows.
			OfficeSuite.DependencyInjection.IServiceProvider mailCompositionServices = applicationScope.CreateChildScope<IMailCompositionService>((mailCompositionScope) => mailCompositionScope.AddMailCompositionRegistrations());

			// Resolving the view model here with the context override makes the scope's singleton
			// carry this context; later requests in the same scope receive that same instance.
			mailCompositionServices.GetService<ComposeWindowViewModel>(DependencyOverride.With(mailCompositionContext));

			MailComposerWindow window = mailCompositionServices.GetService<MailComposerWindow>();

			window.Closed += (s, e) =>
			{
                // Teardown is queued on the dispatcher, so it runs after the Closed handler
                // returns rather than inside it.
                Application.Current.Dispatcher.InvokeAsync(() =>
				{
					mailCompositionServices.Teardown();
					// Cleanup well rooted references if any.
					GC.Collect();
				});
			};
			return window;
		}));

		return applicationScope;
	}

	/// <summary>
	/// These singletons live in the per-window child scope created in AddMailComposerWindowScope.
	/// </summary>
	private static IServiceScope<IMailCompositionService> AddMailCompositionRegistrations(this IServiceScope<IMailCompositionService> compositionScope)
	{
		var services = compositionScope.Services;

		services.AddSingleton<ComposeWindowViewModel>();
		services.AddSingleton<MailComposerWindow>();

		return compositionScope;
	}

	public static IServiceCollection AddWizardScopeRegistrations(this IServiceCollection services)
	{
		// Each page type gets a transient Func taking an AccountWizardContext, so pages are built
		// on demand for the current wizard context.
		services.AddAccountWizardPageFactory<AutomaticSetupPage>();
		services.AddAccountWizardPageFactory<ChooseKnownServerPage>();
		services.AddAccountWizardPageFactory<DisplayNameOnlyPage>();
		services.AddAccountWizardPageFactory<ManualSetupPage>();
		services.AddAccountWizardPageFactory<OAuthSetupPage>();
		services.AddAccountWizardPageFactory<WelcomePage>();
		services.AddAccountWizardPageFactory<CalendarCredentialsPage>();
		services.AddAccountWizardPageFactory<FinishPage>();

		// The auto-configuration sources are fetched anew on every call of the factory, not once
		// at registration.
		services.AddTransient<Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsIterator>>((sp) => (emailAddress, settingsPair) =>
		{
			var autoConfig = sp.GetService<IAutoConfiguration>();
			return sp.GetService<MailConnectionSettingsIterator>(
				DependencyOverride.With(emailAddress),
				DependencyOverride.With(settingsPair),
				DependencyOverride.With(autoConfig.GetSources())
			);
		});

		services.AddTransient<IAccountWizardConnectionTester, AccountWizardConnectionTester>();
		services.AddTransient<IUserAccountConfigurationsFactory, UserAccountConfigurationsFactory>();

		// Unlike the iterator factory above, this provider receives only the address and the
		// settings pair.
		services.AddTransient<Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsProvider>>((sp) => (emailAddress, mailSettingsPair) =>
		{
			return sp.GetService<MailConnectionSettingsProvider>(
				DependencyOverride.With(emailAddress),
				DependencyOverride.With(mailSettingsPair)
			);
		});

		services.AddSingleton<IAccountWizardAnalyticsService, AccountWizardAnalyticsService>();

		return services;
	}

	/// <summary>
	/// The wizard's own scope receives the page and settings registrations through
	/// AddWizardScopeRegistrations.
	/// </summary>
	private static IApplicationScope AddAccountWizzard(this IApplicationScope applicationScope)
	{
		applicationScope.AddWizard<AccountWizardPage, AccountWizardContext, AccountWizardPageFactoryMap, AccountWizardPageStrategy, AccountWizardMainViewModel>((wizardScope) =>
		{
			wizardScope.Services.AddWizardScopeRegistrations();
		});

		// The as cast yields null when the registered windows manager does not implement
		// IAccountWizardWindowFactory.
		applicationScope.Services.AddSingleton<IAccountWizardWindowFactory>(sp => sp.GetService<IWindowsManager>() as IAccountWizardWindowFactory);

		return applicationScope;
	}

	/// <summary>
	/// Restricted to AccountPageViewModel types; the returned Func resolves the page with the
	/// context passed in.
	/// </summary>
	private static void AddAccountWizardPageFactory<TAccountPage>(this IServiceCollection services)
		where TAccountPage : AccountPageViewModel
	{
        services.AddTransient<Func<AccountWizardContext, TAccountPage>>((sp) => (context) =>
        {
            return sp.GetService<TAccountPage>(DependencyOverride.With(context));
        });
    }

	/// <summary>
	/// The register callback runs when the provider is first resolved, not when this method is
	/// called, and only once because the registration is a singleton.
	/// </summary>
	private static IServiceCollection AddMainLayoutShellViewModelRegistrations(this IServiceCollection serviceCollection, Action<IMainLayoutViewModelCollection> register)
	{
		return serviceCollection.AddSingleton<IMainLayoutViewModelProvider>(serviceProvider =>
		{
			var container = new MainLayoutViewModelCollection();
			register(container);

			return container.BuildProvider(serviceProvider);
		});
	}

	private static IServiceCollection AddPlatformSpecificDependencies(this IServiceCollection services)
	{
		DIRegistrationExtensions.RegisterCommonDependencies(services);

		// Exactly one of the two branches registers IUIApplication and IGlobalSettings.
		if (uwpIdentifier.IsRunningAsUwp())
		{
			DIRegistrationExtensions.RegisterCommonUwpDependencies(services, false, true);
			services.AddSingleton<IUIApplication, UwpApplication>();
			// The settings object is resolved through its concrete UWP type, then given the CEF
			// cache path before being exposed as IGlobalSettings.
			services.AddSingleton<IGlobalSettings>((provider) =>
			{
				var settings = provider.GetService<GlobalSettingsUwp>();
				settings.CefCachePath = PathConstants.CefCachePath;
				return settings;
			});
		}
		else
		{
			DIRegistrationExtensions.RegisterCommonWpfDependencies(services, false, true);
            services.AddSingleton<IUIApplication, WpfApplication>();
			// Same pattern as the UWP branch, using the WPF settings type.
			services.AddSingleton<IGlobalSettings>((provider) =>
			{
				var settings = provider.GetService<GlobalSettingsWpf>();
				settings.CefCachePath = PathConstants.CefCachePath;
				return settings;
			});
		}

		// Both callout services are registered as singletons through one chained call.
		services.AddSingleton<ICalloutService<CalloutSettings>, CalloutService>().AddSingleton<IInfoCalloutService, InfoCalloutService>();

		// These feature and tip services are transient, so each resolution gets a new instance.
		services.AddTransient<IRelatedFeatures, OrganizerRelatedFeatures>();
		services.AddTransient<ILockedFeatures, OrganizerLockedFeatures>();
		services.AddTransient<ITipsOfTheDay, OrganizerTipsOfTheDay>();

		return services;
	}
}
