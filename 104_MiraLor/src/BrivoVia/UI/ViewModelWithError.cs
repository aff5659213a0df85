/*
 * View-model base that turns an assigned exception into display state: a message, its visibility,
 * and whether the forget-password option shows. Setting Error discards task cancellations and, on
 * a real change, runs UpdateFromError before raising the Error notification.
 */
using MiraLor.Exceptions;
using OfficeSuite.BrivoVia.Data;
using System;
using System.Windows;

namespace MiraLor.BrivoVia.UI
{
    public class ViewModelWithError : ViewModelBase
    {
        private Exception _error;
        private string _errorMessage;
        private bool _forgetPasswordVisible;

        public Exception Error
        {
            get => _error;
            set
            {
                Exception err = value;
                // A TaskCanceledException counts as no error, so a canceled task clears any shown
                // message instead of reporting one.
                if (err is System.Threading.Tasks.TaskCanceledException)
                    err = null;

                // Reference comparison, so assigning the same exception instance again does
                // nothing.
                if (_error != err)
                {
                    _error = err;
                    UpdateFromError();
                    NotifyPropertyChanged(nameof(Error));
                }
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                _errorMessage = value;
                NotifyPropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// Computed from the field, so its change notification is raised by UpdateFromError, not by
        /// the ErrorMessage setter.
        /// </summary>
        public Visibility ErrorMessageVisibility =>
            _errorMessage == null ? Visibility.Collapsed : Visibility.Visible;

        public bool ForgetPasswordVisible
        {
            get => _forgetPasswordVisible;
            set
            {
                if (_forgetPasswordVisible != value)
                {
                    _forgetPasswordVisible = value;
                    NotifyPropertyChanged(nameof(ForgetPasswordVisible));
                }
            }
        }

        private void UpdateFromError()
        {
            if (Error != null)
            {
                // The error is still stored for BrivoViaCanceled, but no message is shown for it.
                ErrorMessage = Error is BrivoViaCanceled ? null : BrivoVia.Instance.GetMessageForError(Error);
                if (Error is MiraLor.BrivoVia.Errors.ServerCodeErrorException ex)
                {
                    // Within this class a later non-null error leaves this flag as it is; it is
                    // cleared only when Error becomes null.
                    if (ex.Code == ApiErrorCode.TwoFactorAuthenticationTheCodeVerificationFailed)
                    {
                        ForgetPasswordVisible = true;
                    }
                }
            }
            else
            {
                ErrorMessage = null;
                ForgetPasswordVisible = false;
            }

            NotifyPropertyChanged(nameof(ErrorMessageVisibility));
        }
    }
}
