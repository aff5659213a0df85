/*
 * Registers a Reactive Subject<T> and exposes it as both IObserver<T> and IObservable<T>, in
 * singleton, hierarchical or transient lifetime. One part of the app pushes values through the
 * observer, and another subscribes through the observable.
 */
using System;
using OfficeSuite.DependencyInjection;
using Reactive = System.Reactive.Subjects;

namespace OfficeSuite.Organizer.Core;

public static class ObservableRegistrationExtensions
{
    public static IServiceCollection AddSingletonObservableSubjectRegistration<T>(this IServiceCollection services, string key = null)
    {
        // Both interfaces resolve the Subject registered under the same key, so values written
        // through IObserver<T> reach subscribers of IObservable<T>. A different key gives a
        // separate channel.
        return services
            .AddSingleton<Reactive::Subject<T>>(key)
            .AddSingleton<IObserver<T>>(provider => provider.GetService<Reactive::Subject<T>>(key), key: key)
            .AddSingleton<IObservable<T>>(provider => provider.GetService<Reactive::Subject<T>>(key), key: key);
    }

    public static IServiceCollection AddScopedObservableSubjectRegistration<T>(this IServiceCollection services, string key = null)
    {
        return services
            .AddHierarchical<Reactive::Subject<T>>(key)
            .AddHierarchical<IObserver<T>>(provider => provider.GetService<Reactive::Subject<T>>(key), key: key)
            .AddHierarchical<IObservable<T>>(provider => provider.GetService<Reactive::Subject<T>>(key), key: key);

    }

    public static IServiceCollection AddTransientObservableSubjectRegistration<T>(this IServiceCollection services, string key = null)
    {
        // Whether the observer and the observable share one subject here depends on how the
        // container treats a transient Subject<T> within one resolution.
        return services
            .AddTransient<Reactive::Subject<T>>(key)
            .AddTransient<IObserver<T>>(provider => provider.GetService<Reactive::Subject<T>>(key), key: key)
            .AddTransient<IObservable<T>>(provider => provider.GetService<Reactive::Subject<T>>(key), key: key);
    }
}
