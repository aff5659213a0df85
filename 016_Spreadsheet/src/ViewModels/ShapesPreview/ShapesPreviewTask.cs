/*
 * Connects a library task to .NET cancellation. Execute stores the CancellationToken and then runs
 * the wrapped LibraryAsyncTask with this object as its callback, so the library's
 * isDrawingCanceled and onStart checks read that token.
 */
using System.Threading;

namespace Spreadsheet.ViewModels.ShapesPreview
{
    /// <summary>
    /// An abstract callback with start, end and cancellation hooks.
    /// </summary>
    public abstract class IUIAsyncCallback
    {
        public abstract bool OnStart();
        public abstract void OnEnd(bool cancelled);
        public abstract bool IsCancelled();
    }

    public abstract class LibraryAsyncTask
    {
        public abstract bool Execute(DocumentLibrary.IUIAsyncCallback callback);
    }

    /// <summary>
    /// A cancellable task making use of the library interfaces for cancellation
    /// </summary>
    class ShapesPreviewTask : DocumentLibrary.IUIAsyncCallback
    {
        private LibraryAsyncTask _libTask;
        private System.Threading.CancellationToken _ct;

        public ShapesPreviewTask(LibraryAsyncTask libTask)
        {
            _libTask = libTask;
        }

        public void Execute(CancellationToken ct)
        {
            // The token has to be stored before the check below, because isDrawingCanceled reads
            // _ct. A default token never reports cancellation.
            _ct = ct;
            if (!isDrawingCanceled())
                _libTask.Execute(this);
        }

        #region Cancellation implementation

        public override bool isDrawingCanceled()
        {
            return _ct.IsCancellationRequested;
        }

        /// <summary>
        /// There is nothing to release here; ShapesPreviewManager disposes the token source.
        /// </summary>
        public override void onEnd()
        {
        }

        /// <summary>
        /// Returns false once cancellation is requested, which signals the library not to start
        /// drawing.
        /// </summary>
        public override bool onStart()
        {
            return !isDrawingCanceled();
        }

        #endregion
    }
}
