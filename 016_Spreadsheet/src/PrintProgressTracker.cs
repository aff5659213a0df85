/*
 * Mirrors print-preparation progress into the document view model's status text, page description
 * and progress value. Each update is marshalled onto the WPF dispatcher, and the call then goes to
 * the base tracker, which supplies the cancellation answer.
 */
using System.Windows;
using System.Windows.Threading;
using ExcelLibInterop;
using QuareFen.Logging;
using OfficeSuite.Localization.Resources;
using Spreadsheet.ViewModels;

namespace Spreadsheet;

public class PrintProgressTracker : LibAsyncProgressTrackerBase
{
    /// <summary>
    /// Running page count; it is set by Track(uint) and grown by Increase, both inside dispatcher
    /// delegates.
    /// </summary>
    private uint _value;

    public override bool Finish(bool succeeded)
    {
        Log.WriteRelease("Sheets Printing", "Finished printing");
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, () =>
        {
            ViewModelsFactory.DocumentViewModel.StatusText = OfficeStrings.ReadyStatusText;
        });
        return base.Finish(succeeded);
    }

    public override bool Start(AsyncOperationType operation)
    {
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, () =>
        {
            ViewModelsFactory.DocumentViewModel.StatusText = OfficeStrings.PreparingStatusText;
        });
        return base.Start(operation);
    }

    public override void Track(uint value)
    {
        // Invoke blocks the calling thread until the description is updated, unlike the
        // BeginInvoke calls used for status text.
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, () =>
        {
            _value = value;
            ViewModelsFactory.DocumentViewModel.OperationDescription = string.Format(OfficeStrings.PreparingPagesStatusText, _value.ToString());
        });
        base.Track(value);
    }

    public override bool Increase(uint value)
    {
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, () =>
        {
            _value += value;
            ViewModelsFactory.DocumentViewModel.OperationDescription = string.Format(OfficeStrings.PreparingPagesStatusText, _value.ToString());
        });
        return base.Increase(value);
    }

    public override bool Track(double value)
    {
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, () =>
        {
            // The value is multiplied by 100, so 0.25 sets OperationProgress to 25; the inner
            // Invoke runs at once because the outer delegate already runs on the dispatcher.
            Application.Current.Dispatcher.Invoke(() => ViewModelsFactory.DocumentViewModel.OperationProgress = (value * 100));
        });
        return base.Track(value);
    }
}
