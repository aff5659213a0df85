/*
 * Message recording a directory rename as its old and new paths.
 */
namespace Synchronizer.Core.Messages
{
    public class DirectoryRenamedEvent
    {
        public DirectoryRenamedEvent(
            string oldPath,
            string newPath)
        {
            this.OldPath = oldPath;
            this.NewPath = newPath;
        }

        public string OldPath { get; }

        public string NewPath { get; }
    }
}
