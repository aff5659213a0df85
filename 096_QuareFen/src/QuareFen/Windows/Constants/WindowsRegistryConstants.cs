namespace QuareFen.Windows.Constants
{
    public class WindowsRegistryConstants
    {
        public const string Software = "Software";
        /// <summary>
        /// One registry key name per install type: unpackaged, packaged and sideloaded.
        /// </summary>
        public const string QuareFenRegistryKeyNameUnpackaged = "QuareFen";
        public const string QuareFenRegistryKeyNamePackaged = "QuareFenUwp";
        public const string QuareFenRegistryKeyNameSideLoaded = "QuarefenSideLoading";
        /// <summary>
        /// Value name, not a key; used alongside the install-specific key.
        /// </summary>
        public const string UpdateChannelKeyName = "UpdateChannel";
    }
}
