/*
 * Synchronizer for local accounts, which have no remote mailbox. A sync request finishes at once
 * without reading or writing anything.
 */
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System.Threading.Tasks;
using System.Threading;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Local
{
    internal class LocalSynchronizator : IMailSynchronizator
    {
        /// <summary>
        /// The cancellation token is ignored because no work is done.
        /// </summary>
        public Task SynchronizeAsync(CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }
    }
}
