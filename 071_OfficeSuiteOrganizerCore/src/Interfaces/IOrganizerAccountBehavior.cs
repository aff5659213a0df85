using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// What an account does when the organizer goes offline or back online.
    /// </summary>
    public interface IOrganizerAccountBehavior
    {
        Task GoOffline(CancellationToken cancellationToken);

        Task GoOnline(CancellationToken cancellationToken);
    }
}
