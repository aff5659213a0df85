/*
 * Data-less event message; subscribers react to its type alone.
 */
namespace SynchronizerApp.Messages
{
    public class MoveRootFolderRequestedEvent
    {
        public MoveRootFolderRequestedEvent()
        {
        }
    }
}
