using System.Collections.Generic;
using System.Linq;
using MiraLor;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;

namespace SpreadsheetApp
{
    /// <summary>
    /// The spreadsheet's main-window view model: it creates the SpreadsheetDocumentViewModel that ExcelWindow reads as
    /// its document and makes it the active one of the Bootstrapper's MainViewModelsManager; it opens what the program
    /// opens (SheetsSupportedExtensions: PDF and Numbers files are converted first) and saves the workbook extensions that
    /// the engine's file types have (ExcelUtils).
    /// </summary>
    public class ExcelWindowViewModel : OfficeWindowViewModel
    {
        /// <summary>
        /// One factory instance shared by every caller through the static property.
        /// </summary>
        private static ViewModelsFactory impl = new ViewModelsFactory();
        public static ViewModelsFactory ViewModelsFactory { get { return impl; } }

        private readonly MainViewModelsManager viewModelsManager;

        internal ExcelWindowViewModel(IWindowViewModelParams windowViewModelParams, MainViewModelsManager viewModelsManager) : base(windowViewModelParams)
        {
            this.viewModelsManager = viewModelsManager;
        }

        public override bool SupportsNew => true;

        protected internal override string DriveRecentFilesApplicationName => "sheets";

        protected override OfficeDocumentViewModel CreateDocumentViewModel(DocumentViewModelDependencies dependencies)
        {
            var document = new SpreadsheetDocumentViewModel(dependencies);
            viewModelsManager.Register(document);
            viewModelsManager.ActiveViewModel = document;
            return document;
        }

        /// <summary>
        /// "Spreadsheets|*.xlsx;*.xls;…;*.pdf;…;*.numbers|All files|*.*": the supported extensions, then the all-files filter.
        /// </summary>
        public override string FileOpenExtensions()
        {
            return "Spreadsheets|" + string.Join(";", SheetsSupportedExtensions.AllSupportedExtensions.Select(e => "*" + e))
                + "|" + LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");
        }

        /// <summary>The workbook's types, and PDF, which the engine exports (a Save As to it exports the workbook).</summary>
        protected internal override IEnumerable<string> SaveExtensions()
        {
            return WorkbookExtensions().Concat(new[] { "*.pdf" });
        }

        /// <summary>The extensions of the engine's eight workbook file types (ExcelUtils.FileTypeToFileExt 1 to 8).</summary>
        private static IEnumerable<string> WorkbookExtensions()
        {
            return Enumerable.Range(1, 8).Select(fileType => "*" + ExcelUtils.FileTypeToFileExt(fileType));
        }
    }
}
