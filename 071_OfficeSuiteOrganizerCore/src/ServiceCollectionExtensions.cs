/*
 * Adds registration helpers for enum types over the DI library's Add, in hierarchical, singleton
 * and transient lifetimes. Each overload passes either nothing, a factory or a fixed instance,
 * together with an optional key. AddAccountRegistrations stores per-account registration callbacks
 * as singletons, each under a name taken from a shared counter.
 */
using System;
using System.Threading;
using OfficeSuite.DependencyInjection;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Organizer.Core;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Shared by all callers. It only goes up, through Interlocked.Increment.
    /// </summary>
    private static int currentIndex = 0;

    public static IServiceCollection AddHierarchical<TService>(
           this IServiceCollection services,
           string key = null)
       where TService : Enum
    {
        return services.Add(
            null,
            typeof(TService),
            null,
            RegistrationLifetime.Hierarchical,
            null,
            key
        );
    }

    public static IServiceCollection AddHierarchical<TService>(
        this IServiceCollection services,
        Func<IServiceProvider, TService> implementation,
        string key = null)
        where TService : Enum
    {
        // The typed factory is wrapped as an untyped delegate for Add. The other factory overloads
        // do the same.
        return services.Add(
            null,
            typeof(TService),
            null,
            RegistrationLifetime.Hierarchical,
            sp => implementation(sp),
            key
        );
    }

    public static IServiceCollection AddSingleton<TService>(this IServiceCollection services, string key = null)
        where TService : Enum
    {
        return services.Add(null, typeof(TService), null, RegistrationLifetime.Singleton, null, key);
    }

    public static IServiceCollection AddSingleton<TService>(
        this IServiceCollection services,
        Func<IServiceProvider, TService> implementation,
        string key = null)
        where TService : Enum
    {
        return services.Add(
            null,
            typeof(TService),
            null,
            RegistrationLifetime.Singleton,
            sp => implementation(sp),
            key
        );
    }

    public static IServiceCollection AddSingleton<TService>(
        this IServiceCollection services,
        TService implementationInstance,
        string key = null)
        where TService : Enum
    {
        // The given enum value itself is stored as the singleton.
        return services.Add(null, typeof(TService), implementationInstance, RegistrationLifetime.Singleton, null, key);
    }

    public static IServiceCollection AddTransient<TService>(this IServiceCollection services, string key = null)
        where TService : Enum
    {
        return services.Add(null, typeof(TService), null, RegistrationLifetime.Transient, null, key);
    }

    public static IServiceCollection AddTransient<TService>(
        this IServiceCollection services,
        Func<IServiceProvider, TService> implementation,
        string key = null)
        where TService : Enum
    {
        return services.Add(
            null,
            typeof(TService),
            null,
            RegistrationLifetime.Transient,
            sp => implementation(sp),
            key
        );
    }

    /// <summary>
    /// The callback itself is the registered singleton, under a generated key, so separate calls
    /// for the same TAccount get distinct keys.
    /// </summary>
    public static IServiceCollection AddAccountRegistrations<TAccount>(this IServiceCollection services, Action<IServiceScope<TAccount>> func) where TAccount : IAccount
    {
        return services.AddSingleton(func, GenerateNextRegistrationName());
    }

    private static string GenerateNextRegistrationName()
    {
        // Interlocked keeps names unique across threads. The first call yields
        // "account_scope_registration_1", and the next one "_2".
        return $"account_scope_registration_{Interlocked.Increment(ref currentIndex)}";
    }
}
