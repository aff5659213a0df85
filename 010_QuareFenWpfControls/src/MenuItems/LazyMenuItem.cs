/*
 * Menu item that has a lazy loader populate it from the DeferredContent template each time its
 * submenu opens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QuareFen.Wpf.Controls.MenuItems;

[ContentProperty("DeferredContent")]
public class LazyMenuItem : MenuItem, ILazyLoadableControl
{
    private readonly MenuItem dummyItem;
    private readonly ILazyContentLoader lazyContentLoader;

    public DataTemplate DeferredContent { get; set; }

    public LazyMenuItem()
    {
        // The collapsed placeholder gives the item a child, so WPF treats it as a submenu header.
        // That lets OnSubmenuOpened fire before any real content exists.
        dummyItem = new MenuItem
        {
            Visibility = Visibility.Collapsed,
        };
        Items.Add(dummyItem);

        lazyContentLoader = new LazyContentLoader<LazyMenuItem>(this);
    }

    protected override void OnSubmenuOpened(RoutedEventArgs e)
    {
        lazyContentLoader.Populate();

        base.OnSubmenuOpened(e);
    }

    protected override void OnSubmenuClosed(RoutedEventArgs e)
    {
        base.OnSubmenuClosed(e);
    }

}
