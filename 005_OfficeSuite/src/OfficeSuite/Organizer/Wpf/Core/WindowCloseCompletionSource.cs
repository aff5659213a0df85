using System;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Core
{
    /// <summary>
    /// A task that completes once the given window has closed; it does not close the window itself.
    /// </summary>
    public class WindowCloseCompletionSource
    {
        private readonly TaskCompletionSource<object> completion = new TaskCompletionSource<object>();

        public WindowCloseCompletionSource(Window window)
        {
            window.Closed += Window_Closed;
        }

        public Task Task => completion.Task;

        private void Window_Closed(object sender, EventArgs e)
        {
            ((Window)sender).Closed -= Window_Closed;
            completion.TrySetResult(null);
        }
    }
}
