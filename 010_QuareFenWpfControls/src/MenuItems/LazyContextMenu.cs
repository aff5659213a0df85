/*
 * Context menu that, on opening, has its lazy content loader populate it from the DeferredContent
 * template. It then points each top-level MenuItem's CommandTarget at the element focused in the
 * placement target's window at that moment.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace QuareFen.Wpf.Controls.MenuItems;

[ContentProperty("DeferredContent")]
public class LazyContextMenu : ContextMenu, ILazyLoadableControl
{
    private readonly ILazyContentLoader lazyContentLoader;

    public LazyContextMenu()
    {
        lazyContentLoader = new LazyContentLoader<LazyContextMenu>(this);
    }

    public DataTemplate DeferredContent { get; set; }

    protected override void OnOpened(RoutedEventArgs e)
    {   
        // Population runs before command targets are set, so any items the loader adds are
        // included in the loop below.
        lazyContentLoader.Populate();
        SetCommandTargetFromFocusedElement();

        base.OnOpened(e);
    }

    private void SetCommandTargetFromFocusedElement()
    {
        var window = PlacementTarget != null ? Window.GetWindow(PlacementTarget) : null;

        // Without a placement target, an owning window or a focused element, existing command
        // targets are left unchanged.
        if (window == null)
        {
            return;
        }

        var focus = FocusManager.GetFocusedElement(window);

        if (focus == null)
        {
            return;
        }

        // Get all MenuItems from Items collection
        foreach (var menuItem in Items.OfType<MenuItem>())
        {
            menuItem.CommandTarget = focus;
        }
    }
}
