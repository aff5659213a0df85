using PDF;
using PDFCommon.Bookmarks.Dialogs;
using System;

namespace PDFCommon.Bookmarks.ViewModels
{
    /// <summary>
    /// Bookmark action that opens a web link; editing reopens the create dialog prefilled with the
    /// current URI.
    /// </summary>
    public class WebLinkActionViewModel : ActionViewModel<ActionURI>
    {
        public WebLinkActionViewModel(ActionURI action)
            : base(action)
        {
        }

        public string URI
        {
            get
            {
                // ActionURI adds escape characters to URI, so we must remove them because
                // if we forget to remove them we will add escape characters everytime we open edit dialog
                return Uri.UnescapeDataString(PdfAction.URI);
            }
        }

        public override bool TryEdit()
        {
            CreateWebLinkActionViewModel editViewModel = new CreateWebLinkActionViewModel() { URI = URI };
            CreateWebLinkActionDialog editDialog = new CreateWebLinkActionDialog();
            editDialog.DataContext = editViewModel;

            bool result = editDialog.ShowDialog().GetValueOrDefault();
            if (result)
            {
                // The edit dialog builds a new action, so the old one is replaced instead of
                // changed in place.
                PdfAction = editViewModel.Action.PdfAction;
                RaisePropertyChanged("URI");
            }

            return result;
        }
    }
}
