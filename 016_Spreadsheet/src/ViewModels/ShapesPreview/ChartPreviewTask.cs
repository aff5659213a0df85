/*
 * Runs a chart modification delegate while holding the shape editor lock, and skips it if the
 * callback already reports cancellation. Execute returns true only when the modification ran and
 * no cancellation was reported afterwards, and it calls onEnd whether or not the work was skipped.
 */
using System;

namespace Spreadsheet.ViewModels.ShapesPreview
{
    class ChartPreviewTask : LibraryAsyncTask
    {
        #region fields
        private Action<DocumentLibrary.IUIAsyncCallback> _chartModification;
        #endregion

        #region constructors
        public ChartPreviewTask(Action<DocumentLibrary.IUIAsyncCallback> chartModification)
        {
            _chartModification = chartModification;
        }
        #endregion

        #region LibraryAsyncTask
        public override bool Execute(DocumentLibrary.IUIAsyncCallback callback)
        {
            bool result = false;

            if (!callback.isDrawingCanceled())
            {
                // The finally block releases the lock even if the delegate throws, so other lock
                // users are not blocked forever.
                ShapeEditorChangeLock.Acquire();
                try
                {
                    _chartModification(callback);
                }
                finally
                {
                    ShapeEditorChangeLock.Release();
                }

                // Cancellation is checked again because a cancel that arrives during the
                // modification must still make the result false.
                result = !callback.isDrawingCanceled();
            }

            callback.onEnd();

            return result;
        }
        #endregion
    }
}
