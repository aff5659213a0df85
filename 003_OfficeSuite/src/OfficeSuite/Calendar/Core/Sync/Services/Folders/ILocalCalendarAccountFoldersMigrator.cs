/*
 * Declares an async migration of local calendar account folders, taking cancellation and shutdown
 * tokens.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Services.Folders
{
    public interface ILocalCalendarAccountFoldersMigrator
    {
        Task Migrate(CancellationToken cancellationToken, CancellationToken shutdownToken);
    }
}
