using System;
using System.Linq;
using System.Windows;
using Fluent;
using QuareFen.Wpf.Controls.Behaviors;
using Microsoft.Xaml.Behaviors;
using MenuItem = Fluent.MenuItem;

namespace QuareFen.Wpf.Controls.MenuItems;

/// <summary>
/// Ribbon menu group that gives every Fluent MenuItem the submenu-opening behaviour, and optionally
/// a close-parent behaviour.
/// </summary>
public class FluentMenuGroupItem : MenuGroupItem
{
    public bool CloseMenuItemParentDropDownButton { get; set; }

    /// <summary>
		/// Порождает новый объект <see cref="T:System.Windows.Controls.MenuItem"/>, являющийся контейнером для использования с текущим объектом. 
		/// </summary>
		/// <returns>
		/// Новый объект <see cref="T:System.Windows.Controls.MenuItem"/>, являющийся контейнером для использования с текущим объектом.
		/// </returns>
		protected override DependencyObject GetContainerForItemOverride()
    {
        // Generated containers get the behaviours here, because they never go through AddChild or
        // OnInitialized.
        var item = new MenuItem();
            
        AddBehaviorsIfNeeded(item);
            
        return item;
    }

    /// <summary>Вызывает <see cref="E:System.Windows.FrameworkElement.Initialized"/>.</summary>
    /// <param name="e">Аргументы события.</param>
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        // Covers items declared directly in XAML that were added before initialization finished.
        foreach (var item in Items.OfType<MenuItem>())
        {
            AddBehaviorsIfNeeded(item);
        }
    }

    protected override void AddChild(object value)
    {
        if (value is MenuItem menuItem)
        {
            AddBehaviorsIfNeeded(menuItem);
        }

        base.AddChild(value);
    }

    /// <summary>
    /// Возвращает значение, показывающее, является ли указанный элемент (на входе) собственным контейнером.
    /// </summary>
    /// <param name="item">Тестируемый объект</param>
    /// <returns><see langword="true"/> if the item is (or is eligible to be) its own container; otherwise, <see langword="false"/>.</returns>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        // Only Fluent menu items count as their own containers; anything else is wrapped in a new
        // Fluent MenuItem.
        return item is MenuItem;
    }

    private void AddBehaviorsIfNeeded(MenuItem menuItem)
    {
        var behaviors = Interaction.GetBehaviors(menuItem);

        // The submenu behaviour marks an item as already handled, so repeated calls never add
        // duplicates. The close behaviour is skipped if the submenu one exists, even when the flag
        // was set later.
        if (!behaviors.OfType<OpenSubMenuItemBehavior>().Any())
        {
            behaviors.Add(new OpenSubMenuItemBehavior());

            // Read when the behaviours are added, so setting the flag afterwards does not affect
            // items already handled.
            if (CloseMenuItemParentDropDownButton)
            {
                behaviors.Add(new CloseMenuItemParentDropDownButtonBehavior());
            }
        }
    }
}
