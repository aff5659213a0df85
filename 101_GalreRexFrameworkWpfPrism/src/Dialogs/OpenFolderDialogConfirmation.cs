/*
 * Request for a folder picker: InitialDirectory goes out, and Result and SelectedFolderName come
 * back.
 */
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public class OpenFolderDialogConfirmation : Notification
    {
        public string InitialDirectory { get; set; }

        public bool Result { get; set; }

        public string SelectedFolderName { get; set; }
    }
}
