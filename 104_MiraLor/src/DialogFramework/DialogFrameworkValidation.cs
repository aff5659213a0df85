/*
 * Reports each non-transient registration that reaches a dialog seam, either directly or through a
 * chain of constructor dependencies. FindSingletonsTakingDialogSeams indexes the unnamed
 * registrations by service type. It then either reports each non-transient registration that is
 * itself a seam or hands that registration's implementation to Walk. Walk reads the widest public
 * constructor and unwraps each parameter type. It reports seams, and it recurses into whatever
 * ImplementationOf resolves, carrying the current path and a visited set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using QuareFen.Presentation.Dialogs;
using OfficeSuite.DependencyInjection;

namespace MiraLor.DialogFramework;

/// <summary>
/// Checks the container's registrations before they're used.
/// </summary>
public static class DialogFrameworkValidation
{
    /// <summary>
    /// IsSeam matches a generic type by its definition, so any closing of these interfaces or
    /// framework classes counts as a seam.
    /// </summary>
    private static readonly HashSet<Type> SeamDefinitions = new()
    {
        typeof(IDialog<>),
        typeof(IDialog<,>),
        typeof(IAnsweringDialog<,>),
        typeof(IAnsweringDialog<,,>),
        typeof(IDialogSession),
        typeof(IDialogSession<>),
        typeof(INotice<>),
        typeof(IQuestion<,>),
        typeof(IOpenFilesQuestion<>),
        typeof(IOpenFileQuestion<>),
        typeof(ISaveFileQuestion<>),
        typeof(Dialog<>),
        typeof(Dialog<,>),
        typeof(AnsweringDialog<,>),
        typeof(AnsweringDialog<,,>),
        typeof(DialogSession<>),
        typeof(MessageBoxNotice<>),
        typeof(MessageBoxQuestion<,>)
    };

    /// <summary>
    /// Unwrap strips these to their first type argument, so a seam held as Func&lt;&gt;,
    /// Lazy&lt;&gt;, IEnumerable&lt;&gt; or Owned&lt;&gt; is still found.
    /// </summary>
    private static readonly HashSet<Type> WrapperDefinitions = new()
    {
        typeof(Func<>),
        typeof(Lazy<>),
        typeof(IEnumerable<>),
        typeof(QuareFen.Core.Contracts.Owned<>)
    };

    /// <summary>
    /// Finds every singleton that depends on a dialog seam.
    /// </summary>
    /// <remarks>
    /// A seam is <see cref="IDialogSession"/>, <see cref="IDialogSession{TView}"/>, or a closed
    /// <see cref="IDialog{TView}"/>, <see cref="IAnsweringDialog{TView, TAnswer}"/>,
    /// <see cref="INotice{TNotice}"/>, <see cref="IQuestion{TQuestion, TAnswer}"/> or one
    /// of the file questions. Finding any means the service outlasts its dialog, and which seam
    /// it ends up holding depends on who built it first. The same goes for the type that closes
    /// the seam.
    /// </remarks>
    /// <param name="services">The registered services.</param>
    /// <returns>One message per singleton that depends on a seam; empty when there are none.</returns>
    [RequiresUnreferencedCode(
        "Reads the constructors of every registered type, so it is for tests and startup checks, not for a trimmed application.")]
    [RequiresDynamicCode("Closes the registered open generic types it meets.")]
    public static IReadOnlyList<string> FindSingletonsTakingDialogSeams(IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        IServiceDescriptor[] descriptors = services.ToArray();
        Dictionary<Type, IServiceDescriptor> defaults = new();

        // Named registrations, such as the dialog descriptors, are left out of the lookup; when a
        // service type repeats, the later registration overwrites the earlier one.
        foreach (IServiceDescriptor descriptor in descriptors.Where(candidate => candidate.Name == null))
        {
            defaults[descriptor.ServiceType] = descriptor;
        }

        List<string> findings = new();

        foreach (IServiceDescriptor descriptor in descriptors)
        {
            // Transient registrations are not roots here, but they are still followed when a root
            // depends on them.
            if (descriptor.Lifetime == RegistrationLifetime.Transient)
            {
                continue;
            }

            // Registrations without an implementation type fall back to the service type, whose
            // constructors are read instead.
            Type implementation = descriptor.ImplementationType ?? descriptor.ServiceType;

            // Registering the seam is itself the leak.
            if (IsSeam(descriptor.ServiceType) || IsSeam(implementation))
            {
                findings.Add(Describe(implementation)
                    + " is registered as a " + descriptor.Lifetime
                    + " of the dialog seam " + Describe(descriptor.ServiceType) + ".");
                continue;
            }

            // The path starts with the root so findings can name it; the visited set is per root
            // and stops cycles.
            Walk(implementation, [implementation], new HashSet<Type> { implementation }, defaults, findings);
        }

        return findings;
    }

    [RequiresUnreferencedCode(
        "Reads the constructors of every registered type.")]
    [RequiresDynamicCode("Closes the registered open generic types it meets.")]
    private static void Walk(
        Type type,
        List<Type> path,
        HashSet<Type> visited,
        Dictionary<Type, IServiceDescriptor> defaults,
        List<string> findings)
    {
        // Only public constructors are read, so interfaces and abstract types without public
        // constructors end the walk here.
        ConstructorInfo constructor = type.GetConstructors()
            .OrderByDescending(candidate => candidate.GetParameters().Length)
            .FirstOrDefault();

        if (constructor == null)
        {
            return;
        }

        foreach (ParameterInfo parameter in constructor.GetParameters())
        {
            Type dependency = Unwrap(parameter.ParameterType);

            if (IsSeam(dependency))
            {
                // Example: path [A, B] gives "A is a singleton and takes IDialog<X> through B, so
                // ...".
                bool viaOthers = path.Count > 1;

                findings.Add(Describe(path[0]) + " is a singleton and takes "
                    + Describe(dependency)
                    + (viaOthers
                        ? " through " + string.Join(" -> ", path.Skip(1).Select(Describe))
                        : string.Empty)
                    + ", so the first dialog to build it keeps the seam.");
                continue;
            }

            Type next = ImplementationOf(dependency, defaults, out bool fromSingletonRegistration);

            // Dependencies backed by non-transient registrations are not entered, because the
            // outer loop walks them as roots of their own.
            if (next == null || fromSingletonRegistration)
            {
                continue;
            }

            // The path grows before the recursion and shrinks after it, so it always holds the
            // current chain. The visited set is never undone, so a type reached twice under one
            // root is walked once.
            if (visited.Add(next))
            {
                path.Add(next);
                Walk(next, path, visited, defaults, findings);
                path.RemoveAt(path.Count - 1);
            }
        }
    }

    [RequiresUnreferencedCode("Closes the registered open generic types it meets.")]
    [RequiresDynamicCode("Closes the registered open generic types it meets.")]
    private static Type ImplementationOf(
        Type dependency,
        Dictionary<Type, IServiceDescriptor> defaults,
        out bool isSingleton)
    {
        isSingleton = false;
        IServiceDescriptor descriptor = null;

        // An exact match is tried first. A closed generic then falls back to its open definition,
        // which is used only when the registered implementation is itself open.
        if (!defaults.TryGetValue(dependency, out descriptor)
            && dependency.IsGenericType
            && defaults.TryGetValue(dependency.GetGenericTypeDefinition(), out descriptor)
            && (descriptor.ImplementationType ?? descriptor.ServiceType).IsGenericTypeDefinition)
        {
            // IView<ViewModel> resolves by closing the registration with its arguments.
            isSingleton = descriptor.Lifetime != RegistrationLifetime.Transient;

            try
            {
                return (descriptor.ImplementationType ?? descriptor.ServiceType)
                    .MakeGenericType(dependency.GetGenericArguments());
            }
            catch (ArgumentException)
            {
                // Type arguments that break the implementation's constraints make MakeGenericType
                // throw, and the dependency then counts as unresolved.
                return null;
            }
        }

        // This is reached on an exact match, and also when the definition was found but its
        // implementation is already closed; that implementation is returned unchanged.
        if (descriptor != null)
        {
            isSingleton = descriptor.Lifetime != RegistrationLifetime.Transient;
            return descriptor.ImplementationType ?? descriptor.ServiceType;
        }

        // Container-built services resolve without a registration, and their own
        // dependencies still need checking. The framework's own types do not.
        bool buildable = dependency is
        {
            // An unregistered concrete class outside System namespaces is walked as its own
            // implementation, and the global namespace counts as outside. An unregistered
            // interface, or a class such as StringBuilder, returns null.
            IsClass: true,
            IsAbstract: false
        } && (dependency.Namespace == null
            || dependency.Namespace.StartsWith("System", StringComparison.Ordinal) == false);

        return buildable ? dependency : null;
    }

    private static Type Unwrap(Type type)
    {
        // Unwrapping recurses, so Lazy<INotice<X>>[] reduces to INotice<X>.
        if (type.IsArray)
        {
            return Unwrap(type.GetElementType());
        }

        if (type.IsGenericType && WrapperDefinitions.Contains(type.GetGenericTypeDefinition()))
        {
            return Unwrap(type.GetGenericArguments()[0]);
        }

        return type;
    }

    private static bool IsSeam(Type type)
    {
        // GetGenericTypeDefinition returns an open definition unchanged, so a registration of the
        // open seam itself also matches.
        return type == typeof(IDialogSession)
            || type == typeof(DialogSession)
            || (type.IsGenericType && SeamDefinitions.Contains(type.GetGenericTypeDefinition()));
    }

    private static string Describe(Type type)
    {
        if (!type.IsGenericType)
        {
            return type.Name;
        }

        string name = type.Name;
        // Cuts the arity suffix and renders arguments recursively, so Dictionary`2 of string and
        // List<int> becomes Dictionary<String, List<Int32>>.
        string baseName = name[..name.IndexOf('`', StringComparison.Ordinal)];

        return baseName + "<" + string.Join(", ", type.GetGenericArguments().Select(Describe)) + ">";
    }
}
