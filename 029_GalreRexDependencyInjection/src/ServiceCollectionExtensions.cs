/*
 * Shorthand registration methods that all funnel into IServiceCollection.Add, fixing the lifetime
 * argument per method family and filling unused slots with null. Each family (Hierarchical,
 * Singleton, Transient) offers the same seven shapes: abstraction plus implementation type, with
 * or without a factory; a factory tied only to an implementation type; a generic abstraction and
 * implementation pair; a type registered as itself, by Type or generically; and a generic factory.
 * Only Singleton adds overloads that take a ready-made instance. Every overload returns whatever
 * Add returns and passes key through unchanged.
 */
#nullable disable

using System;

namespace OfficeSuite.DependencyInjection;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Two-type form: the first argument fills the abstraction slot and the second the class to
    /// build; no factory or instance is passed.
    /// </summary>
    public static IServiceCollection AddHierarchical(this IServiceCollection services, Type serviceType, Type implementationType, string key = null) => services.Add(serviceType, implementationType, null, RegistrationLifetime.Hierarchical, null, key);
    /// <summary>
    /// The factory is forwarded alongside both types, so Add receives an implementation type and a
    /// creation delegate together.
    /// </summary>
    public static IServiceCollection AddHierarchical(this IServiceCollection services, Type serviceType, Type implementationType, Func<IServiceProvider, object> implementation, string key = null) => services.Add(serviceType, implementationType, null, RegistrationLifetime.Hierarchical, implementation, key);
    /// <summary>
    /// The abstraction slot is null here, so only the implementation type, factory and key describe
    /// the registration.
    /// </summary>
    public static IServiceCollection AddHierarchical(this IServiceCollection services, Type implementationType, Func<IServiceProvider, object> implementation, string key = null) => services.Add(null, implementationType, null, RegistrationLifetime.Hierarchical, implementation, key);

    /// <summary>
    /// The constraints require TImplementation to be a reference type assignable to TService, so a
    /// mismatched pair fails at compile time instead of reaching Add.
    /// </summary>
    public static IServiceCollection AddHierarchical<TService, TImplementation>(this IServiceCollection services, string key = null) where TService : class where TImplementation : class, TService => services.Add(typeof (TService), typeof (TImplementation), null, RegistrationLifetime.Hierarchical, null, key);

    /// <summary>
    /// Although the parameter is called serviceType, it is passed in the implementation slot with a
    /// null abstraction, so the type is registered as itself.
    /// </summary>
    public static IServiceCollection AddHierarchical(this IServiceCollection services, Type serviceType, string key = null) => services.Add(null, serviceType, null, RegistrationLifetime.Hierarchical, null, key);
    /// <summary>
    /// Generic self-registration: typeof(TService) fills the implementation slot and the
    /// abstraction stays null.
    /// </summary>
    public static IServiceCollection AddHierarchical<TService>(this IServiceCollection services, string key = null) where TService : class => services.Add(null, typeof (TService), null, RegistrationLifetime.Hierarchical, null, key);
    /// <summary>
    /// A Func&lt;IServiceProvider, TService&gt; is accepted where Add expects
    /// Func&lt;IServiceProvider, object&gt;; delegate covariance allows this because TService is
    /// constrained to a reference type.
    /// </summary>
    public static IServiceCollection AddHierarchical<TService>(this IServiceCollection services, Func<IServiceProvider, TService> implementation, string key = null) where TService : class => services.Add(null, typeof (TService), null, RegistrationLifetime.Hierarchical, implementation, key);


    /// <summary>
    /// Same shapes as the Hierarchical overloads above, with RegistrationLifetime.Singleton in the
    /// lifetime slot.
    /// </summary>
    public static IServiceCollection AddSingleton(this IServiceCollection services, Type serviceType, Type implementationType, string key = null) => services.Add(serviceType, implementationType, null, RegistrationLifetime.Singleton, null, key);
    public static IServiceCollection AddSingleton(this IServiceCollection services, Type serviceType, Type implementationType, Func<IServiceProvider, object> implementation, string key = null) => services.Add(serviceType, implementationType, null, RegistrationLifetime.Singleton, implementation, key);
    public static IServiceCollection AddSingleton(this IServiceCollection services, Type implementationType, Func<IServiceProvider, object> implementation, string key = null) => services.Add(null, implementationType, null, RegistrationLifetime.Singleton, implementation, key);

    public static IServiceCollection AddSingleton<TService, TImplementation>(this IServiceCollection services, string key = null) where TService : class where TImplementation : class, TService => services.Add(typeof (TService), typeof (TImplementation), null, RegistrationLifetime.Singleton, null, key);

    /// <summary>
    /// Self-registration by Type: null abstraction, the given type as implementation, no factory or
    /// instance.
    /// </summary>
    public static IServiceCollection AddSingleton(this IServiceCollection services, Type implementationType, string key = null) => services.Add(null, implementationType, null, RegistrationLifetime.Singleton, null, key);
    public static IServiceCollection AddSingleton<TService>(this IServiceCollection services, string key = null) where TService : class => services.Add(null, typeof (TService), null, RegistrationLifetime.Singleton, null, key);
    public static IServiceCollection AddSingleton<TService>(this IServiceCollection services, Func<IServiceProvider, TService> implementation, string key = null) where TService : class => services.Add(null, typeof (TService), null, RegistrationLifetime.Singleton, implementation, key);
    /// <summary>
    /// Instance registration: the object goes in the implementationInstance slot with no factory,
    /// and implementationType is whatever the caller passes, so it need not match the object's
    /// runtime type.
    /// </summary>
    public static IServiceCollection AddSingleton(this IServiceCollection services, Type implementationType, object implementationInstance, string key = null) => services.Add(null, implementationType, implementationInstance, RegistrationLifetime.Singleton, null, key);
    /// <summary>
    /// typeof(TService) is the compile-time type argument, so AddSingleton&lt;IFoo&gt;(foo) records
    /// IFoo even when foo's runtime class is a different type that implements IFoo.
    /// </summary>
    public static IServiceCollection AddSingleton<TService>(this IServiceCollection services, TService implementationInstance, string key = null) where TService : class => services.Add(null, typeof (TService), implementationInstance, RegistrationLifetime.Singleton, null, key);

    /// <summary>
    /// The Transient overloads repeat the same seven shapes, differing only in passing
    /// RegistrationLifetime.Transient.
    /// </summary>
    public static IServiceCollection AddTransient(this IServiceCollection services, Type serviceType, Type implementationType, string key = null) => services.Add(serviceType, implementationType, null, RegistrationLifetime.Transient, null, key);
    public static IServiceCollection AddTransient(this IServiceCollection services, Type serviceType, Type implementationType, Func<IServiceProvider, object> implementation, string key = null) => services.Add(serviceType, implementationType, null, RegistrationLifetime.Transient, implementation, key);
    public static IServiceCollection AddTransient(this IServiceCollection services, Type implementationType, Func<IServiceProvider, object> implementation, string key = null) => services.Add(null, implementationType, null, RegistrationLifetime.Transient, implementation, key);

    public static IServiceCollection AddTransient<TService, TImplementation>(this IServiceCollection services, string key = null) where TService : class where TImplementation : class, TService => services.Add(typeof (TService), typeof (TImplementation), null, RegistrationLifetime.Transient, null, key);

    /// <summary>
    /// As in the other families, serviceType lands in the implementation slot with a null
    /// abstraction, registering the type as itself.
    /// </summary>
    public static IServiceCollection AddTransient(this IServiceCollection services, Type serviceType, string key = null) => services.Add(null, serviceType, null, RegistrationLifetime.Transient, null, key);
    public static IServiceCollection AddTransient<TService>(this IServiceCollection services, string key = null) where TService : class => services.Add(null, typeof (TService), null, RegistrationLifetime.Transient, null, key);
    /// <summary>
    /// The generic factory is passed through covariance, like its Hierarchical and Singleton
    /// counterparts.
    /// </summary>
    public static IServiceCollection AddTransient<TService>(this IServiceCollection services, Func<IServiceProvider, TService> implementation, string key = null) where TService : class => services.Add(null, typeof (TService), null, RegistrationLifetime.Transient, implementation, key);
}
