using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OfficeSuite.DependencyInjection;

namespace OfficeSuite.Tests.Helpers
{
    /// <summary>
    /// A small container for tests that run a part's own registration: the last registration of a
    /// type wins, unregistered classes are built through their longest constructor, and a
    /// DependencyOverride replaces its type anywhere in the object being built.
    /// </summary>
    public sealed class TestContainer : IServiceCollection, OfficeSuite.DependencyInjection.IServiceProvider
    {
        private sealed class Registration : IServiceDescriptor
        {
            public Type ImplementationType { get; set; }
            public RegistrationLifetime Lifetime { get; set; }
            public string Name { get; set; }
            public Type ServiceType { get; set; }
            public object Instance { get; set; }
            public Func<OfficeSuite.DependencyInjection.IServiceProvider, object> Factory { get; set; }
        }

        private readonly List<Registration> registrations = new List<Registration>();

        public IServiceCollection Add(Type abstractionType, Type implementationType, object implementationInstance,
            RegistrationLifetime registrationLifetime, Func<OfficeSuite.DependencyInjection.IServiceProvider, object> implementation, string key = null)
        {
            registrations.Add(new Registration
            {
                ServiceType = abstractionType ?? implementationType,
                ImplementationType = implementationType,
                Instance = implementationInstance,
                Lifetime = registrationLifetime,
                Factory = implementation,
                Name = key,
            });
            return this;
        }

        public object GetService(Type serviceType) => GetService(serviceType, null);

        public object GetService(Type serviceType, string key, params IObjectOverride[] objectOverrides)
        {
            var objectOverride = objectOverrides.OfType<DependencyOverride>().FirstOrDefault(o => o.OverrideType == serviceType);
            if (objectOverride != null)
            {
                return objectOverride.Implementation;
            }

            if (serviceType == typeof(OfficeSuite.DependencyInjection.IServiceProvider))
            {
                return this;
            }

            var registration = registrations.LastOrDefault(r => r.ServiceType == serviceType && r.Name == key);
            if (registration == null)
            {
                return Build(serviceType, objectOverrides);
            }

            var service = registration.Instance
                ?? (registration.Factory != null ? registration.Factory(this) : Build(registration.ImplementationType, objectOverrides));
            if (registration.Lifetime == RegistrationLifetime.Singleton)
            {
                registration.Instance = service;
            }

            return service;
        }

        private object Build(Type type, IObjectOverride[] objectOverrides)
        {
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .First();
            return constructor.Invoke(constructor.GetParameters().Select(p => GetService(p.ParameterType, null, objectOverrides)).ToArray());
        }

        public IEnumerable<T> GetAllServices<T>(params IObjectOverride[] objectOverrides) =>
            registrations.Where(r => r.ServiceType == typeof(T)).Select(r => (T)GetService(typeof(T), r.Name, objectOverrides));

        public void Teardown() { }

        public IEnumerator<IServiceDescriptor> GetEnumerator() => registrations.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
