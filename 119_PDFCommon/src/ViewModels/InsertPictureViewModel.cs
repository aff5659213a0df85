/*
 * Insert-pages dialog for a picture file: it adds the file name for display and refuses OK until
 * the related page validates.
 */
using System.IO;

namespace PDFCommon.ViewModels
{
    public class InsertPictureViewModel : InsertPagesViewModel
    {
        private string filePath;

        public InsertPictureViewModel(PdfDocumentViewModel model, string filePath) : base(model)
        {
            this.filePath = filePath;
        }

        public string FileName
        {
            get
            {
                // If Path.GetFileName throws, the raw path is shown instead.
                try
                {
                    return Path.GetFileName(filePath);
                }
                catch
                {
                    return filePath;
                }
            }
        }

        protected override void Ok()
        {
            // On failure OperationFinished stays unset, so the dialog remains open with the error
            // mark showing.
            bool pageNumberValid = IsPageValid();
            if (!pageNumberValid)
            {
                return;
            }

            base.Ok();
        }
    }
}
