/*
 * Sets a Selector's ItemsSource through an attached property while the bindings on SelectedValue,
 * SelectedItem and SelectedIndex are detached. Replacing the items makes the selector reset its
 * selection. With the bindings cleared, that reset is not written back to their sources.
 * Re-applying each binding afterwards takes the source value again.
 */
using System.Windows.Data;
using System.Collections;
using System.Windows;
using System.Windows.Controls.Primitives;
namespace MiraLor.Utils.AttachedBehaviors;

public static class PreserveSelectionBehavior
{
    public static void SetItemsSource(UIElement element, IEnumerable value)
            => element.SetValue(ItemsSourceProperty, value);

    public static IEnumerable GetItemsSource(UIElement element)
        => (IEnumerable)element.GetValue(ItemsSourceProperty);

    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable),
            typeof(PreserveSelectionBehavior), new PropertyMetadata(null, ItemsSourcePropertyChanged));

    private static void ItemsSourcePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        if (element is Selector selector)
        {
            PreserveBindings(
                () => selector.ItemsSource = e.NewValue as IEnumerable,
                selector, 
                Selector.SelectedValueProperty, Selector.SelectedItemProperty, Selector.SelectedIndexProperty
            );
        }
    }

    /// <summary>
    /// The finally block restores the bindings even when setting ItemsSource throws, so the
    /// selector is not left unbound.
    /// </summary>
    private static void PreserveBindings(Action setItemsSource, DependencyObject target, params DependencyProperty[] props)
    {
        var bindings = PreserveBindings(target, props);
        try
        {
            setItemsSource();
        }
        finally
        {
            RestoreBindings(target, bindings);
        }
    }

    /// <summary>
    /// Stores an entry for every property, with a null Binding where none was set, and clears each
    /// property in array order.
    /// </summary>
    private static List<CachedBinding> PreserveBindings(DependencyObject obj, params DependencyProperty[] props)
    {
        var bindings = new List<CachedBinding>();
        foreach (var prop in props)
        {
            var binding = BindingOperations.GetBinding(obj, prop);
            bindings.Add(new CachedBinding() { Binding = binding , Prop = prop });
            BindingOperations.ClearBinding(obj, prop);
        }

        return bindings;
    }

    /// <summary>
    /// Skips entries without a cached binding and reapplies the rest in the order they were taken:
    /// SelectedValue, SelectedItem, then SelectedIndex.
    /// </summary>
    private static void RestoreBindings(DependencyObject target, List<CachedBinding> bindings)
        => bindings
            .Where(cachedBinding => cachedBinding.Binding is not null)
            .ToList()
            .ForEach(cachedBinding => BindingOperations.SetBinding(target, cachedBinding.Prop, cachedBinding.Binding));

    private struct CachedBinding
    {
        public Binding Binding { get; set; }
        public DependencyProperty Prop { get; set; }
    }
}
