#nullable disable

using System;
using CommonServiceLocator;
using OfficeSuite.DependencyInjection.Registrations;
using Unity;
using Unity.Lifetime;
using Unity.ServiceLocation;

namespace OfficeSuite.DependencyInjection.UnityAdapter;

/// <summary>
/// A scope over one Unity container. What is added to Services is registered in the container at
/// once, so its provider, and the service locator for the application scope, see registrations made
/// after they were handed out. A child scope is a child container: it sees its parent's
/// registrations, and its own ones replace them for it alone.
/// </summary>
public class ServiceScope : IServiceScope
{
    private readonly UnityServiceProvider serviceProvider;

    protected ServiceScope(IUnityContainer container, IServiceProvider parentProvider)
    {
        this.serviceProvider = new UnityServiceProvider(container);
        this.Services = new UnityServiceCollection(container);
        this.ParentProvider = parentProvider;
        // Constructors and factories that take the provider get the one of the scope they are
        // resolved in; the container holds it, as nothing else may keep the scope.
        var provider = this.serviceProvider;
        container.RegisterFactory<IServiceProvider>(_ => provider);
    }

    public IServiceCollection Services { get; }

    public IServiceProvider ParentProvider { get; }

    /// <summary>
    /// The program's root scope. ServiceLocator.Current resolves from it from here on.
    /// </summary>
    public static ApplicationServiceScope CreateApplicationScope()
    {
        var container = new UnityContainer();
        var serviceLocator = new UnityServiceLocator(container);
        ServiceLocator.SetLocatorProvider(() => serviceLocator);
        return new ApplicationServiceScope(container);
    }

    public IServiceProvider CreateChildScope<TChildScope>(Action<IServiceScope<TChildScope>> childScope)
    {
        var scope = new ServiceScope<TChildScope>(this.serviceProvider.Container.CreateChildContainer(), this.serviceProvider);
        childScope(scope);
        return scope.BuildServiceProvider();
    }

    public IServiceProvider BuildServiceProvider() => this.serviceProvider;
}

public class ServiceScope<TScope> : ServiceScope, IServiceScope<TScope>
{
    internal ServiceScope(IUnityContainer container, IServiceProvider parentProvider) : base(container, parentProvider)
    {
    }
}
