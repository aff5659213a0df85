/*
 * Message carrying a read-only collection of deleted-file strings, stored as given.
 */
namespace Synchronizer.Core.Messages
{
    using System.Collections.Generic;

    public class DeletedFilesEvent
    {
        public DeletedFilesEvent(IReadOnlyCollection<string> deletedFiles)
        {
            this.DeletedFiles = deletedFiles;
        }

        public IReadOnlyCollection<string> DeletedFiles { get; }
    }
}
