/*
 * Reports repagination progress through the document view model's status text, operation
 * description and operation progress. Each override queues its UI update on the dispatcher at
 * DataBind priority, then passes the call to LibAsyncProgressTrackerBase and returns the base
 * result where there is one.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using App = SpreadsheetApp.App;

namespace Spreadsheet.ProgressTrackers
{
    /// <summary>
    /// Shows progress over re-paginate operations.
    /// </summary>
    public class RepaginateProgressTracker : LibAsyncProgressTrackerBase
    {
        /// <summary>
        /// Page count shown in the description. It is read and written only inside dispatched
        /// actions, so Track sets it and Increase adds to it in the order the actions were queued.
        /// </summary>
        private uint _value;
        public override bool Finish(bool succeeded)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                ViewModels.ViewModelsFactory.DocumentViewModel.StatusText = OfficeSuite.Localization.Resources.OfficeStrings.ReadyStatusText;
            }));
            return base.Finish(succeeded);
        }

        public override bool Start(ExcelLibInterop.AsyncOperationType operation)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                ViewModels.ViewModelsFactory.DocumentViewModel.StatusText = OfficeSuite.Localization.Resources.OfficeStrings.PreparingStatusText;
            }));
            return base.Start(operation);
        }

        public override void Track(uint value)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                this._value = value;
                ViewModels.ViewModelsFactory.DocumentViewModel.OperationDescription = string.Format(
                        OfficeSuite.Localization.Resources.OfficeStrings.PreparingPagesStatusText,
                        this._value.ToString());
            }));
            base.Track(value);
        }

        public override bool Increase(uint value)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                // Adds to the count set by Track; for example, Track(10) followed by Increase(5)
                // shows 15.
                this._value += value;
                ViewModels.ViewModelsFactory.DocumentViewModel.OperationDescription = string.Format(
                        OfficeSuite.Localization.Resources.OfficeStrings.PreparingPagesStatusText,
                        this._value.ToString());
            }));

            return base.Increase(value);
        }

        public override bool Track(double value)
        {
            // The inner Invoke targets the dispatcher this action already runs on, so it executes
            // at once. The fraction becomes a percent; for example, 0.4 gives 40.
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                //value as a percentage
                App.Current.Dispatcher.Invoke(() => ViewModels.ViewModelsFactory.DocumentViewModel.OperationProgress = value * 100.0);
            }));
            return base.Track(value);
        }
    }
}
