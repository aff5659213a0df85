/*
 * Generic conveniences over the library's provider that cast results to T and pass a null key when
 * none is given.
 */
#nullable disable

using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
public static class ServiceProviderExtensions
{
    /// <summary>
    /// Goes through the single-argument System.IServiceProvider.GetService, so no key or overrides
    /// reach the provider; a result that is not a T throws InvalidCastException. A call with no
    /// extra arguments binds here rather than to the params overload, since C# prefers the
    /// non-expanded form.
    /// </summary>
    public static T GetService<T>(this OfficeSuite.DependencyInjection.IServiceProvider serviceProvider) => (T)serviceProvider.GetService(typeof(T));
    public static IEnumerable<T> GetAllServices<T>(this OfficeSuite.DependencyInjection.IServiceProvider serviceProvider, params OfficeSuite.DependencyInjection.IObjectOverride[] objectOverrides) => serviceProvider.GetAllServices<T>(objectOverrides);
    public static T GetService<T>(this OfficeSuite.DependencyInjection.IServiceProvider serviceProvider, string key, params OfficeSuite.DependencyInjection.IObjectOverride[] objectOverrides) => (T)serviceProvider.GetService(typeof(T), key, objectOverrides);
    /// <summary>
    /// Passes a null key, so only an unkeyed lookup is requested, with the overrides forwarded
    /// unchanged.
    /// </summary>
    public static T GetService<T>(this OfficeSuite.DependencyInjection.IServiceProvider serviceProvider, params OfficeSuite.DependencyInjection.IObjectOverride[] objectOverrides) => (T)serviceProvider.GetService(typeof(T), null, objectOverrides);
    public static object GetService(this OfficeSuite.DependencyInjection.IServiceProvider serviceProvider, Type serviceType, params OfficeSuite.DependencyInjection.IObjectOverride[] objectOverrides) => serviceProvider.GetService(serviceType, null, objectOverrides);
}
