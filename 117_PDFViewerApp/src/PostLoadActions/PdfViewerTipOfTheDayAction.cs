/*
 * Post-load action that shows the PDF editor introduction dialog a limited number of times. A view
 * count kept in the persisted PdfViewer settings is compared with a maximum supplied by the
 * caller, and the result tells the caller whether the dialog was shown.
 */
using System.Threading;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.PostLoadActions;
using PDFViewerApp.Dialogs.PDFEditorIntroduction;

namespace PDFViewerApp.PostLoadActions
{
    public class PdfViewerTipOfTheDayAction : IAction
    {
        private readonly bool isPdfEditingSupported;
        private readonly int tipOfTheDayMaxCountOfViews;

        public PdfViewerTipOfTheDayAction(bool isPdfEditingSupported, int tipOfTheDayMaxCountOfViews)
        {
            this.isPdfEditingSupported = isPdfEditingSupported;
            this.tipOfTheDayMaxCountOfViews = tipOfTheDayMaxCountOfViews;
        }

        public Task<bool> ExcecuteAsync(CancellationToken token)
        {
            // The uint and int operands are both promoted to long, so a negative maximum never
            // allows the dialog. With a maximum of 3: at a count of 2 the dialog shows and the
            // count becomes 3, and the next run returns false.
            if (TipOfTheDayDialogViewsCount < tipOfTheDayMaxCountOfViews && isPdfEditingSupported)
            {
                // The count is increased before the dialog is shown.
                TipOfTheDayDialogViewsCount++;
                PdfEditorManager pdfEditorManager = new PdfEditorManager();
                pdfEditorManager.ShowDialogForPremiumUsers("Automatic");

                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        private uint TipOfTheDayDialogViewsCount
        {
            get { return (uint) RenriNia.Settings.PdfViewer.TipOfTheDayDialogViewsCount; }
            set
            {
                // The lambda reports true only when it changed the stored value.
                RenriNia.ChangeSettings(settings =>
                {
                    if ((uint) settings.PdfViewer.TipOfTheDayDialogViewsCount != value)
                    {
                        settings.PdfViewer.TipOfTheDayDialogViewsCount = value;
                        return true;
                    }
                    return false;
                });
            }
        }
    }
}
