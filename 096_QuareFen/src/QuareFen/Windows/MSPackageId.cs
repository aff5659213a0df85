using Windows.ApplicationModel;
using Windows.System;
using System;

namespace QuareFen.Windows
{
    /// <summary>
    /// Caches each PackageId property after first use; a failed read is thrown again on each access
    /// rather than cached as a value.
    /// </summary>
    public sealed class MSPackageId
    {
        private readonly Lazy<ProcessorArchitecture> architectureLazy;
        private readonly Lazy<string> familyNameLazy;
        private readonly Lazy<string> fullNameLazy;
        private readonly Lazy<string> nameLazy;
        private readonly Lazy<string> publisherLazy;
        private readonly Lazy<string> publisherIdLazy;
        private readonly Lazy<string> resourceIdLazy;
        private readonly Lazy<PackageVersion> versionLazy;

        /// <summary>
        /// Gets the processor architecture that the app is targeting.
        /// </summary>
        public ProcessorArchitecture Architecture => architectureLazy.Value;

        /// <summary>
        /// Gets the Family Name for the Package.
        /// </summary>
        public string FamilyName => familyNameLazy.Value;

        /// <summary>
        /// Gets the Full Name of the current Package.
        /// </summary>
        public string FullName => fullNameLazy.Value;

        /// <summary>
        /// Gets the name of the package.
        /// </summary>
        public string Name => nameLazy.Value;

        /// <summary>
        /// Gets the Publisher for the Package.
        /// </summary>
        public string Publisher => publisherLazy.Value;

        /// <summary>
        /// Gets the unique identifier of the publisher.
        /// </summary>
        public string PublisherId => publisherIdLazy.Value;

        /// <summary>
        /// Gets the ResourceId.
        /// </summary>
        public string ResourceId => resourceIdLazy.Value;

        /// <summary>
        /// Gets the app package version.
        /// </summary>
        public PackageVersion Version => versionLazy.Value;

        /// <summary>
        /// Internal so that instances come only from MSPackage, which supplies the PackageId of the
        /// package it wraps.
        /// </summary>
        internal MSPackageId(global::Windows.ApplicationModel.PackageId snapshot)
        {
            architectureLazy = new Lazy<ProcessorArchitecture>(() => snapshot.Architecture);
            familyNameLazy = new Lazy<string>(() => snapshot.FamilyName);
            fullNameLazy = new Lazy<string>(() => snapshot.FullName);
            nameLazy = new Lazy<string>(() => snapshot.Name);
            publisherLazy = new Lazy<string>(() => snapshot.Publisher);
            publisherIdLazy = new Lazy<string>(() => snapshot.PublisherId);
            resourceIdLazy = new Lazy<string>(() => snapshot.ResourceId);
            versionLazy = new Lazy<PackageVersion>(() => snapshot.Version);
        }
    }
}
