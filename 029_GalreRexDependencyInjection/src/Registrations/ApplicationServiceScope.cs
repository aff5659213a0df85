#nullable disable

using OfficeSuite.DependencyInjection.UnityAdapter;
using Unity;

namespace OfficeSuite.DependencyInjection.Registrations;

/// <summary>
/// The program's root scope, made by ServiceScope.CreateApplicationScope.
/// </summary>
public class ApplicationServiceScope : ServiceScope, IApplicationScope
{
    internal ApplicationServiceScope(IUnityContainer container) : base(container, null)
    {
    }

    /// <summary>
    /// The container that the program keeps until it exits; disposing it tears its provider down.
    /// </summary>
    public IRegistrationContainer BuildContainer() => new RegistrationContainer(this.BuildServiceProvider());

    private sealed class RegistrationContainer : IRegistrationContainer
    {
        public RegistrationContainer(IServiceProvider serviceProvider) => this.ServiceProvider = serviceProvider;

        public IServiceProvider ServiceProvider { get; }

        public void Dispose() => this.ServiceProvider.Teardown();
    }
}
