/*
 * Hosts the add-files dialog. On opening with SelectFilesDialogParameters it sets the title, shows
 * itself, takes the option visitor view model and messenger from the parameters, and subscribes to
 * the hidden and closed events. DialogHiddenEvent only sets IsVisible to false. Any
 * SelectDialogClosedEvent, or a drop of files whose extensions match the option visitor's
 * FileFilter, closes the dialog with that result after both subscriptions are removed.
 */
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using OfficeSuite.Localization;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor;
using PDFEditorApp;
using System.Windows.Input;
using PDFEditorApp.PubSubEvents;
using PDFEditorApp.ViewModels;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.ViewModels
{
    public class SelectFilesDialogViewModel : DialogAware
    {
        /// <summary>
        /// Set only in OnDialogOpened, so Close and both subscriptions depend on the dialog having
        /// been opened with the matching parameters.
        /// </summary>
        private IEventAggregator messsenger;
        private bool isVisible;

        public SelectFilesDialogViewModel()
        {
            DropFilesCommand = new DelegateCommand<EventToCommandArgs>(DropFiles);
        }

        public OptionVisitorViewModel OptionVisitorViewModel { get; private set; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Any other parameter type is ignored: no title, no visibility change and no
            // subscriptions.
            if (parameters is SelectFilesDialogParameters selectDialogParameters)
            {
                this.Title = LocalizersRegistry.Localize("AddFilesDialogTitle");
                IsVisible = true;
                OptionVisitorViewModel = selectDialogParameters.OptionVisitorViewModel;
                messsenger = selectDialogParameters.Messenger;
                messsenger.GetEvent<DialogHiddenEvent>().Subscribe(Hide);
                messsenger.GetEvent<SelectDialogClosedEvent>().Subscribe(Close);
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { SetProperty(ref isVisible, value); }
        }

        public ICommand DropFilesCommand { get; }

        private void Hide()
        {
            IsVisible = false;
        }

        private void Close(IDialogResult dialogResult)
        {
            // Unsubscribing before requesting close means a later publish on the shared messenger
            // no longer reaches this dialog.
            messsenger.GetEvent<SelectDialogClosedEvent>().Unsubscribe(Close);
            messsenger.GetEvent<DialogHiddenEvent>().Unsubscribe(Hide);

            RaiseRequestClose(dialogResult);
        }

        private void DropFiles(EventToCommandArgs parameters)
        {
            // Only drops that carry a concrete DataObject are handled; anything else is ignored.
            if (parameters.EventArgs is DragEventArgs dragEventArgs && dragEventArgs.Data is DataObject data)
            {
                List<string> availableExtensions = AvailableDropExtensions();

                // Extensions are compared case-insensitively, so "Report.PDF" passes when the
                // filter yields ".pdf".
                IEnumerable<string> filteredAvailableFiles = data
                    .GetFileDropList()
                    .OfType<string>()
                    .Where(path => availableExtensions.Contains(Path.GetExtension(path), StringComparer.InvariantCultureIgnoreCase));

                // If no dropped file matches, the dialog stays open and nothing is published.
                if (filteredAvailableFiles.Any())
                {
                    Close(new LocalFilesSelectedResult(filteredAvailableFiles.ToArray()));
                }
            }
        }

        private List<string> AvailableDropExtensions()
        {
            // FileFilter uses the "description|patterns|description|patterns" layout, and the
            // odd-index tokens hold semicolon-separated patterns. For example,
            // "PDF|*.pdf|Images|*.png;*.jpg" gives ".pdf", ".png" and ".jpg". The cast requires
            // the option visitor to be a SelectFilesOptionVisitorViewModel.
            string[] tokens = ((SelectFilesOptionVisitorViewModel)OptionVisitorViewModel).FileFilter.Split('|');
            List<string> availableExtensions = new List<string>();
            for (int i = 0; i < tokens.Length; i += 2)
            {
                string[] extensions = tokens[i + 1].Split(';');
                foreach (string extension in extensions)
                {
                    if (!String.IsNullOrEmpty(extension))
                    {
                        // Keeps everything from the first dot, so "*.pdf" becomes ".pdf".
                        // Duplicates are skipped with a case-sensitive check, which the
                        // case-insensitive drop comparison makes harmless.
                        string resultedStr = extension.Substring(extension.IndexOf("."));
                        if (!availableExtensions.Contains(resultedStr))
                        {
                            availableExtensions.Add(resultedStr);
                        }
                    }
                }
            }

            return availableExtensions;
        }
    }
}
