using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;

namespace OfficeSuite.Organizer.Wpf.Extensions;

internal static class ListBoxExtensions
{
    /// <summary>
    /// Scrolls the item into view and completes once the list has laid itself out, so the item's
    /// container has been generated.
    /// </summary>
    public static async Task ScrollIntoViewAsync(this ListBox listBox, object item)
    {
        listBox.ScrollIntoView(item);
        await listBox.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Loaded);
    }
}
