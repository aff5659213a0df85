/*
 * Holds the path of a chosen picture file and shows its file name. On Ok it only validates the
 * related page before marking the operation finished.
 */
using System;
using System.IO;

namespace PDFApp.ViewModels
{
    public class InsertPictureViewModel : InsertPagesViewModel
    {
        private string filePath;

        /// <exception cref="ArgumentNullException">PdfDocumentViewModel is null</exception>
        public InsertPictureViewModel(PdfDocumentViewModel model, string filePath)
            : base(model)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// Path.GetFileName can throw for a malformed path, so in that case the whole stored path
        /// is shown instead.
        /// </summary>
        public string FileName
        {
            get
            {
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
