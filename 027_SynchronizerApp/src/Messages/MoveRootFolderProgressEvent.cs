/*
 * Progress event holding completed and total file counts as given; nothing checks that completed
 * stays within total or that total is nonzero.
 */
namespace SynchronizerApp.Messages
{
    public class MoveRootFolderProgressEvent
    {
        public MoveRootFolderProgressEvent(int completedFiles, int totalFiles)
        {
            CompletedFiles = completedFiles;
            TotalFiles = totalFiles;
        }

        public int CompletedFiles { get; }

        public int TotalFiles { get; }
    }
}
