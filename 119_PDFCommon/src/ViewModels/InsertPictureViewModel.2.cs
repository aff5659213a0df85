/*
 * Insert-pages dialog for a picture file: it keeps the file path to show its name, and OK closes
 * the dialog only when the related page passes IsPageValid.
 */
namespace PDFCommon.ViewModels
{
    using System.IO;

    public class InsertPictureViewModel : InsertPagesViewModel
    {
        private string filePath;

        public InsertPictureViewModel(PdfDocumentViewModel model, string filePath)
            : base(model)
        {
            this.filePath = filePath;
        }

        public string FileName
        {
            get
            {
                // If Path.GetFileName throws, the full path string is shown instead.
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
            if (!IsPageValid())
            {
                return;
            }

            base.Ok();
        }
    }
}
