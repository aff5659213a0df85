using System;
using System.IO;
using System.Reflection;
using PDF.Controls.JavaScript;

namespace PDF.Controls.JavaScript
{
    /// <summary>
    /// API of the static javascript engine in a class for use in multiple classes
    /// </summary>
    public class JavaScriptEngine
    {
        /// <summary>
        /// One callback and one queue per process. Calling Init again replaces both and drops every
        /// listener set before. The setters and Cleanup throw before the first Init.
        /// </summary>
        private static JSEngineCallback Callback;
        private static JSEventQueue EventQueue;

        /// <summary>
        /// Initialize the javascript engine See also <see cref="SetConsoleListener"/>
        /// </summary>
        public static void Init(ResourceManagerEx resourceManager, bool postponeInitEvents)
        {
            Callback = new JSEngineCallback();
            EventQueue = JSEventQueue.Create(resourceManager, GetSetupScriptPaths(), Callback, postponeInitEvents);
        }

        /// <summary>
        /// Sets the listener that will be called when the JavaScriptEngine gets a response back.
        /// </summary>
        /// <param name="listener"> The JavaScript event. </param>
        public static void SetConsoleListener(IJSEngineConsoleListener listener)
        {
            // Forwards to the current callback, so it must be called after Init.
            Callback.SetConsoleListener(listener);
        }

        public static void SetAppListener(IJSEngineAppListener listener)
        {
            Callback.SetAppListener(listener);
        }

        public static void SetFieldListener(IJSEngineFieldListener listener)
        {
            Callback.SetFieldListener(listener);
        }

        public static void SetDocListener(IJSEngineDocListener listener)
        {
            Callback.SetDocListener(listener);
        }

        public static void SetInfoProvider(IJSEngineInfoProvider infoProvider)
        {
            Callback.SetInfoProvider(infoProvider);
        }

        public static JSEventQueue GetEventQueue()
        {
            return EventQueue;
        }

        /// <summary>
        /// Notifies the engine that it is safe to close the console windows.
        /// </summary>
        public static void Cleanup()
        {
            // Only stops callbacks. The event queue is left as it is.
            Callback.Cleanup();
        }
        /// <summary>
        /// Retrieve paths to PDFNet JS resource files.
        /// </summary>
        private static String[] GetSetupScriptPaths()
        {
            // Scripts are found next to this assembly, not in the working directory. The paths are
            // built whether or not the files exist.
            string filepath = Assembly.GetExecutingAssembly().Location;
            filepath = Path.GetDirectoryName(filepath);
            filepath += @"\Resources\JS\";
            string[] setupFiles =
            {
                filepath + "config.js",
                filepath + "app.js",
                filepath + "console.js",
                filepath + "color.js",
                filepath + "glob.js",
                filepath + "doc.js",
                filepath + "field.js",
                filepath + "util.js",
                filepath + "form.js"
            };
            return setupFiles;
        }
    }
}
