/*
 * Command requesting a folder tree sync; it carries only whether that sync may be cancelled, fixed
 * at construction.
 */
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Commands
{
    public class SyncFolderTreeCommand : ICommand
    {
        public SyncFolderTreeCommand(bool canBeCancelled)
            : base()
        {
            CanBeCancelled = canBeCancelled;
        }

        public bool CanBeCancelled { get; }
    }
}
