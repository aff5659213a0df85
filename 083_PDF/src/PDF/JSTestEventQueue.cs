/*
 * Subclass whose only behavioral change is the engine factory, which calls dkx in place of dkr.
 */
namespace PDF
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    public class JSTestEventQueue : JSEventQueue
    {
        /// <summary>
        /// Static methods don't dispatch virtually, so callers must name JSTestEventQueue.Create to
        /// get this subclass, because JSEventQueue.Create still builds the base type.
        /// </summary>
        public static new JSEventQueue Create(ResourceManager resourceManager, string[] setupScriptPaths, IJSEngineCallback callback, [MarshalAs(UnmanagedType.U1)] bool postponeInitEvents)
        {
            var instance = new JSTestEventQueue();
            Error.ThrowIfError(instance.Init(resourceManager, setupScriptPaths, callback, postponeInitEvents));
            return instance;
        }

        protected override unsafe int CreateJSEngine(IJSEngineCallback callback, IPdfEnvironment* environment, CPdfJSEngine** engine)
        {
            return Module1.dkx(callback, environment, engine);
        }
    }
}
