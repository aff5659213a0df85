namespace OfficeSuite.Framework.Wpf;

using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Reflection;

public static class RichTextBoxExtensions
{
    private static PropertyInfo scrollViewerProperty;

    /// <summary>
    /// Handle RichTextBox scroll to document start.
    /// Solve the issue when we call `ScrollToHome` but the ScrollChanged event is not fired
    /// </summary>
    public static Task ScrollToHomeAsync(this RichTextBox richTextBox)
    {
        return richTextBox.ScrollAsync(() => richTextBox.ScrollToHome());
    }

    private static Task ScrollAsync(this RichTextBox richTextBox, Action scrollAction)
    {
        InitScrollViewPropertyInfo();
        
        var result = Task.CompletedTask;
        var scrollViewer = (ScrollViewer)scrollViewerProperty.GetValue(richTextBox);

        // Only a positive vertical offset waits for a scroll; a null ScrollViewer or an offset of
        // zero returns the completed task at once.
        if (scrollViewer?.ContentVerticalOffset > 0)
        {
            var tcs = new TaskCompletionSource<int>();
            result = tcs.Task;

            ScrollChangedEventHandler handler = null;
            handler = (s, e) =>
            {
                // The handler detaches itself on the first ScrollChanged, so each call completes
                // its task once and leaves no handler behind.
                scrollViewer.ScrollChanged -= handler;
                tcs.TrySetResult(0);
            };
            scrollViewer.ScrollChanged += handler;

            // The handler is attached before scrolling so a ScrollChanged raised during the call
            // is not missed.
            scrollAction();
        }

        return result;
    }

    private static void InitScrollViewPropertyInfo()
    {
        // The lookup runs once and is cached in a static field shared by all editors.
        if (scrollViewerProperty == null)
        {
            // Use reflection to access the ScrollViewer property because it is internal
            scrollViewerProperty = typeof(RichTextBox).GetProperty("ScrollViewer", BindingFlags.Instance | BindingFlags.NonPublic);
        }
    }
}
