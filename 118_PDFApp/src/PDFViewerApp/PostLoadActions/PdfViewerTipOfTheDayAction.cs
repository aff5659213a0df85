/*
 * Shows an editor introduction dialog after load, limited to a configured number of showings, with
 * the count kept in the viewer settings. ExcecuteAsync checks the stored count against the limit
 * and whether editing is supported. If both allow it, it raises the count, opens the dialog and
 * returns true; otherwise it returns false.
 */
using PDFViewerApp.Dialogs.PDFEditorIntroduction;
using MiraLor;
using MiraLor.PostLoadActions;
using System.Threading;
using System.Threading.Tasks;

namespace PDFViewerApp.PostLoadActions
{
    public class PdfViewerTipOfTheDayAction : IAction
    {
        private readonly bool isPdfEditingSupported;
        private readonly int tipOfTheDayMaxCountOfViews;
        private uint TipOfTheDayDialogViewsCount
        {
            get { return (uint)RenriNia.Settings.PdfViewer.TipOfTheDayDialogViewsCount; }
            set {
                // The callback returns true only when the stored count differs from the new value.
                RenriNia.ChangeSettings(settings =>
                {
                    if ((uint)settings.PdfViewer.TipOfTheDayDialogViewsCount != value)
                    {
                        settings.PdfViewer.TipOfTheDayDialogViewsCount = value;
                        return true;
                    }
                    return false;
                });
            }
        }

        public PdfViewerTipOfTheDayAction(bool isPdfEditingSupported, int tipOfTheDayMaxCountOfViews)
        {
            this.isPdfEditingSupported = isPdfEditingSupported;
            this.tipOfTheDayMaxCountOfViews = tipOfTheDayMaxCountOfViews;
        }
        public Task<bool> ExcecuteAsync(CancellationToken token)
        {
            // Example: with a limit of 3 and a stored count of 2, the dialog shows, the count
            // becomes 3, and later runs return false.
            if (TipOfTheDayDialogViewsCount < tipOfTheDayMaxCountOfViews && isPdfEditingSupported)
            {
                // Reads the setting, adds one and writes it back through the setter before the
                // dialog opens.
                TipOfTheDayDialogViewsCount++;
                var pdfEditorManager = new PdfEditorManager();

                pdfEditorManager.ShowDialogForPremiumUsers("Automatic");
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }
    }
}
