/*
 * Abstract start, end and cancellation hooks for asynchronous UI work.
 */
namespace TextEditing {
    public abstract class IUIAsyncCallback {
        public abstract bool OnStart();
        public abstract void OnEnd(bool cancelled);
        public abstract bool IsCancelled();
    }
}
