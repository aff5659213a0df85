/*
 * Wraps one shared Mutex so that shape editor changes run one at a time; a Mutex must be released
 * by the thread that acquired it.
 */
using System.Threading;

namespace Spreadsheet.ViewModels.ShapesPreview
{
    static class ShapeEditorChangeLock
    {
        static Mutex _shapeEditorMutex = new Mutex();

        public static void Acquire()
        {
            _shapeEditorMutex.WaitOne();
        }

        public static void Release()
        {
            _shapeEditorMutex.ReleaseMutex();
        }
    }
}
