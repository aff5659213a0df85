/*
 * Pairs a Unity container with disposal so callers can release the scope.
 */
using System;
using Unity;

namespace OfficeSuite.Infrastructure.Unity
{
    public interface IDependencyScope : IDisposable
    {
        IUnityContainer Container { get; } 
    }
}
