/*
 * Read-only view of one registration: its service and implementation types, lifetime and name.
 */
#nullable disable

using System;

namespace OfficeSuite.DependencyInjection;

public interface IServiceDescriptor
{
    Type ImplementationType { get; }

    RegistrationLifetime Lifetime { get; }

    string Name { get; }

    Type ServiceType { get; }
}
