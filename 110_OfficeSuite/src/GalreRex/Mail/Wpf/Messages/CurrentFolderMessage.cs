/*
 * Carries one Folder, fixed in the constructor; the property's setter is private, so callers
 * cannot replace it.
 */
using GalreRex.Mail.Storage.Entities;

namespace GalreRex.Mail.Wpf.Messages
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
