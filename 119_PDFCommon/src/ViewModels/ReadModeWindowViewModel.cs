using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.ViewModels;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using PDFCommon.PubSubEvents;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Events;
using System;
using System.Windows.Input;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Read-mode dialog. It closes through CloseCommand, the Escape key, or a ReadModeClosedEvent
    /// published on the messenger.
    /// </summary>
    public class ReadModeWindowViewModel : DialogAware
    {
        private IEventAggregator messenger;

        ///<inheritdoc/>
        public ReadModeWindowViewModel()
        {
            CloseCommand = new DelegateCommand(Close);
            CloseByEscCommand = new DelegateCommand<EventToCommandArgs>(CloseByEsc, CanCloseByEsc);
            ToggleToolbarVisibilityCommand = new DelegateCommand(ToggleToolbarVisibility);
        }

        ///<inheritdoc/>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Only these parameters set messenger, Content and WindowViewModel, and Close and
            // CanCloseByEsc rely on them.
            if (parameters is ReadModeWidnowParameters readModeWidnowParameters)
            {
                WindowViewModel = readModeWidnowParameters.WindowViewModel;
                Title = readModeWidnowParameters.Title;
                messenger = readModeWidnowParameters.Messenger;
                Content = readModeWidnowParameters.Content;
                // Navigation is queued on the dispatcher rather than run inline while the dialog
                // is still opening.
                EldaNix.Current.Dispatcher.BeginInvoke(() => PDFApplication.MainWindow.DocumentView.GoToPage(readModeWidnowParameters.CurrentPage, true));
                // Lets other code end read mode by publishing the event. Close unsubscribes before
                // requesting close.
                messenger.GetEvent<ReadModeClosedEvent>().Subscribe(Close);
            }
        }

        /// <summary>
        /// Gets the ViewModel of the document.
        /// </summary>
        public OfficeWindowViewModel WindowViewModel { get; private set; }

        /// <summary>
        /// Gets the title of the window.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the content of the window.
        /// </summary>
        public object Content { get; private set; }

        private bool isToolbarCollapsed = false;

        /// <summary>
        /// Flag to hide or show the annotation toolbar during the read mode.
        /// </summary>
        public bool IsToolbarCollapsed
        {
            get => isToolbarCollapsed;
            set => SetProperty(ref isToolbarCollapsed, value);
        }

        /// <summary>
        /// Command that closes this window.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Command that closes this window by using ESC application shortcut.
        /// </summary>
        public ICommand CloseByEscCommand { get; }

        /// <summary>
        /// Command that shows or hides the toolbar of the window.
        /// </summary>
        public ICommand ToggleToolbarVisibilityCommand { get; }

        private void Close()
        {
            messenger.GetEvent<ReadModeClosedEvent>().Unsubscribe(Close);
            // The result returns the content together with the active document's current page, so
            // the page reached in read mode goes back to the caller.
            RaiseRequestClose(new ReadModeWindowResult(Content, PDFApplication.ActivePdfDocumentViewModel.CurrentPage));
        }

        private void CloseByEsc(EventToCommandArgs parameters)
        {
            // Events that are not key events, and keys other than Escape, are ignored.
            bool result = parameters.EventArgs is System.Windows.Input.KeyEventArgs k ? k.Key == System.Windows.Input.Key.Escape : false;
            if (result)
            {
                this.Close();
            }
        }

        private bool CanCloseByEsc(EventToCommandArgs args)
        {
            // Escape does not close the window while highlighting, inserting, an annotation type
            // is selected, or an annotation view is active.
            PdfDocumentViewModel document = (PdfDocumentViewModel)WindowViewModel.Document;
            return !document.IsHighlightModeActivated && !document.IsInsertingAnnotation && document.SelectedAnnotation == Annotation.None && PDFApplication.MainWindow.DocumentView.ActiveAnnotationView == null;
        }

        /// <summary>
        /// Shows or hides the toolbar of the window.
        /// </summary>
        private void ToggleToolbarVisibility()
        {
            IsToolbarCollapsed = !IsToolbarCollapsed;
        }
    }
}
