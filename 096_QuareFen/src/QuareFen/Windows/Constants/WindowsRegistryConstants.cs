using QuareFen.Constants;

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

        /// <summary>
        /// The suite's (DraraTor's) product key as the Microsoft Store edition and the unpackaged
        /// desktop edition keep it.
        /// </summary>
        public static readonly ProductRegistryPair DraraTorPairMicrosoftStore = new("DraraTor", $@"{Software}\QuareFenMicrosoftStore\DraraTor");
        public static readonly ProductRegistryPair DraraTorPairUnpacked = new("DraraTor", $@"{Software}\{QuareFenRegistryKeyNameUnpackaged}\DraraTor");

        /// <summary>
        /// The synchroniser's (TelreZo's) product key as its unpackaged desktop edition keeps it.
        /// </summary>
        public static readonly ProductRegistryPair TelreZoPair = new("TelreZo", $@"{Software}\{QuareFenRegistryKeyNameUnpackaged}\TelreZo");
    }
}
