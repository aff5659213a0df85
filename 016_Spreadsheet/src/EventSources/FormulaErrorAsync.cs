/*
 * Completion callback for a library task that stores the error code it is handed. When the task
 * ends, it refreshes editing state and then raises the bridge's formula-error notification on the
 * WPF UI dispatcher. Start always agrees to run, and no progress bar is offered.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DocumentLibrary;
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.EventSources
{
    class FormulaErrorAsync : AsyncTaskCallback
    {
        private ExcelEventsBridge _bridge;

        public int Error { get; private set; }
        internal FormulaErrorAsync(ExcelEventsBridge bridge)
        {
            _bridge = bridge;
        }

        public void End(bool result)
        {
            ViewModelsFactory.DocumentViewModel.UpdateEditing();

            // BeginInvoke queues the notification instead of running it, so handlers run later on
            // the dispatcher's thread at Normal priority. They receive EventArgs.Empty, not the
            // stored Error code.
            Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                        _bridge.OnFormulaError(EventArgs.Empty);
                    })
                );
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
