using System.Windows.Threading;

namespace PDF.Controls
{
    /// <summary>
    /// How much a message that the PDF controls log matters.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Release,
        Error
    }

    /// <summary>
    /// The PDF controls' host of the engine: the engine's actions run on the dispatcher of the UI
    /// thread that made it, and its own tasks in the background unless the host asks otherwise; it
    /// keeps the decoded XObjects up to the cache size it is given. A product subclasses it for its
    /// OCR data folder and its log.
    /// </summary>
    public class Environment : PDF.Environment
    {
        private readonly Dispatcher mDispatcher;

        private readonly int mXObjectCacheSize;

        public Environment(Dispatcher dispatcher, int xObjectCacheSize, string productName)
            : this(dispatcher, xObjectCacheSize, productName, true)
        {
        }

        public Environment(Dispatcher dispatcher, int xObjectCacheSize, string productName, bool backgroundTasks)
            : base(false, backgroundTasks)
        {
            mDispatcher = dispatcher;
            mXObjectCacheSize = xObjectCacheSize;
            ProductName = productName;
        }

        public string ProductName { get; }

        /// <summary>
        /// Whether the host is the PDF editor rather than a viewer.
        /// </summary>
        public bool IsEditor { get; set; }

        public override int XObjectCacheSize => mXObjectCacheSize;

        /// <summary>
        /// The folder of the text recognizer's language data; none unless a product names one.
        /// </summary>
        public virtual string TesseractDir => null;

        public virtual void Log(LogLevel level, string message)
        {
            System.Diagnostics.Trace.WriteLine(message, level.ToString());
        }

        protected override void RunOnUIThread(IAction action)
        {
            mDispatcher.BeginInvoke(new System.Action(action.Run));
        }
    }
}
