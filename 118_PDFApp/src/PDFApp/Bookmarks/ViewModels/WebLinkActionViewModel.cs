/*
 * Row view model for a URI bookmark action. It shows the action's URI, and TryEdit reopens the
 * web-link dialog with that URI filled in. PdfAction is replaced and URI is notified only when the
 * dialog returns true.
 */
using MiraLor;
using OfficeSuite.Localization;

namespace PDFApp.Bookmarks.ViewModels
{
    public class WebLinkActionViewModel : ActionViewModel<PDF.ActionURI>
    {
        public WebLinkActionViewModel(PDF.ActionURI action)
            : base(action)
        {
        }

        public string URI
        {
            get { return PdfAction.URI; }
        }

        public override bool TryEdit()
        {
            var editAction = new CreateWebLinkActionViewModel()
            {
                URI = URI
            };

            bool? res = new Dialogs.CreateWebLinkActionDialog() { DataContext = editAction }.ShowDialog();
            // A dialog closed without a result counts as cancelled, and the current action is
            // kept.
            bool result = res ?? false;

            if (result)
            {
                PdfAction = editAction.Action.PdfAction;
                RaisePropertyChanged("URI");                
            }

            return result;
        }
    }
}
