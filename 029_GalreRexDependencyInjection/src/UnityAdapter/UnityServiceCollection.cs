#nullable disable

using System;
using System.Collections;
using System.Collections.Generic;
using Unity;
using Unity.Lifetime;

namespace OfficeSuite.DependencyInjection.UnityAdapter;

/// <summary>
/// Registers each service in the scope's container as it is added: Singleton is one instance for
/// the container that registers it and its children, Hierarchical one for each scope, Transient a new
/// one at each resolve. A later registration of the same type and key replaces the earlier one.
/// </summary>
internal sealed class UnityServiceCollection : IServiceCollection
{
    private readonly IUnityContainer container;
    private readonly List<IServiceDescriptor> descriptors = new();

    internal UnityServiceCollection(IUnityContainer container) => this.container = container;

    public IServiceCollection Add(
        Type abstractionType,
        Type implementationType,
        object implementationInstance,
        RegistrationLifetime registrationLifetime,
        Func<IServiceProvider, object> implementation,
        string key = null)
    {
        Type serviceType = abstractionType ?? implementationType;
        if (implementationInstance != null)
        {
            this.container.RegisterInstance(serviceType, key, implementationInstance, new ContainerControlledLifetimeManager());
        }
        else if (implementation != null)
        {
            this.container.RegisterFactory(serviceType, key, (resolvingContainer, _, _) => implementation(resolvingContainer.Resolve<IServiceProvider>()),
                (IFactoryLifetimeManager)ToLifetimeManager(registrationLifetime));
        }
        else
        {
            this.container.RegisterType(serviceType, implementationType, key, (ITypeLifetimeManager)ToLifetimeManager(registrationLifetime));
        }

        this.descriptors.Add(new ServiceDescriptor(implementationType, registrationLifetime, key, serviceType));
        return this;
    }

    public IEnumerator<IServiceDescriptor> GetEnumerator() => this.descriptors.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

    private static LifetimeManager ToLifetimeManager(RegistrationLifetime registrationLifetime) => registrationLifetime switch
    {
        RegistrationLifetime.Singleton => new ContainerControlledLifetimeManager(),
        RegistrationLifetime.Hierarchical => new HierarchicalLifetimeManager(),
        _ => new TransientLifetimeManager(),
    };

    private sealed record ServiceDescriptor(Type ImplementationType, RegistrationLifetime Lifetime, string Name, Type ServiceType) : IServiceDescriptor;
}
