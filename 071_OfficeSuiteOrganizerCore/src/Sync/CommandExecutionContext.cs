using System.Threading;

namespace OfficeSuite.Organizer.Core.Sync
{
    /// <summary>
    /// What a dispatcher hands to each command it runs; protocols derive from it to hand on their connection.
    /// </summary>
    public class CommandExecutionContext
    {
        /// <summary>
        /// Cancelled when the dispatcher that runs the command deactivates.
        /// </summary>
        public CancellationToken ShutdownToken { get; set; }
    }
}
