/*
 * Replaces an already running collaboration view model after version generation fails. It is built
 * from the previous one, pauses auto-save and marks the document as needing a save. Later
 * auto-save toggles and saved revisions go to ErrorVM when it is set. Otherwise, a toggle shows
 * the failure message, and a saved revision reports the error, enters the error state and stops
 * collaboration.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using MiraLor.Services;

namespace MiraLor.ViewModels.Collaboration
{
    internal class GeneratorFailedCollaboration : CollaborationViewModel
    {
        public GeneratorFailedCollaboration(CollaborationViewModel other) : base(other)
        {
            CollaborationDelegate.PauseAutoSave();
            CollaborationDelegate.MarkDocumentNeedSave();
        }

        public override bool IsCollaborationSupportedOnCurrentFile => false;
        public override bool IsAutoSaveEnabled => false;

        public override Task Start(ICollaborationDocumentViewModel documentVM)
        {
            // Returns a faulted task instead of throwing, so the error appears only when the task
            // is awaited.
            return Task.FromException(new Exception("Must not call start. This view model is created after already started collaboration."));
        }

        public override async Task ToggleAutoSave()
        {
            if (ErrorVM != null)
            {
                await ErrorVM.ToggleAutoSave();
            }
            else
            {
                ShowError();
                // Raised even though the value stays false, so listeners re-read it after the
                // toggle attempt.
                RaisePropertyChanged(nameof(IsAutoSaveEnabled));
            }
        }

        public void ShowError()
        {
            UI.ShowVersionGeneratorFailingMessage();
        }

        public override async void NewRevisionSaved(ICollaborationDocumentViewModel documentVM)
        {
            if (ErrorVM != null)
            {
                ErrorVM.NewRevisionSaved(documentVM);
            }
            else
            {
                CollaborationDelegate.CollaborationStoppedByError(CollaborationSyncResult.ErrorResponseCode.VersionGeneratorFailing);
                SetErrorState(new NoCollaborationForTheFileException(), false);
                await Stop(documentVM);
            }
        }
    }
}
