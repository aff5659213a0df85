/*
 * Message naming the preferences tab to switch to; the tab is set only in the constructor.
 */
using SynchronizerApp.DialogServices;

namespace SynchronizerApp.Messages
{
    public class ChangePreferencesTabEvent
    {
        public ChangePreferencesTabEvent(PreferencesTab tab)
        {
            Tab = tab;
        }

        public PreferencesTab Tab { get; }
    }
}
