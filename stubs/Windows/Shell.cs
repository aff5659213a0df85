// Stand-in for the Windows Runtime's taskbar API (Windows.UI.Shell): the shell is not rebuilt. The process
// has no taskbar to pin to, so, as on a Windows without the API, pinning is not supported and nothing is pinned.
using System.Threading.Tasks;
using global::Windows.Foundation;

namespace Windows.UI.Shell
{
    public sealed class TaskbarManager
    {
        private TaskbarManager()
        {
        }

        public static TaskbarManager GetDefault() => new TaskbarManager();

        public bool IsSupported => false;

        public bool IsPinningAllowed => false;

        public IAsyncOperation<bool> IsCurrentAppPinnedAsync() => new TaskAsyncOperation<bool>(Task.FromResult(false));

        public IAsyncOperation<bool> RequestPinCurrentAppAsync() => new TaskAsyncOperation<bool>(Task.FromResult(false));
    }
}
