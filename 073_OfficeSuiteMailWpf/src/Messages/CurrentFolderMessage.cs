/*
 * Wraps one storage Folder as a message payload, set at construction and read-only to other
 * classes.
 */
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Messages
{
    public class CurrentFolderMessage
    {
        public CurrentFolderMessage(Folder currentFolder)
        {
            this.CurrentFolder = currentFolder;
        }

        public Folder CurrentFolder { get; private set; }
    }
}
