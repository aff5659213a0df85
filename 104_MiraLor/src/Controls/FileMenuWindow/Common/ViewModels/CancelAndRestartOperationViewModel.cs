/*
 * Wraps a CancelAndRestartOperation and mirrors its Processing flag into the bindable Syncing
 * property.
 */
using System.Threading;
using QuareFen.Threading.Tasks;
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public class CancelAndRestartOperationViewModel : BindableBase
    {
        #region Fields

        private CancelAndRestartOperation cancelAndRestartOperation;
        private bool syncing;

        #endregion

        #region Constructor

        public CancelAndRestartOperationViewModel()
        {
            cancelAndRestartOperation = new CancelAndRestartOperation();
        }

        #endregion

        #region Properties

        public bool Syncing
        {
            get { return syncing; }
            private set { SetProperty(ref syncing, value); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Callers keep the returned token source and hand the same instance back to EndOperation.
        /// </summary>
        public CancellationTokenSource BeginOperation()
        {
            var cts = cancelAndRestartOperation.BeginOperation();
            // Syncing is copied from Processing after each call rather than toggled, so the bound
            // value always matches what the wrapped operation reports, including when operations
            // overlap.
            Syncing = cancelAndRestartOperation.Processing;
            return cts;
        }

        public void EndOperation(CancellationTokenSource cancellationTokenSource)
        {
            // The token source passed here should be the one BeginOperation returned.
            cancelAndRestartOperation.EndOperation(cancellationTokenSource);
            Syncing = cancelAndRestartOperation.Processing;
        }

        #endregion
    }
}
