using QuareFen.Presentation.Dialogs;
using OfficeSuite.DependencyInjection;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace MiraLor.DialogFramework;

/// <summary>
/// One dialog scope: its host and the registrations its descriptors produce.
/// </summary>
public sealed class UnityDialogScope : IDialogScope, IDisposable
{
    /// <summary>
    /// Builds this instance's host and every registration its descriptors produce.
    /// </summary>
    /// <param name="services">The container the descriptors were registered in.</param>
    /// <param name="presenter">Passed to the scope's dialog service.</param>
    /// <param name="scopeFactory">Opens further scopes for the scope's dialog service.</param>
    /// <param name="catalog">The descriptors.</param>
    public UnityDialogScope(
        IServiceProvider services,
        IDialogPresenter presenter,
        Func<IDialogScope> scopeFactory,
        DialogCatalog catalog)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(presenter);
        ArgumentNullException.ThrowIfNull(scopeFactory);
        ArgumentNullException.ThrowIfNull(catalog);

        // The host is given the list before it is filled, so registrations created below can
        // already reach this scope's host and service.
        List<IDialogRegistration> registrations = new();
        Host = new DialogHost(registrations);
        // This scope's service opens further dialogs through the factory, so nested dialogs get
        // scopes of their own.
        DialogService service = new(scopeFactory, Host, presenter);

        foreach (DialogDescriptor descriptor in catalog.Descriptors)
        {
            // Every descriptor produces one registration per scope, so each dialog gets instances
            // of its own.
            registrations.Add(descriptor.Materialize(services, Host, service));
        }
    }

    /// <inheritdoc />
    public DialogHost Host { get; }

    // Owns nothing to release.
    /// <inheritdoc />
    public void Dispose()
    {
    }
}
