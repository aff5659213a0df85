/*
 * Process-wide mutex serializing shape-editor changes. Release must happen on the acquiring
 * thread.
 */
using System.Threading;

namespace TextEditing {
    static class ShapeEditorChangeLock {
        static Mutex _shapeEditorMutex = new Mutex();
        public static void Acquire() {
            _shapeEditorMutex.WaitOne();
        }
        public static void Release() {
            _shapeEditorMutex.ReleaseMutex();
        }
    }
}
