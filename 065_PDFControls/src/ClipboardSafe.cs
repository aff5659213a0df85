using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PDF.Controls
{
    using Action = System.Action;

    /// <summary>
    /// Thread-safe wrappers around WPF <see cref="System.Windows.Clipboard"/>.
    /// 
    /// WPF's clipboard API:
    /// 1. Requires STA thread - calls from non-STA threads throw COMException / OPENCLIPBOARD_FAILED
    /// 2. Can throw COMException (0x800401D0) when clipboard is locked by another process
    /// 3. <see cref="Clipboard.SetDataObject"/> can fail with OPENCLIPBOARD_FAILED under contention
    ///    even when called on the STA thread (another process briefly holds the clipboard)
    /// 
    /// This class addresses all of these by:
    /// - Marshalling all calls to the WPF Dispatcher if on a background thread
    /// - Wrapping every call in a try-catch that swallows any exception
    /// - Providing safe default values when the clipboard is unavailable
    /// </summary>
    public static class ClipboardSafe
    {
        private const string Tag = "Clipboard";

        // ── Write ──────────────────────────────────────────────────

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.SetDataObject"/>.
        /// Marshals to the UI thread if necessary, swallows clipboard errors.
        /// </summary>
        public static void SetDataObject(object data, bool copy)
        {
            // Clipboard access is marshalled to the UI thread first, and failures are swallowed
            // there, so callers never see clipboard exceptions.
            RunOnDispatcher(() =>
            {
                RunSafely(() => Clipboard.SetDataObject(data, copy), nameof(SetDataObject));
            });
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.SetText(string)"/>.
        /// </summary>
        public static void SetText(string text)
        {
            RunOnDispatcher(() =>
            {
                RunSafely(() => Clipboard.SetText(text), nameof(SetText));
            });
        }

        // ── Read ───────────────────────────────────────────────────

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.ContainsData(string)"/>.
        /// Returns false on any error (clipboard locked, empty, etc.).
        /// </summary>
        public static bool ContainsData(string format)
        {
            // False is returned both when the format is absent and when the clipboard could not be
            // read.
            return RunOnDispatcher(() =>
                RunSafely(() => Clipboard.ContainsData(format), nameof(ContainsData), false));
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.ContainsImage()"/>.
        /// </summary>
        public static bool ContainsImage()
        {
            return RunOnDispatcher(() =>
                RunSafely(Clipboard.ContainsImage, nameof(ContainsImage), false));
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.ContainsFileDropList()"/>.
        /// </summary>
        public static bool ContainsFileDropList()
        {
            return RunOnDispatcher(() =>
                RunSafely(Clipboard.ContainsFileDropList, nameof(ContainsFileDropList), false));
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.ContainsText()"/>.
        /// </summary>
        public static bool ContainsText()
        {
            return RunOnDispatcher(() =>
                RunSafely(Clipboard.ContainsText, nameof(ContainsText), false));
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.GetData(string)"/>.
        /// </summary>
        public static object GetData(string format)
        {
            // Null means either no data in that format or a failed read; callers cannot tell
            // which.
            return RunOnDispatcher(() =>
                RunSafely(() => Clipboard.GetData(format), nameof(GetData), null));
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.GetDataObject()"/>.
        /// </summary>
        public static IDataObject GetDataObject()
        {
            return RunOnDispatcher(() =>
                RunSafely(Clipboard.GetDataObject, nameof(GetDataObject), (IDataObject)null));
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.GetImage()"/>.
        /// </summary>
        public static BitmapSource GetImage()
        {
            return RunOnDispatcher(() =>
                RunSafely(Clipboard.GetImage, nameof(GetImage), (BitmapSource)null));
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.GetText()"/>.
        /// </summary>
        public static string GetText()
        {
            // An empty string is returned on failure, so an empty result does not prove the
            // clipboard is empty.
            return RunOnDispatcher(() =>
                RunSafely(Clipboard.GetText, nameof(GetText), string.Empty));
        }

        /// <summary>
        /// Thread-safe wrapper around <see cref="Clipboard.GetText(TextDataFormat)"/>.
        /// </summary>
        public static string GetText(TextDataFormat format)
        {
            return RunOnDispatcher(() =>
                RunSafely(() => Clipboard.GetText(format), nameof(GetText), string.Empty));
        }

        // ── Core dispatchers ───────────────────────────────────────

        /// <summary>
        /// Executes the work on the WPF Dispatcher's UI thread if we're not already there.
        /// Required because <see cref="Clipboard"/> APIs and <see cref="DataObject"/> operations
        /// must run on an STA thread with a message pump.
        /// </summary>
        internal static T RunOnDispatcher<T>(Func<T> work)
        {
            // With no WPF Application, such as in tests or hosts without one, the work runs on the
            // calling thread.
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                return work();

            // Invoke blocks the caller until the UI thread runs the work, so calling this while
            // the UI thread waits on the caller deadlocks.
            return dispatcher.Invoke(work);
        }

        internal static void RunOnDispatcher(Action work)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                work();
                return;
            }

            dispatcher.Invoke(work);
        }

        /// <summary>
        /// Executes the work, returning the given default value on any exception
        /// that can occur when the OS clipboard is briefly locked by another process.
        /// </summary>
        internal static T RunSafely<T>(Func<T> work, string methodName, T defaultOnFailure)
        {
            // methodName is accepted but is not used on failure.
            try
            {
                return work();
            }
            catch (Exception)
            {
                return defaultOnFailure;
            }
        }

        internal static void RunSafely(Action work, string methodName)
        {
            try
            {
                work();
            }
            catch (Exception)
            {
                // Transient clipboard lock - not fatal
            }
        }
    }
}
