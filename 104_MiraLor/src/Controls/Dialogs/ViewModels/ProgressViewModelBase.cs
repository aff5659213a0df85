using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using Microsoft.Win32;
using QuareFen.Framework.Wpf.CommandWpf;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.Interfaces;
using MiraLor.Services;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    /// <summary>
    /// Serves as a base class for progress view models.
    /// </summary>
    public abstract class ProgressViewModelBase : DialogViewModelBase, INotifyPropertyChanging
    {
        /// <summary>
        /// Created on first read so the same command instance is handed to every binding.
        /// </summary>
        private ICommand loadedCommand;

        /// <summary>
        /// Command executed when the view that is bound to this view model is loaded.
        /// </summary>
        public virtual ICommand LoadedCommand => loadedCommand ??= new RelayCommand<IDialogWindow>(OnLoaded);

        /// <summary>
        /// Provides a common cancellation token security.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Provides a common cancellation token.
        /// </summary>
        private CancellationToken ct;

        /// <summary>
        /// Represents message when the progress is cancel.
        /// </summary>
        private bool isCancelled;

        /// <summary>
        /// Provides a cancel command that will be executed when the cancel button is pressed.
        /// </summary>
        private ICommand cancelCommand;

        /// <summary>
        /// Represents if the progress has been cancelled or not.
        /// </summary>
        public bool IsCancelled => isCancelled;

        /// <summary>
        /// Gets or sets the cancellation token.
        /// </summary>
        public CancellationToken CancellationToken
        {
            // Stays default, so it can never be cancelled, until LoadCancellationToken runs or a
            // token is assigned here.
            get => ct;
            set
            {
                // A token assigned here is not linked to the internal source, so Cancel does not
                // cancel it.
                ct = value;
            }
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new RelayCommand(Cancel);

        /// <summary>
        /// Cancels the current operation.
        /// </summary>
        protected virtual void Cancel()
        {
            // Set before signalling the source so that code reacting to cancellation already sees
            // IsCancelled as true.
            isCancelled = true;
            // Null-conditional because Cancel can run before LoadCancellationToken, for example
            // when the window closes early; the flag is still set then.
            cts?.Cancel();
        }

        /// <summary>
        /// Loads the cancellation security tokens.
        /// </summary>
        protected void LoadCancellationToken()
        {
            // Each call replaces the source without disposing the previous one, and tokens taken
            // from the old source are not cancelled by later calls to Cancel.
            cts = new();
            ct = cts.Token;
        }

        /// <summary>
        /// Executes some operations after the view is loaded.
        /// </summary>
        /// <param name="dialogWindow">Current dialog window.</param>
        protected virtual void OnLoaded(IDialogWindow dialogWindow)
        {
            // Prevent unnecessary executions in overridden methods.
        }

        #region INotifyPropertyChanging implementation

        /// <summary>
        /// Notifies the upper layers that a property's value will change.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Notifies the upper layers that a property's value will change.
        /// </summary>
        /// <param name="propertyName">The name of the property that the value was
        ///     changed.</param>
        public void OnPropertyChanging(string propertyName)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a null invocation.
            PropertyChangingEventHandler propertyChanging = PropertyChanging;
            OnPropertyChanging(propertyChanging, propertyName);
        }

        /// <summary>
        /// Notifies the upper layers that a property's value has changed.
        /// </summary>
        /// <param name="propertyChanging">Event that notifies that the value will change.</param>
        /// <param name="propertyName">The name of the property that the value was
        ///     changed.</param>
        private void OnPropertyChanging(PropertyChangingEventHandler propertyChanging,
            string propertyName)
        {
            propertyChanging?.Invoke(this, new(propertyName));
        }

        #endregion
    }
}
