/*
 * Message carrying the UpgradeSource of an upgrade request, fixed at construction.
 */
using SynchronizerApp.Analytics;

namespace SynchronizerApp.Messages
{
    public class UpgradeRequestEvent
    {
        public UpgradeRequestEvent(UpgradeSource source)
        {
            Source = source;
        }

        public UpgradeSource Source { get; }
    }
}
