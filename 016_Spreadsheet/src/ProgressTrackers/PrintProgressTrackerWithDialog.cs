/*
 * Tracks a long operation by showing a ProgressDialog bound to this object, but only if the
 * operation is still running about one second after Start. The _finished flag, guarded by the
 * mutex, is shared by the worker-side calls, the dispatcher callback and the cancel command. Once
 * the flag is set, Progress, SetDescription and ChangeState return false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ExcelLibInterop;

namespace Spreadsheet.ProgressTrackers
{
    /// <summary>
    /// Class implementing the Progress bar interface with visible progress and cancellation functionality.
    /// </summary>
    public class PrintProgressTrackerWithDialog : ExcelLibInterop.ProgressBar, INotifyPropertyChanged
    {
        private Dialogs.ProgressDialog dlg = new Dialogs.ProgressDialog();
        /// <summary>
        /// Guards _finished between the calling thread and the UI thread.
        /// </summary>
        private System.Threading.Mutex _m = new System.Threading.Mutex();
        private string _title = string.Empty;

        public PrintProgressTrackerWithDialog(string title)
        {
            _title = title;
            _cancel_cmd = new MiraLor.DelegateCommand((arg) =>
            {
                DoCancel();
            });
        }

        #region INotifyPropertChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string  name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion // INotifyPropertChanged implementation

        private bool _finished;
        private MiraLor.DelegateCommand _cancel_cmd;

        public string OperationName { get;set; }
        public double ProgressValue { get;set; }
        public bool IsIndeterminate { get { return false; } }
        public string Title { get { return _title; } }
        public ICommand CancelCommand { get { return _cancel_cmd; } }

        public new bool Start(string operation)
        {
            _m.WaitOne();
            _finished = false;
            _m.ReleaseMutex();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                // Polls ten times at 100 ms, so an operation that ends within about one second
                // never shows the dialog; these sleeps run on the dispatcher thread.
                for (int i = 0; i < 10; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    _m.WaitOne();
                    bool finished = _finished;
                    _m.ReleaseMutex();
                    if (finished)
                    {
                        return;
                    }
                }
                dlg.DataContext = this;
                // ShowDialog blocks here until the dialog closes, while queued Progress updates
                // keep running in its modal loop.
                dlg.ShowDialog();
            }));
         
            return true;
        }

        private void DoCancel()
        {
            _m.WaitOne();
            try
            {
                // This check turns cancel into a no-op after End or an earlier cancel, so
                // SetOperationCancelled runs at most once per Start.
                if (!_finished)
                {
                    ExcelLib.SetOperationCancelled();
                    _finished = true;

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Skips a dialog that is already closing or is not visible.
                        if ((!dlg.IsClosing) && dlg.IsVisible)
                        {
                            dlg.Close();
                        }
                    }));
                }
            }
            finally
            {
                _m.ReleaseMutex();
            }

            return;
        }

        public new bool SetDescription(string descr)
        {
            _title = descr;
            return ! _finished;
        }

        public new bool Progress(double val)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Converts the fraction to a percent for the binding; for example, 0.37 becomes
                // 37.
                ProgressValue = val * 100.0;
                RaisePropertyChanged("ProgressValue");
            }));
            return !_finished;
        }

        public new bool ChangeState(bool indetermined)
        {
            return !_finished;
        }

        public new void End()
        {
            _m.WaitOne();
            _finished = true;
            _m.ReleaseMutex();

            // Send is the highest dispatcher priority, so the close runs ahead of queued Progress
            // updates. If the dialog has not been shown yet, the polling loop sees _finished and
            // never shows it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                if (dlg.IsVisible)
                {
                    dlg.Close();
                }
            }));
        }
    }
}
