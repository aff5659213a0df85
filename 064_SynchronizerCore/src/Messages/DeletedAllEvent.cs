/*
 * Message with no data, signalling that everything was deleted.
 */
namespace Synchronizer.Core.Messages
{
    public class DeletedAllEvent
    {
    }
}
