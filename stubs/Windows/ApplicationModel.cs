// Stand-in for the Windows Runtime's package and app-data API (Windows.ApplicationModel, Windows.Storage,
// Windows.Foundation): the operating system's package manager is not rebuilt. The process runs as an
// unpackaged app, so, as on Windows for a process without package identity, Package.Current and
// ApplicationData.Current throw InvalidOperationException.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public interface IAsyncOperation<TResult>
    {
    }

    /// <summary>
    /// An operation of this stand-in: the task that gives its result.
    /// </summary>
    internal sealed class TaskAsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        public TaskAsyncOperation(Task<TResult> task) => Task = task;

        public Task<TResult> Task { get; }
    }

    public interface IAsyncAction
    {
    }

    /// <summary>
    /// An action of this stand-in: the task that runs it.
    /// </summary>
    internal sealed class TaskAsyncAction : IAsyncAction
    {
        public TaskAsyncAction(Task task) => Task = task;

        public Task Task { get; }
    }

    public delegate void AsyncOperationProgressHandler<TResult, TProgress>(
        IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, TProgress progressInfo);

    public interface IAsyncOperationWithProgress<TResult, TProgress>
    {
        AsyncOperationProgressHandler<TResult, TProgress> Progress { get; set; }

        void Cancel();
    }

    /// <summary>
    /// An operation with progress of this stand-in: the task that gives its result; it reports no progress and runs to its end.
    /// </summary>
    internal sealed class TaskAsyncOperationWithProgress<TResult, TProgress> : IAsyncOperationWithProgress<TResult, TProgress>
    {
        private readonly Func<global::System.Threading.CancellationToken, IProgress<TProgress>, Task<TResult>> mTaskProvider;

        public TaskAsyncOperationWithProgress(Task<TResult> task) => Task = task;

        public TaskAsyncOperationWithProgress(Func<global::System.Threading.CancellationToken, IProgress<TProgress>, Task<TResult>> taskProvider) => mTaskProvider = taskProvider;

        public Task<TResult> Task { get; }

        /// <summary>The task, started with the caller's token and progress where a provider gives it.</summary>
        public Task<TResult> Start(global::System.Threading.CancellationToken cancellationToken, IProgress<TProgress> progress) =>
            mTaskProvider != null ? mTaskProvider(cancellationToken, progress) : Task;

        public AsyncOperationProgressHandler<TResult, TProgress> Progress { get; set; }

        public void Cancel()
        {
        }
    }
}

namespace System
{
    using global::Windows.Foundation;

    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) =>
            ((TaskAsyncOperation<TResult>)source).Task;

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) =>
            source.AsTask().GetAwaiter();

        public static IAsyncAction AsAsyncAction(this Task source) => new TaskAsyncAction(source);

        public static Task AsTask(this IAsyncAction source, System.Threading.CancellationToken cancellationToken) =>
            ((TaskAsyncAction)source).Task;

        public static TaskAwaiter GetAwaiter(this IAsyncAction source) => ((TaskAsyncAction)source).Task.GetAwaiter();

        public static Task<TResult> AsTask<TResult, TProgress>(
            this IAsyncOperationWithProgress<TResult, TProgress> source, System.Threading.CancellationToken cancellationToken) =>
            ((TaskAsyncOperationWithProgress<TResult, TProgress>)source).Start(cancellationToken, null);

        public static Task<TResult> AsTask<TResult, TProgress>(
            this IAsyncOperationWithProgress<TResult, TProgress> source, System.Threading.CancellationToken cancellationToken, IProgress<TProgress> progress) =>
            ((TaskAsyncOperationWithProgress<TResult, TProgress>)source).Start(cancellationToken, progress);
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    using global::Windows.Foundation;

    public static class AsyncInfo
    {
        /// <summary>An operation whose task the provider starts when the caller awaits it, with the caller's token and progress.</summary>
        public static IAsyncOperationWithProgress<TResult, TProgress> Run<TResult, TProgress>(
            Func<System.Threading.CancellationToken, IProgress<TProgress>, Task<TResult>> taskProvider) =>
            new TaskAsyncOperationWithProgress<TResult, TProgress>(taskProvider);
    }
}

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object>
    {
    }
}

namespace Windows.Foundation.Metadata
{
    public static class ApiInformation
    {
        /// <summary>
        /// True for a Windows Runtime type that this API holds.
        /// </summary>
        public static bool IsTypePresent(string typeName) => typeof(ApiInformation).Assembly.GetType(typeName) != null;

        /// <summary>
        /// True for a method of a Windows Runtime type that this API holds.
        /// </summary>
        public static bool IsMethodPresent(string typeName, string methodName) =>
            typeof(ApiInformation).Assembly.GetType(typeName)?.GetMethod(methodName) != null;
    }
}

namespace Windows.System
{
    public enum ProcessorArchitecture
    {
        X86 = 0,
        Arm = 5,
        X64 = 9,
        Neutral = 11,
        Arm64 = 12,
        X86OnArm64 = 14,
        Unknown = 65535,
    }

    /// <summary>
    /// Opens a URI with the program that the system associates with its scheme.
    /// </summary>
    public static class Launcher
    {
        public static Windows.Foundation.IAsyncOperation<bool> LaunchUriAsync(Uri uri) =>
            new Windows.Foundation.TaskAsyncOperation<bool>(Task.Run(() =>
            {
                using (global::System.Diagnostics.Process.Start(new global::System.Diagnostics.ProcessStartInfo(uri.ToString()) { UseShellExecute = true }))
                {
                    return true;
                }
            }));

