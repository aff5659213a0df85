/*
 * Registers a singleton layout view-model provider built by a factory: the factory creates a fresh
 * collection, lets the caller's callback fill it, then builds the provider from it.
 */
using System;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.App.Core;

internal static class MainLayoutShellViewModelRegistrationExtensions
{
    public static IServiceCollection AddMainLayoutShellViewModelRegistrations(
        this IServiceCollection serviceCollection,
        Action<IMainLayoutViewModelCollection> register)
    {
        // The register callback runs inside this factory, not when this method is called, so
        // registrations happen only when the container builds the provider.
        return serviceCollection.AddSingleton<IMainLayoutViewModelProvider>(serviceProvider =>
        {
            var collection = new MainLayoutViewModelCollection();
            register(collection);
            return collection.BuildProvider(serviceProvider);
        });
    }
}
