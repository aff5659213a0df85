/*
 * Supplies a collaboration manager for when collaboration is off. It reports no support and gives
 * every caller a view model that does not collaborate, each built with the UI interactions passed
 * to the constructor.
 */
using System;

namespace MiraLor.ViewModels.Collaboration
{
    public class NoCollaborationForTheFileException : Exception
    {
    }

    public class NoCollaborationManager(ICollaborationUIInteractions ui) : ICollaborationManager
    {
        private readonly ICollaborationUIInteractions _ui = ui;

        public event CollaborationSupportedChangedDelegate CollaborationSupportedChanged
        {
            // Handlers are dropped, because support never changes here and nothing is ever raised.
            add { }
            remove { }
        }

        public bool CollaborationSupported => false;
        public bool StartCollaborationOnBrivoVia => false;

        public ICollaborationViewModel CreateCollaborationForFile(string fileKey, string fileAccountId, string userAccountId, IInitialCollaborationSyncProgress progress = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // Every argument, including progress and the cancellation token, is ignored.
            return CreateNoCollaborationViewModel();
        }

        public ICollaborationViewModel CreateNoCollaborationViewModel()
        {
            return new NoCollaborationViewModel(_ui);
        }

        public CollaborationDisabledViewModel CreateCollaborationDisabledViewModel(Exception reason)
        {
            return new CollaborationDisabledViewModel(reason, _ui);
        }
    }
}
