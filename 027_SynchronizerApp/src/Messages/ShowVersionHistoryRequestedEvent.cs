/*
 * Message wrapping ManageVersionHistoryParameters for a version-history request; the parameters
 * are fixed at construction.
 */
using SynchronizerApp.Dialogs.DialogParameters;

namespace SynchronizerApp.Messages
{
    public class ShowVersionHistoryRequestedEvent
    {
        public ShowVersionHistoryRequestedEvent(ManageVersionHistoryParameters parameters)
        {
            Parameters = parameters;
        }

        public ManageVersionHistoryParameters Parameters { get; }
    }
}
