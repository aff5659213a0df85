/*
 * Fills a RadMenuItem from its ribbon descriptor. The base Enhance runs title, command, tooltip,
 * image and automation id in that order, then this class overrides the gesture text. Tooltips are
 * applied through Dispatcher.BeginInvoke, so HasItems is read when the queued work runs rather
 * than during enhancement. Most steps yield to a value the item already has or is bound to, so
 * markup can override the descriptor.
 */
using MiraLor.Controls;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    internal class RadMenuItemEnhancer : RadRibbonControlEnhancerBase
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            return control is RadMenuItem;
        }

        internal override void Enhance(DependencyObject control, string controlId)
        {
            base.Enhance(control, controlId);
            RadMenuItem radMenuItem = control as RadMenuItem;
            if (radMenuItem != null)
            {
                // This runs after base.Enhance, so it replaces the shortcut text that EnhanceTitle
                // just wrote into InputGestureText.
                radMenuItem.InputGestureText = " ";
            }
        }

        internal override void EnhanceTooltip(DependencyObject control, string controlId)
        {
            RadMenuItem menuItem = control as RadMenuItem;
            if (menuItem != null)
            {
                // The base call resolves the descriptor and dispatches to the descriptor overload
                // below. That overload checks the parent and queues its own HasItems check, so
                // this path is deferred twice.
                menuItem.Dispatcher.BeginInvoke(new Action(delegate
                {
                    if (!menuItem.HasItems)
                    {
                        base.EnhanceTooltip(control, controlId);
                    }
                }));
            }
        }

        protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadMenuItem menuItem = control as RadMenuItem;
            Image image = null;
            // An icon that is non-null or bound counts as explicit, and then no new Image is
            // built. A descriptor missing the image for the current size leaves image null, so
            // Icon is cleared.
            if (!HasExplicitValueForProperty(control, RadMenuItem.IconProperty))
            {
                switch ((ButtonSize)control.GetValue(RibbonControl.IconSizeProperty))
                {
                    case Telerik.Windows.Controls.RibbonView.ButtonSize.Small:
                        if (descriptor.SmallImage != null)
                        {
                            FlowDirection flowDirection3 = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);
                            image = new Image
                            {
                                FlowDirection = flowDirection3
                            };
                            image.Source = descriptor.SmallImage;
                            image.Width = 20.0;
                        }
                        break;
                    case Telerik.Windows.Controls.RibbonView.ButtonSize.Medium:
                        if (descriptor.SmallImage != null)
                        {
                            FlowDirection flowDirection2 = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);
                            image = new Image
                            {
                                FlowDirection = flowDirection2
                            };
                            image.Source = descriptor.SmallImage;
                            image.Width = 25.0;
                        }
                        break;
                    case Telerik.Windows.Controls.RibbonView.ButtonSize.Large:
                        if (descriptor.LargeImage != null)
                        {
                            // Large icons also widen the icon column. For example, a Large item
                            // gets a 44-wide column holding a 36-wide image, while Small gets a
                            // 20-wide image and Medium a 25-wide one, both from SmallImage.
                            menuItem.IconColumnWidth = 44.0;
                            FlowDirection flowDirection = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);
                            image = new Image
                            {
                                FlowDirection = flowDirection
                            };
                            image.Source = descriptor.LargeImage;
                            image.Width = 36.0;
                        }
                        break;
                    default:
                        // Any ButtonSize value outside Small, Medium and Large makes enhancement
                        // fail with an exception.
                        throw new Exception("Unimplemnted menu icon size");
                }
                menuItem.Icon = image;
            }
            // This runs even when the icon was set explicitly, so an Image icon from markup still
            // follows the control's ImageFlowDirection.
            if (menuItem.Icon is Image iconImage)
            {
                iconImage.FlowDirection = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);
            }
        }

        protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadMenuItem menuItem = control as RadMenuItem;
            // The descriptor's MenuTitle is written only when the header is null or an empty
            // string and has no binding. A non-string header object is kept.
            if ((menuItem.Header == null || (menuItem.Header is string && string.IsNullOrEmpty(menuItem.Header as string))) && !HasBindingForProperty(control, RadMenuItem.HeaderProperty))
            {
                menuItem.Header = descriptor.MenuTitle;
            }

            // Only the first shortcut text is shown. With no input bindings, the gesture text is
            // set to null.
            var shortcutTexts = InputGesturesHelper.InputGesturesToShortcutTexts(descriptor.InputBindings);
            if (shortcutTexts.Count > 0)
            {
                menuItem.InputGestureText = shortcutTexts[0];
            }
            else
            {
                menuItem.InputGestureText = null;
            }

            // Menu items ask for access text with hasTitle false, while ribbon buttons in the base
            // class pass true.
            control.SetValue(Telerik.Windows.Controls.RibbonView.KeyTipService.AccessTextProperty, descriptor.GetAccessText(hasTitle: false));
        }

        protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // The command is taken from the descriptor name only when the descriptor fires a
            // command and Command is neither set nor bound.
            if (descriptor.FiresCommand && !HasExplicitValueForProperty(control, RadMenuItem.CommandProperty))
            {
                (control as RadMenuItem).Command = ControlsManager.StringToCommand(descriptor.Name);
            }
        }

        protected override void EnhanceTooltip(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            if (control is RadMenuItem menuItem)
            {
                // The nearest ItemsControl ancestor can turn tooltips off through the attached
                // HasToolTip property. With no such ancestor, tooltips stay on.
                var parent = control.FindParent<ItemsControl>();

                var hasToolTip = true;
                if (parent != null)
                {
                    hasToolTip = (parent.GetValue(ItemsControlDisplayTooltipBehavior.HasToolTipProperty) as bool?).Value;
                }
                if (hasToolTip)
                {
                    menuItem.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        // Items with children get no tooltip, except SplitRadMenuItem, which still
                        // gets one.
                        if (menuItem.HasItems && !(menuItem is SplitRadMenuItem))
                        {
                            return;
                        }

                        base.EnhanceTooltip(control, descriptor);
                    }));
                }
            }
        }

        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // The automation id is kept when it is a non-empty string or bound. Otherwise the
            // descriptor's menu id is written.
            if (!HasExplicitValueForAutomationId(control))
            {
                SetAutomatonId(control, descriptor.MenuAutomationId);
            }
        }
    }
}
