/*
 * Window view model for the PDF application. It turns off New and export to PDF, and creates a
 * PdfDocumentViewModel for each document. Compress is enabled only when the current document is a
 * PdfDocumentViewModel that supports reducing file size. The open-dialog filter comes from
 * localized strings, and translation availability is read from the injected provider.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.Utils;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using PDF.Controls;

namespace PDFCommon.ViewModels
{
    public class PdfWindowViewModel : OfficeWindowViewModel
    {
        private readonly ITranslationConfigProvider translationConfigProvider;

        public PdfWindowViewModel(IWindowViewModelParams windowViewModelParams, ITranslationConfigProvider translationConfigProvider) : base(windowViewModelParams)
        {
            this.translationConfigProvider = translationConfigProvider;
        }

        /// <summary>
        /// Returns the shared singleton, so every window binds to the same settings.
        /// </summary>
        public PdfFileMenuSettingsViewModel PdfFileMenuSettingsViewModel => ViewModels.PdfFileMenuSettingsViewModel.Instance;

        /// <summary>
        /// Asks the provider on each read, so the value is not cached.
        /// </summary>
        public bool TranslationAvailable => translationConfigProvider.GetIsTranslationEnabled();

        #region Support New & PDF Export
        public override bool SupportsNew => false;

        public override bool SupportsExportToPDF => false;
        #endregion

        /// <summary>
        /// False when there is no document or it is not a PdfDocumentViewModel.
        /// </summary>
        public override bool IsEnabledCompress => (Document as PdfDocumentViewModel)?.SupportReduceFileSize ?? false;

        protected internal override string DriveRecentFilesApplicationName => "pdfs";

        protected override OfficeDocumentViewModel CreateDocumentViewModel(DocumentViewModelDependencies dependencies)
        {
            return new PdfDocumentViewModel(dependencies);
        }


        public override string FileOpenExtensions()
        {
            // Joins the localized PDF filter and the localized all-files filter with "|".
            return $"{LocalizersRegistry.Localize("OpenFileDialogFilterPDF")}|{LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles")}";
        }

        protected internal override IEnumerable<string> SaveExtensions()
        {
            // Returns a localization key, not localized filter text as FileOpenExtensions does.
            return new List<string>() { "SaveFileDialogFilterPDF" };
        }

    }
}
