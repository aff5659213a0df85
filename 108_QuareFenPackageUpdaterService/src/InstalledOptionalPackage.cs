namespace QuareFen.PackageUpdater.Service
{
    /// <summary>
    /// Name is what gets compared with supported names.
    /// </summary>
    internal class InstalledOptionalPackage
    {
        public string Name { get; init; }

        /// <summary>
        /// The Package Family Name is used to uniquely identify a package.
        /// </summary>
        public string FamilyName { get; init; }
    }
}
