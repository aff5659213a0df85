/*
 * Applies a RibbonControlDescriptor to a WPF MenuItem. The icon is picked by the item's menu icon
 * size, the header and first shortcut text come from the descriptor, a command is looked up by the
 * descriptor name, and the tooltip is applied later on the dispatcher. The overridden steps are
 * called through the base enhancer class. Enhance runs the base work first and then sets the
 * gesture text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Wpf.Controls.Behaviors;
using QuareFen.Wpf.Controls.Imaging;

namespace MiraLor.ResourceManagement.ControlEnhancers;

internal class MenuItemEnhancer : RibbonControlEnhancerBase
{
    internal override bool IsSuitable(DependencyObject control, string controlId)
    {
        return control is MenuItem;
    }

    internal override void Enhance(DependencyObject control, string controlId)
    {
        base.Enhance(control, controlId);

        MenuItem menuItem = control as MenuItem;
        if (menuItem != null)
        {
            // Runs after base.Enhance, so a single space replaces any gesture text set during that
            // call.
            menuItem.InputGestureText = " ";
        }
    }

    protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
    {
        var menuItem = control as MenuItem;

        MsImage image = null;
        // The value must be an IconSize. A missing or other-typed value throws, as does any size
        // other than Small or Large.
        object value = control.GetValue(RibbonControl.MSIconSizeProperty);
        if (value is IconSize)
        {
            IconSize iconSize = (IconSize)value;
            switch (iconSize)
            {
                case IconSize.Small:
                    {
                        FlowDirection flowDirection = (FlowDirection)control.GetValue(
                            RibbonControl.ImageFlowDirectionProperty);

                        // A null small image leaves image null, so the assignment below clears the
                        // item's icon.
                        if (descriptor.SmallImage != null)
                        {
                            image = new MsImage() { FlowDirection = flowDirection, };
                            image.Moniker = descriptor.SmallImage;
                        }

                        break;
                    }

                case IconSize.Large:
                    {
                        FlowDirection flowDirection = (FlowDirection)control.GetValue(
                            RibbonControl.ImageFlowDirectionProperty);

                        if (descriptor.LargeImage != null)
                        {
                            image = new MsImage() { FlowDirection = flowDirection, };
                            image.Moniker = descriptor.LargeImage;
                        }

                        break;
                    }

                default:
                    throw new Exception("Unimplemnted menu icon size");
            }
        }
        else
        {
            throw new Exception("Unimplemnted menu icon size");
        }

        menuItem.Icon = image;
        // If the icon is a WPF Image, its flow direction is set again from the same property.
        if (menuItem.Icon is System.Windows.Controls.Image im)
        {
            im.FlowDirection = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);
        }

        // The automation id is set here along with the image, and it is empty when the descriptor
        // has no menu title id.
        SetAutomatonId(control, descriptor.MenuAutomationId);
    }

    protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
    {
        MenuItem menuItem = control as MenuItem;

        // A header set explicitly on the item wins over the descriptor's menu title.
        if (!HasExplicitValueForProperty(menuItem, MenuItem.HeaderProperty))
        {
            menuItem.Header = descriptor.MenuTitle;
        }

        var list =
            InputGesturesHelper.InputGesturesToShortcutTexts(descriptor.InputBindings);

        // Only the first shortcut text is shown. With no bindings, the gesture text is cleared to
        // null.
        if (list.Count > 0)
        {
            menuItem.InputGestureText = list[0];
        }
        else
        {
            menuItem.InputGestureText = null;
        }
    }

    protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
    {
        if (descriptor.FiresCommand)
        {
            MenuItem menuItem = control as MenuItem;
            if (menuItem.Command == null)
            {
                ICommand command = ControlsManager.StringToCommand(descriptor.Name);
                // SetCurrentValue sets the command without replacing the property's value source.
                // This only happens when no command is already set.
                menuItem.SetCurrentValue(MenuItem.CommandProperty, command);
            }
        }
    }

    protected override void EnhanceTooltip(DependencyObject control, RibbonControlDescriptor descriptor)
    {
        if (control is MenuItem menuItem)
        {
            var parent = control.FindParent<ItemsControl>();
            bool useToolTip = true;
            if (parent != null)
            {
                // A missing or non-bool value on the parent keeps the default of true.
                useToolTip = (parent.GetValue(ItemsControlDisplayTooltipBehavior.HasToolTipProperty) as bool?) ?? useToolTip;
            }

            if (useToolTip)
            {
                // Deferred to the dispatcher, so HasItems is checked later. Items that have
                // sub-items get no tooltip.
                menuItem.Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                        {
                            if (menuItem.HasItems == false)
                                base.EnhanceTooltip(menuItem, descriptor, false, false);
                        }));
            }
        }
    }
}
