/*
 * Enumerable list of registration descriptors; Add returns an IServiceCollection so the extension
 * helpers can chain calls, and a null key means an unkeyed registration.
 */
#nullable disable

using System;
using System.Collections.Generic;

namespace OfficeSuite.DependencyInjection;

public interface IServiceCollection : IEnumerable<IServiceDescriptor>
{
    IServiceCollection Add(
        Type abstractionType,
        Type implementationType,
        object implementationInstance,
        RegistrationLifetime registrationLifetime,
        Func<IServiceProvider, object> implementation,
        string key = null);
}
