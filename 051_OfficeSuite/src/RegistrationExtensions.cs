using System;
using QuareFen.Configuration.LocalStorageSettings;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Settings;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite;

public static class RegistrationExtensions
{
    /// <summary>
    /// Registers <see cref="LocalStorageSettingsEarlyInitialization"/>
    /// </summary>
    public static IServiceCollection RegisterOfficeSuiteDependencies(this IServiceCollection services, RegistrationInfo registrationInfo)
    {
        RegisterLocalSettingsDependencies(services, registrationInfo);

        return services;
    }

    private static IServiceCollection RegisterLocalSettingsDependencies(this IServiceCollection services, RegistrationInfo registrationInfo)
    {
        // Each repository factory below resolves this singleton to enlist the repository it
        // creates.
        services.AddSingleton<ApplicationShutDownDisposables>();

        services.AddSingleton<LocalStorageSettingsEarlyInitialization>();

        // The fileName override binds each repository to its own file taken from registrationInfo.
        services.AddSingleton<ISharedSettingsRepository>(provider => provider.GetServiceAndRegisterDisposableOnApplicationShutDown<SharedSettingsRepository>(
            ConstructorParameterOverride.With("fileName", registrationInfo.SharedSettingsFilePath)));

        services.AddSingleton<IImageRepository>(provider => provider.GetServiceAndRegisterDisposableOnApplicationShutDown<ImageRepository>(
            ConstructorParameterOverride.With("fileName", registrationInfo.ImageStoreFilePath)));

        services.AddSingleton<IDialogSettingsRepository>(provider => provider.GetServiceAndRegisterDisposableOnApplicationShutDown<DialogSettingsRepository>(
            ConstructorParameterOverride.With("fileName", registrationInfo.DialogSettingsFilePath)));

        return services;
    }
    
    /// <summary>
    /// Calls GetService() on <paramref name="provider"/> and on the first call registers <typeparamref name="T"/>
    /// instance to be disposed when the application shuts down.
    /// <para>
    /// <typeparamref name="T"/> type must be registered as a singleton.
    /// </para>
    /// </summary>
    /// <typeparam name="T">Type that extends <see cref="IDisposable"/>.</typeparam>
    /// <returns>The requested service.</returns>
    public static T GetServiceAndRegisterDisposableOnApplicationShutDown<T>(this IServiceProvider provider, params IObjectOverride[] objectOverrides)
        where T : IDisposable
    {
        // This method does not check for duplicates, so call it only from a singleton factory;
        // otherwise every resolution adds another instance to the shutdown list.
        T instance = provider.GetService<T>(objectOverrides);

        // Note: Here we create first instance of ApplicationShutDownDisposables singleton. From this moment
        // any application code that requests that registered service (T interface service) will trigger its
        // creation and initialization. That will ensure that its disposal when application shuts down.
        ApplicationShutDownDisposables applicationShutDownDisposables = provider.GetService<ApplicationShutDownDisposables>();
        // The instance is enlisted only after resolution succeeds, so a failing GetService leaves
        // nothing registered for disposal.
        applicationShutDownDisposables.Add(instance);

        return instance;
    }
    
    /// <summary>
    /// Explicitly registers <typeparamref name="T"/> instance to be disposed when the application shuts down.
    /// </summary>
    /// <typeparam name="T">Type that extends <see cref="IDisposable"/>.</typeparam>
    public static T RegisterForApplicationShutDownDispose<T>(this IServiceProvider provider, T instance)
        where T : IDisposable
    {
        // The instance is not resolved here, so it can be one created outside the container.
        ApplicationShutDownDisposables applicationShutDownDisposables = provider.GetService<ApplicationShutDownDisposables>();
        applicationShutDownDisposables.Add(instance);
        return instance;
    }
}
