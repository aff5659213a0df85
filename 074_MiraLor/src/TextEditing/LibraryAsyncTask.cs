/*
 * Base for work that runs against a library async callback.
 */
using DocumentLibrary;

namespace TextEditing {
    public abstract class LibraryAsyncTask {
        public abstract bool Execute(DocumentLibrary.IUIAsyncCallback callback);
    }
}
