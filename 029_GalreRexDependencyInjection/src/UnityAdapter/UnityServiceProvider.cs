#nullable disable

using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Resolution;

namespace OfficeSuite.DependencyInjection.UnityAdapter;

/// <summary>
/// Resolves from one scope's container. A type that is not registered is built when it is a class
/// whose constructor can be filled; otherwise Unity's ResolutionFailedException is thrown.
/// GetAllServices gives the keyed registrations of T, as the callers register them.
/// </summary>
internal sealed class UnityServiceProvider : IServiceProvider
{
    internal UnityServiceProvider(IUnityContainer container) => this.Container = container;

    internal IUnityContainer Container { get; }

    public object GetService(Type serviceType) => this.Container.Resolve(serviceType, null);

    public object GetService(Type serviceType, string key, params IObjectOverride[] objectOverrides) =>
        this.Container.Resolve(serviceType, key, ToResolverOverrides(objectOverrides));

    public IEnumerable<T> GetAllServices<T>(params IObjectOverride[] objectOverrides) =>
        this.Container.ResolveAll<T>(ToResolverOverrides(objectOverrides));

    /// <summary>
    /// Disposes the scope's container with the disposable objects it holds.
    /// </summary>
    public void Teardown() => this.Container.Dispose();

    private static ResolverOverride[] ToResolverOverrides(IObjectOverride[] objectOverrides) =>
        objectOverrides.Select(objectOverride => objectOverride switch
        {
            DependencyOverride dependency => new Unity.Resolution.DependencyOverride(dependency.OverrideType, dependency.Implementation),
            ConstructorParameterOverride parameter => new ParameterOverride(parameter.ParamterName, parameter.Implementation),
            TypedParameterOverride typed => new Unity.Resolution.DependencyOverride(typed.ParameterType, typed.Value).OnType(typed.TargetType),
            _ => throw new NotSupportedException(objectOverride.GetType().Name),
        }).ToArray();
}
