/*
 * Recovery-list entry whose recovery opens its stored full path through the main window's
 * OpenOrRecoverLocalFile, passing true.
 */
using MiraLor.Controls.RecoveryFiles;
using System.Threading.Tasks;

namespace MiraLor
{
    public class LocalRecoverFilesItem : RecoveryFileItem
    {
        public LocalRecoverFilesItem(string name, string fullPath, string lastAccessDate) : base(name, fullPath, lastAccessDate)
        {
        }

        public override async Task RecoverFile()
        {
            // When the main window is not an MSWindow, recovery silently does nothing.
            if (EldaNix.Current.MainWindow is MSWindow application)
            {
                await application.OpenOrRecoverLocalFile(FullPath, true);
            }
        }
    }
}
