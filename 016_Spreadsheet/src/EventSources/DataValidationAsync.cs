/*
 * Completion callback for an asynchronous library task that keeps the error code it is handed and,
 * when the task ends, refreshes the document view model's editing state. Start always agrees to
 * run, and no progress bar is offered.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DocumentLibrary;
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.EventSources
{
    class DataValidationAsync : AsyncTaskCallback
    {
        private ExcelEventsBridge _bridge;

        public int Error { get; private set; }

        internal DataValidationAsync(ExcelEventsBridge bridge)
        {
            _bridge = bridge;
        }
        

        /// <summary>
        /// The result flag is ignored: editing state is refreshed on success and failure alike, on
        /// whatever thread calls End.
        /// </summary>
        public void End(bool result)
        {
            ViewModelsFactory.DocumentViewModel.UpdateEditing();            
        }

        public ProgressBar Progress()
        {
            return null;
        }

        public bool Start()
        {
            return true;
        }

        public void SetError(int error)
        {
            this.Error = error;
        }
    }
}
