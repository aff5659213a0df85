// Stand-in for CefSharp (the Chromium host is not served here): the browser commands that the suite
// calls as extension methods. Each goes to the browser's focused or main frame, or its host; with no
// browser created, it does nothing.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// The browser process's threads: work that must run on its UI thread is started through
    /// UIThreadTaskFactory (with no engine, on the default scheduler).
    /// </summary>
    public static class Cef
    {
        public static TaskFactory UIThreadTaskFactory { get; } = new TaskFactory(TaskScheduler.Default);
    }

    public static class WebBrowserExtensions
    {
        public static IFrame GetFocusedFrame(this IWebBrowser browser) => browser.GetBrowser()?.FocusedFrame;

        public static IFrame GetMainFrame(this IWebBrowser browser) => browser.GetBrowser()?.MainFrame;

        public static void Copy(this IWebBrowser browser) => browser.GetFocusedFrame()?.Copy();

        public static void Cut(this IWebBrowser browser) => browser.GetFocusedFrame()?.Cut();

        public static void Paste(this IWebBrowser browser) => browser.GetFocusedFrame()?.Paste();

        public static void SelectAll(this IWebBrowser browser) => browser.GetFocusedFrame()?.SelectAll();

        public static void Undo(this IWebBrowser browser) => browser.GetFocusedFrame()?.Undo();

        public static void Redo(this IWebBrowser browser) => browser.GetFocusedFrame()?.Redo();

        public static void Reload(this IWebBrowser browser, bool ignoreCache = false) => browser.GetBrowser()?.Reload(ignoreCache);

        public static void Print(this IWebBrowser browser) => browser.GetBrowser()?.GetHost()?.Print();

        public static void ReplaceMisspelling(this IWebBrowser browser, string word) => browser.GetBrowser()?.GetHost()?.ReplaceMisspelling(word);

        public static void AddWordToDictionary(this IWebBrowser browser, string word) => browser.GetBrowser()?.GetHost()?.AddWordToDictionary(word);

        public static void SetZoomLevel(this IWebBrowser browser, double zoomLevel) => browser.GetBrowser()?.GetHost()?.SetZoomLevel(zoomLevel);

        public static void ExecuteScriptAsync(this IWebBrowser browser, string script) => browser.GetMainFrame()?.ExecuteJavaScriptAsync(script);

        /// <summary>
        /// Runs the script once the page has loaded (at once if it already has).
        /// </summary>
        public static void ExecuteScriptAsyncWhenPageLoaded(this IWebBrowser browser, string script, bool oneTime = true)
        {
            var browserCore = browser.GetBrowser();
            if (browserCore != null && browserCore.HasDocument && !browserCore.IsLoading)
            {
                browser.ExecuteScriptAsync(script);
                return;
            }

            EventHandler<LoadingStateChangedEventArgs> handler = null;
            handler = (sender, args) =>
            {
                if (!args.IsLoading)
                {
                    if (oneTime)
                    {
                        browser.LoadingStateChanged -= handler;
                    }

                    browser.ExecuteScriptAsync(script);
                }
            };
            browser.LoadingStateChanged += handler;
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script, TimeSpan? timeout = null)
        {
            var frame = browser.GetMainFrame();
            if (frame == null)
            {
                throw new InvalidOperationException("The browser has not been created yet.");
            }

            return frame.EvaluateScriptAsync(script, timeout: timeout);
        }
    }
}
