/*
 * Event message carrying the root folder's new path as a single string.
 */
namespace SynchronizerApp.Messages
{
    public class MoveRootFolderFinishedEvent
    {
        public MoveRootFolderFinishedEvent(string newPath)
        {
            NewPath = newPath;
        }

        public string NewPath { get; }
    }
}
