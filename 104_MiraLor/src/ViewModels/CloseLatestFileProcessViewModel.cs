using System;
using System.Diagnostics;
using System.Windows.Threading;
using QuareFen.Localization.Resources;

namespace MiraLor.ViewModels
{
    /// <summary>
    /// Waits for the process that has a newer version of the drive file open to end, so that the
    /// file can be restored to that version.
    /// </summary>
    public class CloseLatestFileProcessViewModel : ViewModelBase
    {
        private bool isProcessExited;

        public CloseLatestFileProcessViewModel(Dispatcher dispatcher, Process process)
        {
            process.EnableRaisingEvents = true;
            process.Exited += (sender, e) => dispatcher.BeginInvoke(new Action(OnProcessExited));
            if (process.HasExited)
            {
                isProcessExited = true;
            }
        }

        public event EventHandler ProcessExited;

        public string Title => SharedStrings.AnotherDriveFileVersionFoundTitle;

        public string Message => SharedStrings.WaitingCurrentChangedVersionToClose;

        public bool IsProcessExited
        {
            get => isProcessExited;
            private set => SetProperty(ref isProcessExited, value);
        }

        private void OnProcessExited()
        {
            IsProcessExited = true;
            ProcessExited?.Invoke(this, EventArgs.Empty);
        }
    }
}
