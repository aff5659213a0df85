/*
 * Marks a command that targets one folder, identified by a ulong id.
 */
namespace OfficeSuite.Organizer.Core.Sync.Commands
{
    public interface IFolderCommand : ICommand
    {
        ulong FolderId { get; }
    }
}
