/*
 * Builds a provider for a nested scope from the current scope plus a registration callback.
 */
#nullable disable

using System;

namespace OfficeSuite.DependencyInjection;

public interface IServiceScopeFactory
{
    IServiceProvider CurrentProvider { get; }
    IServiceProvider CreateScope<T>(IServiceScope currentScope, Action<IServiceScope<T>> registerScope);
}
