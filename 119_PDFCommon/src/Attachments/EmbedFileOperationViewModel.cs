using System;
using System.IO;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.Cloud;
using OfficeSuite.Localization;
using PDF.Controls;

namespace PDFCommon.Attachments
{
    /// <summary>
    /// Progress operation that embeds a file in the document as a document-level attachment, under
    /// its file name, as the attachments panel's embed command asks.
    /// </summary>
    public class EmbedFileOperationViewModel : OperationViewModel
    {
        private readonly PagedDocument document;
        private readonly string filePath;

        public EmbedFileOperationViewModel(PagedDocument document, string filePath)
        {
            this.document = document;
            this.filePath = filePath;
            Text = LocalizersRegistry.Localize("AttachingFileText");
            Title = EldaNix.ApplicationName;
        }

        public override async Task StartAsync()
        {
            var tokenSource = CreateNewCancellationToken();
            // The embed reports a fraction from 0 to 1, shown as a percentage.
            var progress = new Progress<double>(value => Progress = (int)(value * 100));
            var fileSpecification = await document.Document.EmbedFileAsync(filePath).AsTask<PDF.FileSpecification, double>(tokenSource.Token, progress);

            document.NameDictionary.AddEmbeddedFile(Path.GetFileName(filePath), fileSpecification);
            document.NameDictionary.CommitModifications();
        }
    }
}
