/*
 * Owns a pointer to the native event queue; Create constructs the object, runs Init with the
 * resource manager, setup scripts and callback, and returns it after Error.ThrowIfError checks
 * Init's status. CreateJSEngine is virtual so that a subclass can swap the factory it calls.
 * Dispose and ReleaseQueue both hand teardown to gia.
 */
namespace PDF
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class JSEventQueue: IDisposable
    {
        protected unsafe CPdfJSEventQueue* m_pEventQueue;

        private void ReleaseQueue()
        {
            this.gia();
        }

        protected unsafe JSEventQueue()
        {
            // Starts as null; GetEventQueue hands back whatever is stored here, null included.
            this.m_pEventQueue = (CPdfJSEventQueue*) 0L;
        }

        protected virtual unsafe int CreateJSEngine(IJSEngineCallback callback, IPdfEnvironment* environment, CPdfJSEngine** engine)
        {
            return Module1.dkr(callback, environment, engine);
        }

        public static JSEventQueue Create(ResourceManager resourceManager, string[] setupScriptPaths, IJSEngineCallback callback, [MarshalAs(UnmanagedType.U1)] bool postponeInitEvents)
        {
            var instance = new JSEventQueue();
            Error.ThrowIfError(instance.Init(resourceManager, setupScriptPaths, callback, postponeInitEvents));
            return instance;
        }

        public unsafe CPdfJSEventQueue* GetEventQueue()
        {
            return this.m_pEventQueue;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call gia, so the disposing flag changes nothing here.
            if (disposing)
            {
                this.gia();
                return;
            }
            this.gia();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
