using System.Diagnostics.CodeAnalysis;
using QuareFen.Presentation.Dialogs;
using OfficeSuite.DependencyInjection;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace MiraLor.DialogFramework;

/// <summary>
/// Adds the dialog framework to a <see cref="IServiceCollection"/>.
/// </summary>
public static class DialogFrameworkServiceCollectionExtensions
{
    /// <summary>
    /// Registers the dialog seams, the catalog and the per-dialog scope, and makes the main
    /// window's host and service singletons.
    /// </summary>
    /// <param name="services">The collection to add to.</param>
    /// <returns><paramref name="services"/>, so calls can be chained.</returns>
    public static IServiceCollection AddDialogFramework(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        // Seams and sessions are transient so each resolve gets a fresh instance; only the catalog
        // and the main window's host and service are shared for the container's life.
        return services
            .AddTransient(typeof(IDialog<>), typeof(Dialog<>))
            .AddTransient(typeof(IDialog<,>), typeof(Dialog<,>))
            .AddTransient(typeof(IAnsweringDialog<,>), typeof(AnsweringDialog<,>))
            .AddTransient(typeof(IAnsweringDialog<,,>), typeof(AnsweringDialog<,,>))
            .AddTransient<IDialogSession, DialogSession>()
            .AddTransient(typeof(IDialogSession<>), typeof(DialogSession<>))
            .AddTransient(typeof(IDialogRegistration<>), typeof(DialogKey<>))
            .AddTransient(typeof(IDialogRegistration<,>), typeof(DialogKey<,>))
            .AddTransient(typeof(INotice<>), typeof(MessageBoxNotice<>))
            .AddTransient(typeof(IQuestion<,>), typeof(MessageBoxQuestion<,>))
            .AddSingleton<DialogCatalog>()
            .AddTransient<IDialogScope, UnityDialogScope>()
            .AddSingleton(CreateMainWindowHost)
            .AddSingleton(CreateMainWindowService);
    }

    /// <summary>
    /// Registers a dialog by its view model and view.
    /// </summary>
    /// <typeparam name="TViewModel">The view model.</typeparam>
    /// <typeparam name="TView">The view.</typeparam>
    /// <param name="services">The collection to add to.</param>
    /// <returns><paramref name="services"/>, so calls can be chained.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="services"/> is <see langword="null"/>.</exception>
    /// <exception cref="InvalidOperationException">The view model is already registered.</exception>
    public static IServiceCollection AddDialog<TViewModel, TView>(this IServiceCollection services)
        where TViewModel : class, IDialogViewModel
        where TView : class, IDialogView<TViewModel>
    {
        return AddDescriptor(services, new DialogDescriptor<TViewModel, TView>());
    }

    /// <summary>
    /// Registers a dialog whose view model takes an input.
    /// </summary>
    /// <typeparam name="TViewModel">The view model.</typeparam>
    /// <typeparam name="TInput">The input the view model takes.</typeparam>
    /// <typeparam name="TView">The view.</typeparam>
    /// <param name="services">The collection to add to.</param>
    /// <returns><paramref name="services"/>, so calls can be chained.</returns>
    public static IServiceCollection AddDialog<
        [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TViewModel,
        TView, TInput>(this IServiceCollection services)
        where TViewModel : class, IDialogViewModel
        where TView : class, IDialogView<TViewModel>
    {
        return AddDescriptor(services, new DialogDescriptor<TViewModel, TView, TInput>());
    }

    /// <summary>
    /// Registers a dialog whose view is built by <paramref name="createView"/>.
    /// </summary>
    /// <typeparam name="TViewModel">The view model.</typeparam>
    /// <param name="services">The collection to add to.</param>
    /// <param name="createView">Builds the view for one session.</param>
    /// <returns><paramref name="services"/>, so calls can be chained.</returns>
    public static IServiceCollection AddDialog<TViewModel>(
        this IServiceCollection services,
        Func<IServiceProvider, IDialogView<TViewModel>> createView)
        where TViewModel : class, IDialogViewModel
    {
        return AddDescriptor(services, new DeferredViewDialogDescriptor<TViewModel>(createView));
    }

    /// <summary>
    /// Registers an input-taking dialog whose view is built by <paramref name="createView"/>.
    /// </summary>
    /// <typeparam name="TViewModel">The view model.</typeparam>
    /// <typeparam name="TInput">The input the view model takes.</typeparam>
    /// <param name="services">The collection to add to.</param>
    /// <param name="createView">Builds the view for one session.</param>
    /// <returns><paramref name="services"/>, so calls can be chained.</returns>
    public static IServiceCollection AddDialog<
        [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TViewModel, TInput>(
        this IServiceCollection services,
        Func<IServiceProvider, IDialogView<TViewModel>> createView)
        where TViewModel : class, IDialogViewModel
    {
        return AddDescriptor(services,
            new DeferredViewDialogDescriptor<TViewModel, TInput>(createView));
    }

    private static IServiceCollection AddDescriptor(
        IServiceCollection services,
        DialogDescriptor descriptor)
    {
        ArgumentNullException.ThrowIfNull(services);

        // The key falls back to the short name when the assembly-qualified name is null, so two
        // such types with the same name would be treated as duplicates.
        string key = descriptor.ViewModelType.AssemblyQualifiedName ?? descriptor.ViewModelType.Name;

        // Only named descriptor registrations are compared, so a second registration of the same
        // view model throws here instead of silently replacing the first.
        if (services.Any(registration => registration.ServiceType == typeof(DialogDescriptor) && registration.Name == key))
        {
            throw new InvalidOperationException(
                descriptor.ViewModelType.Name + " is already registered as a dialog.");
        }

        // Registering under the key lets the catalog hold every dialog as a separate named
        // singleton of the same service type.
        return services.AddSingleton(descriptor, key);
    }

    private static DialogHost CreateMainWindowHost(IServiceProvider services)
    {
        // The main window's host is built once from the catalog's root registrations and shared by
        // every caller.
        DialogCatalog catalog = (DialogCatalog)services.GetService(typeof(DialogCatalog));

        return new DialogHost(catalog.CreateRootRegistrations());
    }

    private static DialogService CreateMainWindowService(IServiceProvider services)
    {
        // Dependencies come from the provider resolved as a service rather than the one passed in,
        // and each dialog scope is resolved from it on demand.
        IServiceProvider root = (IServiceProvider)services.GetService(typeof(IServiceProvider));
        DialogHost host = (DialogHost)root.GetService(typeof(DialogHost));
        IDialogPresenter presenter = (IDialogPresenter)root.GetService(typeof(IDialogPresenter));

        // The scope factory runs per dialog, so each opened dialog gets a fresh transient scope
        // while host and presenter stay shared.
        return new DialogService(
            () => (IDialogScope)root.GetService(typeof(IDialogScope)),
            host,
            presenter);
    }
}
