/*
 * Extends the framework System.IServiceProvider with keyed, override-aware lookup, resolving every
 * registration of a type, and a Teardown call.
 */
#nullable disable

using System;
using System.Collections.Generic;

namespace OfficeSuite.DependencyInjection;

public interface IServiceProvider : System.IServiceProvider
{
    object GetService(Type serviceType, string key, params IObjectOverride[] objectOverrides);
    IEnumerable<T> GetAllServices<T>(params IObjectOverride[] objectOverrides);

    void Teardown();
}
