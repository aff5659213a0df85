/*
 * Keys for looking up localized message texts and titles; the constant names differ from the key
 * strings, so match resources by value.
 */
namespace SynchronizerApp.ViewModels
{
    public static class LocalizationKeys
    {
        public const string SyncFolderCorruptedMessage = "OSS_SyncFolderCorruptedMessage";
        public const string SyncFolderCorruptedTitle = "OSS_SyncFolderCorruptedTitle";
        public const string SyncFolderOpenFailed = "OSS_SyncFolderOpenFailed";
        public const string MessageTitle = "OSS_MessageBoxTitle";
        /// <summary>
        /// Unlike the other keys here, this one starts with OSM_ rather than OSS_.
        /// </summary>
        public const string GenericErrorMessage = "OSM_GenericErrorMessage";
        public const string NoAccessToRootFolderQuestion = "OSS_NoAccessToRootFolderQuestion";
        public const string MissingRootFolderQuestion = "OSS_MissingRootFolderQuestion";
    }
}
