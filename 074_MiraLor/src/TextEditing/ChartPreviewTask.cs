/*
 * Wraps a chart change as a library task, and carries optional layout, style, color and chart-type
 * selections in a small event-args class. Execute runs the change only if drawing is not already
 * cancelled, holds the shared shape-editor lock while it runs, and then signals the end to the
 * callback.
 */
using System;
using DocumentLibrary;

namespace TextEditing {
    internal class ChartPreviewEventArgs {
        public uint? LayoutIndex { get; set; }
        public int? StyleIndex { get; set; }
        public uint? ColorIndex { get; set; }
        public InsertType? ChartType { get; set; }
    }

    internal class ChartPreviewTask : LibraryAsyncTask {
        private Action<DocumentLibrary.IUIAsyncCallback> _chartModification;

        public ChartPreviewTask(Action<DocumentLibrary.IUIAsyncCallback> chartModification) {
            this._chartModification = chartModification;
        }

        public override bool Execute(DocumentLibrary.IUIAsyncCallback callback) {
            bool apply = false;
            if (!callback.isDrawingCanceled()) {
                ShapeEditorChangeLock.Acquire();
                try {
                    // The finally releases the lock even if the change throws, so later
                    // ShapeEditorChangeLock users are not blocked. A throw still skips the onEnd
                    // call below.
                    _chartModification(callback);
                } finally { 
                    ShapeEditorChangeLock.Release();
                }
                apply = !callback.isDrawingCanceled();
            }
            callback.onEnd();
            // True only when the change ran and was not cancelled.
            return apply;
        }
    }
}
