using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using PDF;
using PDF.Controls;

namespace PDFCommon.Attachments
{
    /// <summary>
    /// A file embedded in the document, as the attachments panel saves or opens it: its content is
    /// extracted to a file of the user's choice, or to the temporary folder and opened there (a PDF in
    /// the program itself).
    /// </summary>
    public class Attachment
    {
        private readonly FileSpecification fileSpecification;

        /// <param name="document">The document that holds the file.</param>
        public Attachment(FileSpecification fileSpecification, PagedDocument document)
        {
            this.fileSpecification = fileSpecification;
        }

        private string FileName => Path.GetFileName(fileSpecification.Name ?? "attachment");

        public void Save()
        {
            var dialog = new SaveFileDialog { FileName = FileName };
            if (dialog.ShowDialog() == true)
                fileSpecification.Extract(dialog.FileName);
        }

        public void Open()
        {
            string path = Path.Combine(Path.GetTempPath(), FileName);
            fileSpecification.Extract(path);
            if (Path.GetExtension(path).ToLower() == ".pdf")
                MiraLor.InstanceRunner.Runner.OpenDocumentRevision(path);
            else
                Process.Start(path);
        }
    }
}
