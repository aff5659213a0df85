using Windows.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QuareFen.Windows
{
    /// <summary>
    /// Wraps a WinRT Package and reads each property the first time it is used, then keeps that
    /// value for later calls.
    /// </summary>
    public class MSPackage : Core.Contracts.Interfaces.IWarmupParticipant
    {
        /// <summary>
        /// Package.Current throws when the process has no package identity; through Lazy, that
        /// exception comes back on every access to Current.
        /// </summary>
        private static readonly Lazy<MSPackage> instance = new Lazy<MSPackage>(() => new MSPackage(Package.Current), LazyThreadSafetyMode.ExecutionAndPublication);

        private readonly Package snapshot;
        private readonly Lazy<IReadOnlyList<MSPackage>> dependenciesLazy;
        private readonly Lazy<string> descriptionLazy;
        private readonly Lazy<string> displayNameLazy;
        private readonly Lazy<MSPackageId> idLazy;
        private readonly Lazy<DateTimeOffset> installedDateLazy;
        private readonly Lazy<string> installedPathLazy;
        private readonly Lazy<bool> isBundleLazy;
        private readonly Lazy<bool> isDevelopmentModeLazy;
        private readonly Lazy<bool> isFrameworkLazy;
        private readonly Lazy<bool> isOptionalLazy;
        private readonly Lazy<bool> isResourcePackageLazy;
        private readonly Lazy<Uri> logoLazy;
        private readonly Lazy<string> publisherDisplayNameLazy;
        private readonly Lazy<PackageSignatureKind> signatureKindLazy;
        private readonly Lazy<MSPackageStatus> statusLazy;

        /// <summary>
        /// Gets the current app's <see cref="MSPackage" /> value.
        /// </summary>
        public static MSPackage Current => instance.Value;

        /// <summary>
        /// Catches any exception from Current, so callers without package identity get false
        /// instead of an exception.
        /// </summary>
        public static bool TryGetCurrent(out MSPackage package)
        {
            try
            {
                package = Current;
                return true;
            }
            catch
            {
                package = null;
                return false;
            }
        }

        public IReadOnlyList<MSPackage> Dependencies => dependenciesLazy.Value;

        public string Description => descriptionLazy.Value;

        public string DisplayName => displayNameLazy.Value;

        public MSPackageId Id => idLazy.Value;

        public DateTimeOffset InstalledDate => installedDateLazy.Value;

        public string InstalledPath => installedPathLazy.Value;

        public bool IsBundle => isBundleLazy.Value;

        public bool IsDevelopmentMode => isDevelopmentModeLazy.Value;

        public bool IsFramework => isFrameworkLazy.Value;

        public bool IsOptional => isOptionalLazy.Value;

        public bool IsResourcePackage => isResourcePackageLazy.Value;

        public Uri Logo => logoLazy.Value;

        public string PublisherDisplayName => publisherDisplayNameLazy.Value;

        public PackageSignatureKind SignatureKind => signatureKindLazy.Value;

        public MSPackageStatus Status => statusLazy.Value;

        private MSPackage(Package snapshot)
        {
            this.snapshot = snapshot;

            dependenciesLazy = new Lazy<IReadOnlyList<MSPackage>>(() =>
            {
                // Each dependency gets its own wrapper with its own caches; an empty list is
                // returned without running Select.
                return snapshot.Dependencies.Count is not 0 ? [.. snapshot.Dependencies.Select(dependency => new MSPackage(dependency))] : [];
            });
            descriptionLazy = new Lazy<string>(() => snapshot.Description);
            displayNameLazy = new Lazy<string>(() => snapshot.DisplayName);
            idLazy = new Lazy<MSPackageId>(() => new MSPackageId(snapshot.Id));
            installedDateLazy = new Lazy<DateTimeOffset>(() => snapshot.InstalledDate);
            installedPathLazy = new Lazy<string>(() => snapshot.InstalledPath);
            isBundleLazy = new Lazy<bool>(() => snapshot.IsBundle);
            isDevelopmentModeLazy = new Lazy<bool>(() => snapshot.IsDevelopmentMode);
            isFrameworkLazy = new Lazy<bool>(() => snapshot.IsFramework);
            isOptionalLazy = new Lazy<bool>(() => snapshot.IsOptional);
            isResourcePackageLazy = new Lazy<bool>(() => snapshot.IsResourcePackage);
            logoLazy = new Lazy<Uri>(() => snapshot.Logo);
            publisherDisplayNameLazy = new Lazy<string>(() => snapshot.PublisherDisplayName);
            signatureKindLazy = new Lazy<PackageSignatureKind>(() => snapshot.SignatureKind);
            statusLazy = new Lazy<MSPackageStatus>(() => new MSPackageStatus(snapshot.Status));
        }

        /// <summary>
        /// Returns an object that you can use to get info about the app installer that installed the app.
        /// </summary>
        /// <returns>An object that you can use to get info about the app installer that installed the app.</returns>
        public AppInstallerInfo GetAppInstallerInfo() => snapshot.GetAppInstallerInfo();

        /// <summary>
        /// Asynchronously retrieves all of the app list entries registered for an app class that is part of the calling package. An app list entry is the unique identifier for an app list entry in an installed app (.appinstaller or .appx).
        /// </summary>
        /// <returns>Returns a reference to an object representing the asynchronous operation. Upon successful completion, the list of app list entries registered for an app class that is part of the calling package is returned.</returns>
        public global::Windows.Foundation.IAsyncOperation<IReadOnlyList<global::Windows.ApplicationModel.Core.AppListEntry>> GetAppListEntriesAsync() => snapshot.GetAppListEntriesAsync();

        /// <summary>
        /// Reads these values early so that later callers get cached results instead of making
        /// WinRT calls. It throws when the process has no package.
        /// </summary>
        public static void Warmup()
        {
            _ = Current.Id.PublisherId;
            _ = Current.InstalledDate;
            _ = Current.Id.Name;
            _ = Current.Id.FamilyName;
            _ = Current.Id.Version;
            _ = Current.Id.FullName;
            _ = Current.Id.Publisher;
        }
    }
}
