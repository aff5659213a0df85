using Microsoft.Exchange.WebServices.Data;

namespace OfficeSuite.Organizer.Exchange.Helpers
{
    internal static class FolderExtensions
    {
        /// <summary>
        /// The folder's path in the mailbox, as the path property of the folder property sets loads it; a folder loaded
        /// without it goes by its display name.
        /// </summary>
        public static string GetRemotePath(this Folder folder)
        {
            return folder.TryGetProperty(FolderSchema.RemotePathPropertyDefinition, out string path) && !string.IsNullOrEmpty(path) ? path : folder.DisplayName;
        }
    }
}
