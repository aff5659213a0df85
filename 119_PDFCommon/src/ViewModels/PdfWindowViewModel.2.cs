/*
 * Adapts the office window view model to PDF. Creating new documents and exporting to PDF are
 * turned off. Compression is enabled only when the current document is a PdfDocumentViewModel that
 * supports reducing file size. It also builds PDF document view models and supplies the open and
 * save dialog filters.
 */
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using System.Collections.Generic;

namespace PDFCommon.ViewModels
{
    public class PdfWindowViewModel : OfficeWindowViewModel
    {
        public PdfWindowViewModel(IWindowViewModelParams windowViewModelParams) : base(windowViewModelParams)
        {
        }

        public PdfFileMenuSettingsViewModel PdfFileMenuSettingsViewModel => PdfFileMenuSettingsViewModel.Instance;
        
        public override bool SupportsNew => false;

        public override bool SupportsExportToPDF => false;

        /// <summary>
        /// If Document is null or is not a PdfDocumentViewModel, the cast yields null and the
        /// property falls back to false.
        /// </summary>
        public override bool IsEnabledCompress => (Document as PdfDocumentViewModel)?.SupportReduceFileSize ?? false;

        protected override string DriveRecentFilesApplicationName => "pdfs";

        protected override OfficeDocumentViewModel CreateDocumentViewModel(DocumentViewModelDependencies dependencies)
        {
            return new PdfDocumentViewModel(dependencies);
        }

        protected override string FileOpenExtensions()
        {
            // File dialog filters separate their entries with "|", so the joined string lists the
            // PDF filter first and the all-files filter second.
            return LocalizersRegistry.Localize("OpenFileDialogFilterPDF") + "|" + LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");
        }
        
        protected override IEnumerable<string> SaveExtensionsKeys()
        {
            return new List<string>()
            {
                "SaveFileDialogFilterPDF",
            };
        }
    }
}
