using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core.Interfaces
{
    /// <summary>
    /// Adds mail folder attributes to the shared organizer folder structure, so special folder
    /// changes such as Sent are guarded once per account.
    /// </summary>
    public interface IMailFolderStructure : OfficeSuite.Organizer.Core.Interfaces.IFolderStructure
    {
        /// <summary>
        /// Sets the folder attributes with special folder checks.
        /// Used to ensure a folder is changed to a special folder only once per account. Unless it was manually (unofficially) changed back/reset to a Default user folder type.
        /// i.e.: Used to prevent a Sent Folder from being changed over and over e.g. Sent, Sent Archive, Sent 2, Sent 3..
        /// </summary>
        /// <param name="cacheFolder">The cache folder.</param>
        /// <param name="newAttributes">The new attributes.</param>
        void SetFolderAttributesWithSpecialFolderCheck(OfficeSuite.Mail.Storage.Entities.Folder cacheFolder, MailFolderAttributes newAttributes);
    }
}
