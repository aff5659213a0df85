/*
 * Adapts the print view model to PDF export by replacing its page choices with all pages, current
 * page and custom range, each with an export string key. It turns the current selection into an
 * ExportToPDFSettings parameter.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.ViewModels;

namespace WordApp
{
    public class WordFileMenuExportToPdfViewModel : WordFileMenuPrintViewModel
    {
        public WordFileMenuExportToPdfViewModel()
        {
            PrintWhatList = new List<PrintWhatItemViewModel>()
            {
                new PrintWhatItemViewModel(PrintWhatEnum.AllPages,
                    "ExportWhatAllPages", null),
                new PrintWhatItemViewModel(PrintWhatEnum.CurrentPage,
                    "ExportWhatCurrentPage", null),
                new PrintWhatItemViewModel(PrintWhatEnum.CustomRange,
                    "ExportWhatCustomPrint", null),

            };
        }
        /// <summary>
        /// Builds a new settings object on each call, reading the selected pages and the markups
        /// flag as they stand at that moment.
        /// </summary>
        public override object CreateExportToPdfParameter()
        {
            return new ExportToPDFSettings(GetPrintWhatPages(), PrintMarkups);
        }
    }
}
