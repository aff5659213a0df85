/*
 * Items control for Fluent menus that manages its own menu behaviour. Each Fluent MenuItem it
 * holds gets an OpenSubMenuItemBehavior, plus a CloseMenuItemParentDropDownButtonBehavior when the
 * flag is set. This happens whether the item arrives as XAML content, was already in Items at
 * initialization, or is a generated container. Class-level mouse-capture handlers watch capture
 * held by the panel. When a click falls outside it, capture leaves its items, or focus moves
 * elsewhere, the panel closes its open submenus, releases capture and clears focus that points
 * into it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MahApps.Metro.ValueBoxes;
using Fluent;
using QuareFen.Wpf.Controls.Behaviors;
using Microsoft.Xaml.Behaviors;
using MenuItem = Fluent.MenuItem;

namespace QuareFen.Wpf.Controls.MenuItems;

public class FluentMenuItemPanel : ItemsControl
{
    static FluentMenuItemPanel()
    {
        // The panel is not its own focus scope, so focus on its items stays part of the
        // surrounding scope. Through Inherits, IME input is suspended for the panel and all its
        // descendants.
        FocusManager.IsFocusScopeProperty.OverrideMetadata(typeof (FluentMenuItemPanel),  
            new FrameworkPropertyMetadata(BooleanBoxes.FalseBox));
        InputMethod.IsInputMethodSuspendedProperty.OverrideMetadata(typeof (FluentMenuItemPanel),
            new FrameworkPropertyMetadata(BooleanBoxes.TrueBox, FrameworkPropertyMetadataOptions.Inherits));
        // Lost-capture is handled at class level, so every panel instance reacts without
        // subscribing itself.
        EventManager.RegisterClassHandler(typeof(FluentMenuItemPanel), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture));
        // The final true registers with handledEventsToo, so the outside-click handler still runs
        // when another handler has already marked the event handled.
        EventManager.RegisterClassHandler(typeof (FluentMenuItemPanel), Mouse.PreviewMouseDownOutsideCapturedElementEvent, new MouseButtonEventHandler(OnMouseDown), true);
    }

    public FluentMenuItemPanel()
    {
        FocusVisualStyle = null;
    }

    /// <summary>
    /// Read only when behaviours are attached, so the value must be set before items are added for
    /// it to take effect.
    /// </summary>
    public bool CloseMenuItemParentDropDownButton { get; set; }

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        // Covers items already in Items when initialization completes. The guard in
        // AddBehaviorsIfNeeded keeps items handled earlier by AddChild from getting duplicate
        // behaviours.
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
    /// Containers generated for data items get only the open behaviour, whatever
    /// CloseMenuItemParentDropDownButton says.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
        var item = new MenuItem();
            
        Interaction.GetBehaviors(item).Add(new OpenSubMenuItemBehavior());
            
        return item;
    }

    /// <summary>
    /// Any WPF MenuItem, Fluent or not, is used as its own container. Only Fluent MenuItems receive
    /// behaviours in AddChild and OnInitialized.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is System.Windows.Controls.MenuItem;
    }

    protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnIsKeyboardFocusWithinChanged(e);
            
        var focusedElement = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as Visual;
        var parent = focusedElement?.ParentOfType<FluentMenuItemPanel>();
        
        // The panel releases its mouse capture when it holds it and the focused element of its
        // focus scope is not inside this panel. That covers a different nearest
        // FluentMenuItemPanel ancestor, no such ancestor, or nothing focused at all.
        if (!ReferenceEquals(parent, this) && ReferenceEquals(Mouse.Captured, this))
        {
            Mouse.Capture(null);
        }
    }
        
    private static void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        var panel = sender as FluentMenuItemPanel;

        // This event is raised on the capturing element when a click lands outside it. Both checks
        // confirm this panel is the capturer and the source before everything closes.
        if (ReferenceEquals(Mouse.Captured, panel) && ReferenceEquals(e.OriginalSource, (panel)))
        {
            panel.ForceCloseAll();
        }
    }

    private static void OnLostMouseCapture(object sender, MouseEventArgs e)
    {
        var panel = sender as FluentMenuItemPanel;

        // Nothing happens while the panel still holds capture.
        if (!ReferenceEquals(Mouse.Captured, panel))
        {
            if (ReferenceEquals(e.OriginalSource, panel))
            {
                // panel lost capture

                var isDescendant = IsDescendant(panel, Mouse.Captured as DependencyObject);
                    
                // The panel itself lost capture. It closes if no element now holds capture, or if
                // the new holder's nearest panel is not this one. Capture passed to one of its own
                // items keeps the menus open.
                if (Mouse.Captured == null || !isDescendant)
                {
                    panel.ForceCloseAll();
                    e.Handled = true;
                }
            }
            else
            {
                // A descendant lost capture. If nothing holds capture now, the panel takes it back
                // in SubTree mode so it keeps receiving mouse input for its items. If the
                // descendant handed capture to something else inside, nothing changes.
                if (IsDescendant(panel, e.OriginalSource as DependencyObject))
                {
                    if (Mouse.Captured == null)
                    {
                        // restore capture
                        Mouse.Capture(panel, CaptureMode.SubTree);
                        e.Handled = true;
                    }
                }
                else
                {
                    // significant loss of capture -- usually due to a modal dialog opening
                    panel.ForceCloseAll();
                }
            }
        }
    }
        

    /// <summary>
    /// Determines whether a <see cref="DependencyObject"/> is a child of <paramref name="reference"/>
    /// </summary>
    private static bool IsDescendant(FluentMenuItemPanel reference, DependencyObject node)
    {
        // Compares against the nearest FluentMenuItemPanel found by FindParent, so an element in a
        // nested panel counts only for that inner panel. A null node yields null and therefore
        // false.
        return node?.FindParent<FluentMenuItemPanel>(true) == reference;
    }

    private void ForceCloseAll()
    {
        CloseAll();
    }

    private void ReleaseCaptureAndRestoreFocus()
    {
        if (ReferenceEquals(Mouse.Captured, this))
        {
            Mouse.Capture(null);
        }

        RestorePreviousFocus();
    }

    private void CloseAll()
    {
        // Submenus close first, then capture is released and focus cleared.
        CloseSubmenus();
        ReleaseCaptureAndRestoreFocus();
    }

    private void CloseSubmenus()
    {
        foreach (var item in Items)
        {
            // Items without a realized WPF MenuItem container are skipped. An item that is its own
            // container is returned as itself.
            if (ItemContainerGenerator.ContainerFromItem(item) is System.Windows.Controls.MenuItem container)
            {
                container.IsSubmenuOpen = false;
            }
        }
    }
        
    private void RestorePreviousFocus()
    {
        // Keyboard focus and this panel's logical focus are cleared only when focus is inside the
        // panel, so focus elsewhere is left untouched.
        if (IsKeyboardFocusWithin)
        {
            Keyboard.Focus(null);
            FocusManager.SetFocusedElement(this, null);
        }

        var parent = Parent;
        if (parent != null)
        {
            // PopupRoot's FocusScope
            var oldScope = FocusManager.GetFocusScope(parent);
            if (oldScope != null)
            {
                var oldFocus = FocusManager.GetFocusedElement(oldScope) as System.Windows.Controls.MenuItem;
                
                // Only a remembered MenuItem that lies within this panel is removed from the
                // parent's focus scope. Other focused elements in that scope stay as they are.
                if (ElementIsWithin(oldFocus))
                {
                    FocusManager.SetFocusedElement(oldScope, null);
                }
            }
        }
    }

    private bool ElementIsWithin(IInputElement element)
    {
        if (ReferenceEquals(element, this))
        {
            return true;
        }

        var item = element as System.Windows.Controls.MenuItem;

        while (item != null)
        {
            // Climbs through logical parents, falling back to the owning ItemsControl for
            // generated containers. The walk returns false once an ancestor is not a MenuItem.
            // Example: sub-item, then its MenuItem, then this panel, which returns true.
            var parent = item.Parent ?? ItemsControlFromItemContainer(item);

            if (ReferenceEquals(parent, this))
            {
                return true;
            }

            item = parent as System.Windows.Controls.MenuItem;
        }

        return false;
    }
        
    private void AddBehaviorsIfNeeded(MenuItem menuItem)
    {
        var behaviors = Interaction.GetBehaviors(menuItem);

        // The open behaviour marks an item as handled. Items that already carry it get nothing
        // more, even if the close flag has since changed.
        if (!behaviors.OfType<OpenSubMenuItemBehavior>().Any())
        {
            behaviors.Add(new OpenSubMenuItemBehavior());

            if (CloseMenuItemParentDropDownButton)
            {
                behaviors.Add(new CloseMenuItemParentDropDownButtonBehavior());
            }
        }
    }
}
