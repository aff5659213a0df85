/*
 * Bindable view model for the office suite tip of the day. It exposes an image key, a fixed list
 * of related feature keys, and a command that opens the download page through the shell.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;

namespace PDFEditorApp.Dialogs.OfficeSuitePromo
{
    internal class OfficeSuitePromoTipOfTheDayDialogViewModel : BindableBase
    {
        public OfficeSuitePromoTipOfTheDayDialogViewModel()
        {
            // No canExecute delegate is given, so the command is always enabled.
            DownloadOfficeSuiteCommand = new DelegateCommand(() =>
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://www.office-download.example/?referrer=pdfextrawin-totd",
                    UseShellExecute = true
                });
            });
        }

        public string ImageSource => "OfficeSuitePromoTipOfTheDay";

        /// <summary>
        /// Each read builds a new three-element array.
        /// </summary>
        public IEnumerable<string> RelatedFeatures => new[]
        {
            "OfficeSuitePromoPdfExtraTipOfTheDayPromoModules",
            "OfficeSuitePromoPdfExtraTipOfTheDayPromoMail",
            "OSS_PromoCampatible"
        };

        public ICommand DownloadOfficeSuiteCommand { get; }
    }
}
