/*
 * Implements IImapWorkerPool with only an empty parameterless constructor and no state.
 */
using OfficeSuite.Organizer.Storage;

namespace OfficeSuite.Mail.Core.Imap
{
    internal class ImapWorkerPool : IImapWorkerPool
    {
        public ImapWorkerPool()
        {

        }
    }
}
