using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Controls.FileMenuWindow.ViewModels;

namespace WordApp
{
    /// <summary>
    /// The file menu's print page for a word document: the common print settings of FileMenuPrintViewModel, which pages
    /// to print (PrintWhatList) and whether the markups (comments and tracked changes) print. The engine lays the chosen
    /// pages out and writes them as an XPS document, which the chosen printer prints.
    /// </summary>
    public class WordFileMenuPrintViewModel : FileMenuPrintViewModel
    {
        private List<PrintWhatItemViewModel> printWhatList;
        private bool printMarkups = true;

        public WordFileMenuPrintViewModel()
            : this(ServiceLocator.Current.GetInstance<IApplicationModeViewModel>())
        {
        }

        public WordFileMenuPrintViewModel(IApplicationModeViewModel applicationMode)
            : base(applicationMode)
        {
            printWhatList = new List<PrintWhatItemViewModel>
            {
                new PrintWhatItemViewModel(PrintWhatEnum.AllPages, "PrintWhatAllPages", null),
                new PrintWhatItemViewModel(PrintWhatEnum.CurrentPage, "PrintWhatCurrentPage", null),
                new PrintWhatItemViewModel(PrintWhatEnum.CustomRange, "PrintWhatCustomPrint", null),
            };
        }

        /// <summary>The choices of pages that the page offers, each with the resource name of its title.</summary>
        public List<PrintWhatItemViewModel> PrintWhatList
        {
            get => printWhatList;
            set => SetProperty(ref printWhatList, value);
        }

        public bool PrintMarkups
        {
            get => printMarkups;
            set
            {
                if (SetProperty(ref printMarkups, value))
                    printSettingsChanged = true;
            }
        }

        protected override int GetTotalPagesCount => App.GetWordDocument()?.PagesCount ?? 0;

        /// <summary>
        /// Keeps the printer's last settings (the base), then prints the pages that the engine writes to a temporary XPS
        /// document.
        /// </summary>
        public override Task PrintCore()
        {
            base.PrintCore();
            WordDocumentViewModel document = App.GetWordDocument();
            if (document == null)
                return Task.CompletedTask;

            string xpsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xps");
            document.ExportToXps(xpsFile, GetPrintWhatPages(), PrintMarkups);
            return PrintXPS(document.CurrentFile?.FileName, xpsFile) ?? Task.CompletedTask;
        }
    }
}
