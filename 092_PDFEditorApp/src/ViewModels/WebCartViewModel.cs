/*
 * Holds what a view needs to show one web cart: its formatted address, its name, whether it can be
 * removed, and a command that hands web view messages to WebCartMessageExecutor.
 */
using System;
using System.Windows.Input;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Controls.PdfViewer;
using PDFEditorApp.Utils;
using Prism.Commands;
using Prism.Mvvm;

namespace PDFEditorApp.ViewModels
{
    public class WebCartViewModel : BindableBase
    {
        private readonly WebCartMessageExecutor executor;

        public WebCartViewModel(WebCartMessageExecutor executor, string cartUrlTemplate, string cartName, bool isRemoveable, string languageCode, string background)
        {
            this.executor = executor;
            CartName = cartName;
            IsRemoveable = isRemoveable;
            ExecuteActionCommand = new DelegateCommand<PDFExtraWebViewEventArgs>(ExecuteAction);
            // The template receives the language code as {0} and the background as {1}.
            CartUrl = string.Format(cartUrlTemplate, languageCode, background);
        }

        public string CartUrl { get; }

        public string CartName { get; }

        public bool IsRemoveable { get; }

        public ICommand ExecuteActionCommand { get; }

        protected void ExecuteAction(PDFExtraWebViewEventArgs parameters)
        {
            // If TriggeredBy does not parse, triggeredBy keeps the enum's default value and the
            // message is still executed.
            Enum.TryParse(parameters.TriggeredBy, out TriggeredBySource triggeredBy);
            executor.ExecuteMessage(parameters.Message, triggeredBy);
        }
    }
}