        /// <summary>
        /// Whether a package can take the URI: as no package is installed here, the named one never is.
        /// </summary>
        public static Windows.Foundation.IAsyncOperation<LaunchQuerySupportStatus> QueryUriSupportAsync(Uri uri, LaunchQuerySupportType launchQuerySupportType, string packageFamilyName) =>
            new Windows.Foundation.TaskAsyncOperation<LaunchQuerySupportStatus>(Task.FromResult(LaunchQuerySupportStatus.AppNotInstalled));
    }
}

namespace Windows.ApplicationModel.Core
{
    public sealed class AppListEntry
    {
        private AppListEntry()
        {
        }

        public string AppUserModelId { get; }

        public Windows.Foundation.IAsyncOperation<bool> LaunchAsync() => throw new NotSupportedException("No package is installed.");
    }
}

namespace Windows.ApplicationModel
{
    using Windows.ApplicationModel.Core;
    using global::Windows.Foundation;
    using Windows.System;

    public enum PackageSignatureKind
    {
        None,
        Developer,
        Enterprise,
        Store,
        System,
    }

    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }

    public enum StartupTaskState
    {
        Disabled,
        DisabledByUser,
        Enabled,
        DisabledByPolicy,
        EnabledByPolicy,
    }

    /// <summary>
    /// A start-up task of the package's manifest; the process has no package, so no task is handed out.
    /// </summary>
    public sealed class StartupTask
    {
        private StartupTask()
        {
        }

        public StartupTaskState State { get; }

        public static IAsyncOperation<StartupTask> GetAsync(string taskId) => throw new InvalidOperationException("The process has no package identity.");

        public IAsyncOperation<StartupTaskState> RequestEnableAsync() => throw new NotSupportedException("No package is installed.");

        public void Disable() => throw new NotSupportedException("No package is installed.");
    }

    /// <summary>
    /// A package; none is installed for this process, so no instance is handed out.
    /// </summary>
    public sealed class Package
    {
        private Package()
        {
        }

        public static Package Current => throw new InvalidOperationException("The process has no package identity.");

        public IReadOnlyList<Package> Dependencies { get; } = new Package[0];
        public string Description { get; }
        public string DisplayName { get; }
        public PackageId Id { get; }
        public DateTimeOffset InstalledDate { get; }
        public string InstalledPath { get; }
        public Windows.Storage.StorageFolder InstalledLocation { get; }
        public bool IsBundle { get; }
        public bool IsDevelopmentMode { get; }
        public bool IsFramework { get; }
        public bool IsOptional { get; }
        public bool IsResourcePackage { get; }
        public Uri Logo { get; }
        public string PublisherDisplayName { get; }
        public PackageSignatureKind SignatureKind { get; }
        public PackageStatus Status { get; }

        public AppInstallerInfo GetAppInstallerInfo() => null;

        public IAsyncOperation<IReadOnlyList<AppListEntry>> GetAppListEntriesAsync() => throw new NotSupportedException("No package is installed.");
    }

    public sealed class PackageId
    {
        private PackageId()
        {
        }

        public ProcessorArchitecture Architecture { get; }
        public string FamilyName { get; }
        public string FullName { get; }
        public string Name { get; }
        public string Publisher { get; }
        public string PublisherId { get; }
        public string ResourceId { get; }
        public PackageVersion Version { get; }
    }

    public sealed class PackageStatus
    {
        private PackageStatus()
        {
        }

        public bool DataOffline { get; }
        public bool DependencyIssue { get; }
        public bool DeploymentInProgress { get; }
        public bool Disabled { get; }
        public bool IsPartiallyStaged { get; }
        public bool LicenseIssue { get; }
        public bool Modified { get; }
        public bool NeedsRemediation { get; }
        public bool NotAvailable { get; }
        public bool PackageOffline { get; }
        public bool Servicing { get; }
        public bool Tampered { get; }
    }

    public sealed class AppInstallerInfo
    {
        private AppInstallerInfo()
        {
        }

        public Uri Uri { get; }
    }
}

namespace Windows.Storage
{
    using Windows.Foundation.Collections;

    /// <summary>
    /// The app data of a package; this process has none, so no instance is handed out.
    /// </summary>
    public sealed class ApplicationData
    {
        private ApplicationData()
        {
        }

        public static ApplicationData Current => throw new InvalidOperationException("The process has no package identity.");

        public StorageFolder LocalCacheFolder { get; }
        public StorageFolder LocalFolder { get; }
        public ApplicationDataContainer LocalSettings { get; }
        public StorageFolder RoamingFolder { get; }
        public ApplicationDataContainer RoamingSettings { get; }
        public StorageFolder SharedLocalFolder { get; }
        public StorageFolder TemporaryFolder { get; }
        public uint Version { get; }

        public StorageFolder GetPublisherCacheFolder(string folderName) => throw new InvalidOperationException("The process has no package identity.");
    }

    public sealed class StorageFolder
    {
        private StorageFolder()
        {
        }

        public string DisplayName { get; }
        public string Name { get; }
        public string Path { get; }
    }

    public sealed class ApplicationDataContainer
    {
        private ApplicationDataContainer()
        {
        }

        public string Name { get; }
        public IPropertySet Values { get; }
    }
}
