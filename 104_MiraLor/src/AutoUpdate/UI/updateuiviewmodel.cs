/*
 * Drives the update dialog and also acts as NetSparkle's download-progress sink. At most one
 * dialog is held in _dialog at a time. A Show method builds it only when none exists and binds it
 * to this view model. The dialog's Closed handler, or ForceClose, clears the field so that the
 * next call builds a fresh window. The install and skip commands close the dialog and then raise
 * InstallAndRelaunch or SkipUpdate, leaving the actual work to subscribers. Progress and readiness
 * are exposed as change-notifying properties for the bound view.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Input;
using MiraLor.AutoUpdate.UI;
using NetSparkle.Interfaces;
using Prism.Commands;

namespace MiraLor.AutoUpdate.UI
{
    internal class UpdateUIViewModel : ViewModelBase, INetSparkleDownloadProgress
    {
        private Visibility _progressVisible = Visibility.Collapsed;
        private bool _readyToInstall;
        private double _progressTotal;
        private double _progressValue;
        /// <summary>
        /// The open dialog, or null when none is shown. It is cleared by _dialog_Closed or
        /// ForceClose.
        /// </summary>
        private TileWindow _dialog;

        DelegateCommand installCommand;
        DelegateCommand skipCommand;

        /// <summary>
        /// Raised only after the dialog has been closed. Subscribers perform the install or the
        /// skip.
        /// </summary>
        public event EventHandler InstallAndRelaunch;
        public event EventHandler SkipUpdate;

        public UpdateUIViewModel()
        {
            InitCommands();
        }

        public ICommand InstallCommand
        {
            get { return installCommand; }
        }

        public ICommand SkipCommand
        {
            get { return skipCommand; }
        }

        /// <summary>
        /// Each setter below raises a change notification only when the value really changes, so
        /// repeated progress reports with the same numbers cause no rebinding.
        /// </summary>
        public Visibility ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                if (_progressVisible != value)
                {
                    _progressVisible = value;
                    NotifyPropertyChanged("ProgressVisible");
                }
            }
        }

        public bool ReadyToInstall
        {
            get { return _readyToInstall; }
            set
            {
                if (_readyToInstall != value)
                {
                    _readyToInstall = value;
                    NotifyPropertyChanged("ReadyToInstall");
                }
            }
        }

        public double ProgressTotal
        {
            get { return _progressTotal; }
            set
            {
                if (_progressTotal != value)
                {
                    _progressTotal = value;
                    NotifyPropertyChanged("ProgressTotal");
                }
            }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (_progressValue != value)
                {
                    _progressValue = value;
                    NotifyPropertyChanged("ProgressValue");
                }
            }
        }

        public void ShowInstallDialog(string releaseNotes = null)
        {
            // An existing dialog is reused, and release notes are applied only when the dialog is
            // created. Notes passed while a dialog is already open are ignored.
            if (_dialog == null)
            {
                var dialog = new ReleaseNotesDialog { DataContext = this };
                _dialog = dialog;
                if (releaseNotes != null)
                {
                    // Every occurrence of "<body" is rewritten. For example, "<body>" becomes
                    // "<body oncontextmenu='return false;' >", which stops the page's context
                    // menu.
                    var detailsWithRightClickDisabled = releaseNotes.Replace("<body", "<body oncontextmenu='return false;' ");
                    dialog.DetailsView.Html = detailsWithRightClickDisabled;
                }
                _dialog.Closed += _dialog_Closed;
            }
            // Modal, so this call blocks until the dialog closes. The default-browser variant
            // below uses Show and returns immediately.
            _dialog.ShowDialog();
        }

        public void ShowInstallDialogWithDefaultBrowser(string releaseNotes = null)
        {
            if (_dialog == null)
            {
                var dialog = new ReleaseNotesDialogWithDefaultBrowser { DataContext = this };
                _dialog = dialog;
                if (releaseNotes != null)
                {
                    var detailsWithRightClickDisabled = releaseNotes.Replace("<body", "<body oncontextmenu='return false;' ");
                    dialog.DetailsView.NavigateToString(detailsWithRightClickDisabled);
                }
                _dialog.Closed += _dialog_Closed;
            }
            _dialog.Show();
        }

        public void CallInstaller()
        {
            // Expects a dialog to be open, because _dialog is used without a null check. Closing
            // first lets the Closed handler clear the field before subscribers react.
            _dialog.Close();
            InstallAndRelaunch?.Invoke(this, EventArgs.Empty);
        }

        public void SkipThisUpdate()
        {
            _dialog.Close();
            SkipUpdate?.Invoke(this, EventArgs.Empty);
        }

        public void ChangeDownloadState(bool signatureValid)
        {
            // Install readiness follows the signature result, so an invalid signature leaves the
            // dialog not ready. The progress bar is hidden in either case.
            ReadyToInstall = signatureValid;
            ProgressVisible = Visibility.Collapsed;
        }

        public void ForceClose()
        {
            // The field is copied to a local because Close can raise Closed, whose handler sets
            // _dialog to null before DataContext is cleared.
            var dialog = _dialog;
            dialog.Close();
            dialog.DataContext = null;
            _dialog = null;
        }

        public void OnClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The long byte counts become doubles for binding. For example, a total of 1,048,576
            // with 524,288 received shows the bar half full.
            ProgressTotal = e.TotalBytesToReceive;
            ProgressValue = e.BytesReceived;
        }

        /// <summary>
        /// Resets the dialog to the downloading state: not ready and progress visible. A new modal
        /// dialog is opened only if none exists; an open one simply picks up the changed bound
        /// properties.
        /// </summary>
        public void ShowDialog()
        {
            ReadyToInstall = false;
            ProgressVisible = Visibility.Visible;
            if (_dialog == null)
            {
                ShowInstallDialog();
            }
        }

        /// <summary>
        /// Unsubscribing and clearing the field means the next Show call builds a new window
        /// instead of reusing a closed one.
        /// </summary>
        void _dialog_Closed(object sender, EventArgs e)
        {
            _dialog.Closed -= _dialog_Closed;
            _dialog = null;
        }

        private void InitCommands()
        {
            // The commands have no can-execute predicate, so Prism reports them as always
            // executable.
            installCommand = new DelegateCommand(CallInstaller);
            skipCommand = new DelegateCommand(SkipThisUpdate);
        }
    }
}
