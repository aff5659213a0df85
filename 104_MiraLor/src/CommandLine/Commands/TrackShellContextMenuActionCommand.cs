/*
 * Startup command that reports a shell context-menu action to analytics, passing on unchanged the
 * triggeredBy value captured at construction; the tracking call is synchronous and Execute returns
 * a completed task.
 */
using System.Threading.Tasks;
using MiraLor.Utils.Analytics;

namespace MiraLor.CommandLine.Commands
{
    internal class TrackShellContextMenuActionCommand : IStartupCommand
    {
        private readonly IGA4Analytics analytics;
        private readonly string triggeredBy;

        public TrackShellContextMenuActionCommand(IGA4Analytics analytics, string triggeredBy)
        {
            this.analytics = analytics;
            this.triggeredBy = triggeredBy;
        }

        public Task Execute()
        {
            analytics.TrackShellContextMenuAction(triggeredBy);
            return Task.CompletedTask;
        }
    }
}
