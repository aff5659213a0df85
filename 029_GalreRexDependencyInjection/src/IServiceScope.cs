/*
 * A scope gathers registrations in Services, builds a provider from them, exposes ParentProvider,
 * and can open typed child scopes.
 */
#nullable disable

using System;

namespace OfficeSuite.DependencyInjection;

public interface IServiceScope
{
    IServiceCollection Services { get; }

    IServiceProvider CreateChildScope<TChildScope>(Action<IServiceScope<TChildScope>> childScope);

    IServiceProvider ParentProvider { get; }

    IServiceProvider BuildServiceProvider();
}
