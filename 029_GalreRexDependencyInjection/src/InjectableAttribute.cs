using System;

namespace OfficeSuite.DependencyInjection;

/// <summary>
/// How long a class marked for registration lives: one instance for the scope, or a new one at each resolve.
/// </summary>
public enum ServiceLifetime
{
    Singleton,
    Transient
}

/// <summary>
/// Marks a class as the implementation of <typeparamref name="TService"/> in its scope's registrations, a singleton
/// unless <see cref="Lifetime"/> says otherwise. The registration itself stands in the scope's RegistrationExtensions.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class InjectableAttribute<TService> : Attribute
{
    public ServiceLifetime Lifetime { get; set; } = ServiceLifetime.Singleton;
}

/// <summary>
/// Marks a class as the singleton implementation of <typeparamref name="TService"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class RegisterSingletonAttribute<TService> : Attribute
{
}
