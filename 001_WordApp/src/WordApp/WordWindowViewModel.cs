using System.Collections.Generic;
using System.Linq;
using MiraLor;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using WordApp.Utils;

namespace WordApp
{
    /// <summary>
    /// The word processor's main-window view model: it creates the WordDocumentViewModel that WordWindow reads as its
    /// document, and opens and saves the extensions of DocumentsSupportedExtensions.
    /// </summary>
    public class WordWindowViewModel : OfficeWindowViewModel
    {
        public WordWindowViewModel(IWindowViewModelParams windowViewModelParams) : base(windowViewModelParams)
        {
        }

        public override bool SupportsNew => true;

        protected internal override string DriveRecentFilesApplicationName => "documents";

        protected override OfficeDocumentViewModel CreateDocumentViewModel(DocumentViewModelDependencies dependencies)
        {
            return new WordDocumentViewModel(dependencies);
        }

        /// <summary>
        /// "Documents|*.docx;*.doc;…|All files|*.*": the supported extensions, then the all-files filter.
        /// </summary>
        public override string FileOpenExtensions()
        {
            return "Documents|" + string.Join(";", DocumentsSupportedExtensions.AllSupportedExtensions.Select(e => "*" + e))
                + "|" + LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");
        }

        protected internal override IEnumerable<string> SaveExtensions()
        {
            return DocumentsSupportedExtensions.AllSupportedExtensions.Select(e => "*" + e);
        }
    }
}
