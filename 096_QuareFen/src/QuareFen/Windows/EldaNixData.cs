/*
 * Wraps the current app's WinRT ApplicationData in lazily read snapshots. One process-wide
 * instance holds a Lazy for each folder, each settings container and the version. Every folder or
 * container is wrapped in turn, so its name, path or values are read from WinRT only on first
 * access and are then kept. A folder or container that ApplicationData returns as null shows up as
 * a null property. Warmup touches the local cache folder's path so these first-access costs are
 * paid early.
 */
using System;
using System.Threading;
using QuareFen.Core.Contracts.Interfaces;
using Windows.Storage;

namespace QuareFen.Windows
{
    public class EldaNixData : IWarmupParticipant
    {
        /// <summary>
        /// ExecutionAndPublication makes concurrent first readers share one instance.
        /// ApplicationData.Current is read only when Current is first used, not when the type
        /// loads.
        /// </summary>
        static readonly Lazy<EldaNixData> instance = new Lazy<EldaNixData>(static () => new EldaNixData(ApplicationData.Current), LazyThreadSafetyMode.ExecutionAndPublication);

        readonly Lazy<MSStorageFolder> localCacheFolderLazy;
        readonly Lazy<MSStorageFolder> localFolderLazy;
        readonly Lazy<EldaNixDataContainer> localSettingsLazy;
        readonly Lazy<MSStorageFolder> roamingFolderLazy;
        readonly Lazy<EldaNixDataContainer> roamingSettingsLazy;
        readonly Lazy<MSStorageFolder> sharedLocalFolderLazy;
        readonly Lazy<MSStorageFolder> temporaryFolderLazy;
        readonly Lazy<uint> versionLazy;

        /// <summary>
        /// The null-conditional skips Path when there is no local cache folder, and the value that
        /// is read is discarded.
        /// </summary>
        public static void Warmup() => _ = Current.LocalCacheFolder?.Path;

        public static EldaNixData Current => instance.Value;

        EldaNixData(ApplicationData snapshot)
        {
            if (snapshot == null)
            {
                throw new ArgumentNullException(nameof(snapshot));
            }

            // Each WinRT getter is null-checked inside its Lazy, so a missing folder is detected
            // on first access and then cached as null.
            localCacheFolderLazy = new Lazy<MSStorageFolder>(() => snapshot.LocalCacheFolder != null ? new MSStorageFolder(snapshot.LocalCacheFolder) : null);
            localFolderLazy = new Lazy<MSStorageFolder>(() => snapshot.LocalFolder != null ? new MSStorageFolder(snapshot.LocalFolder) : null);
            localSettingsLazy = new Lazy<EldaNixDataContainer>(() => snapshot.LocalSettings != null ? new EldaNixDataContainer(snapshot.LocalSettings) : null);
            temporaryFolderLazy = new Lazy<MSStorageFolder>(() => snapshot.TemporaryFolder != null ? new MSStorageFolder(snapshot.TemporaryFolder) : null);
            roamingFolderLazy = new Lazy<MSStorageFolder>(() => snapshot.RoamingFolder != null ? new MSStorageFolder(snapshot.RoamingFolder) : null);
            roamingSettingsLazy = new Lazy<EldaNixDataContainer>(() => snapshot.RoamingSettings != null ? new EldaNixDataContainer(snapshot.RoamingSettings) : null);
            sharedLocalFolderLazy = new Lazy<MSStorageFolder>(() => snapshot.SharedLocalFolder != null ? new MSStorageFolder(snapshot.SharedLocalFolder) : null);
            // The version is read once and kept, so later changes to the app data version are not
            // seen through this instance.
            versionLazy = new Lazy<uint>(() => snapshot.Version);
        }

        public MSStorageFolder LocalCacheFolder => localCacheFolderLazy.Value;

        public MSStorageFolder LocalFolder => localFolderLazy.Value;

        public EldaNixDataContainer LocalSettings => localSettingsLazy.Value;

        public MSStorageFolder RoamingFolder => roamingFolderLazy.Value;

        public EldaNixDataContainer RoamingSettings => roamingSettingsLazy.Value;

        public MSStorageFolder SharedLocalFolder => sharedLocalFolderLazy.Value;

        public MSStorageFolder TemporaryFolder => temporaryFolderLazy.Value;

        public uint Version => versionLazy.Value;

        /// <summary>
        /// Unlike the other members this one is not cached. Every call reads
        /// ApplicationData.Current again and wraps a new folder, and the folder name is passed
        /// through as given.
        /// </summary>
        public MSStorageFolder GetPublisherCacheFolder(string folderName) =>
            new MSStorageFolder(ApplicationData.Current.GetPublisherCacheFolder(folderName));
    }

    public sealed class MSStorageFolder
    {
        readonly Lazy<string> displayNameLazy;
        readonly Lazy<string> nameLazy;
        readonly Lazy<string> pathLazy;

        public string DisplayName => displayNameLazy.Value;

        public string Name => nameLazy.Value;

        public string Path => pathLazy.Value;

        /// <summary>
        /// Null checks happen in EldaNixData. A null snapshot passed here would only fail when one
        /// of the properties is first read.
        /// </summary>
        public MSStorageFolder(StorageFolder snapshot)
        {
            displayNameLazy = new Lazy<string>(() => snapshot.DisplayName);
            nameLazy = new Lazy<string>(() => snapshot.Name);
            pathLazy = new Lazy<string>(() => snapshot.Path);
        }
    }

    public sealed class EldaNixDataContainer
    {
        readonly Lazy<string> nameLazy;
        readonly Lazy<global::Windows.Foundation.Collections.IPropertySet> valuesLazy;

        public string Name => nameLazy.Value;

        public global::Windows.Foundation.Collections.IPropertySet Values => valuesLazy.Value;

        /// <summary>
        /// Values captures the IPropertySet returned on first read, and every later read returns
        /// that same object.
        /// </summary>
        public EldaNixDataContainer(ApplicationDataContainer snapshot)
        {
            nameLazy = new Lazy<string>(() => snapshot.Name);
            valuesLazy = new Lazy<global::Windows.Foundation.Collections.IPropertySet>(() => snapshot.Values);
        }
    }
}
