/*
 * Account behavior that does nothing: going offline or online ignores the token and returns an
 * already completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.Core
{
    class NullOrganizerAccountBehavior : IOrganizerAccountBehavior
    {
        public Task GoOffline(CancellationToken cancellationToken)
        {
            // no-op
            return Task.CompletedTask;
        }

        public Task GoOnline(CancellationToken cancellationToken)
        {
            // no-op
            return Task.CompletedTask;
        }
    }
}
