/*
 * A disposable holder that exposes the provider it built.
 */
#nullable disable

using System;

namespace OfficeSuite.DependencyInjection;

public interface IRegistrationContainer : IDisposable
{
    IServiceProvider ServiceProvider { get; }
}
