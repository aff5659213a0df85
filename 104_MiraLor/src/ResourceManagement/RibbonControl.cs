/*
 * Defines attached properties that tag WPF elements and input bindings with a ribbon id, icon
 * sizes and an image flow direction. Setting the id on a control registers it with ControlsManager
 * and passes it to the first matching enhancer. Setting the id on an InputBinding instead attaches
 * that binding to the descriptor for the id. Enhancer selection is shared by the update methods
 * and by flow-direction changes, which redo only the image.
 */
using MiraLor.ResourceManagement.ControlEnhancers;
using QuareFen.Wpf.Utils;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.ResourceManagement
{
    public class RibbonControl
    {
        /// <summary>
        /// Defaults are Small for both icon sizes, LeftToRight for flow and empty for Id. Only Id
        /// and ImageFlowDirection have change callbacks, so icon size changes trigger nothing here.
        /// </summary>
        public static readonly DependencyProperty MSIconSizeProperty = DependencyProperty.RegisterAttached("MSIconSize", typeof(IconSize), typeof(RibbonControl), new PropertyMetadata(IconSize.Small));
        public static readonly DependencyProperty IconSizeProperty = DependencyProperty.RegisterAttached("IconSize", typeof(RalleNixSize), typeof(RibbonControl), new PropertyMetadata(RalleNixSize.Small));
        public static readonly DependencyProperty ImageFlowDirectionProperty = DependencyProperty.RegisterAttached("ImageFlowDirection", typeof(FlowDirection), typeof(RibbonControl), new PropertyMetadata(FlowDirection.LeftToRight, FlowDirectionChanged));
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached("Id", typeof(string), typeof(RibbonControl), new PropertyMetadata(string.Empty, IdChanged));

        /// <summary>
        /// Filled once by the static constructor. List position sets priority, because every lookup
        /// stops at the first enhancer whose IsSuitable accepts the element and id.
        /// </summary>
        private static List<RibbonControlEnhancer> enhancers;

        static RibbonControl()
        {
            enhancers = new List<RibbonControlEnhancer>();
            enhancers.Add(new FluentImageDropDownButtonEnhancer());
            enhancers.Add(new FluentButtonEnhancer());
            enhancers.Add(new FluentToggleButtonEnhancer());
            enhancers.Add(new DynamicFluentSplitButtonEnhancer());
            enhancers.Add(new FluentDropDownButtonEnhancer());
            enhancers.Add(new FluentMenuItemEnhancer());
            enhancers.Add(new MenuItemEnhancer());
            enhancers.Add(new ImageButtonEnhancer());
            enhancers.Add(new RepeatButtonEnhancer());
            enhancers.Add(new TitleBarButtonEnhancer());
            enhancers.Add(new ButtonEnhancer());
        }

        /// <summary>
        /// Does nothing when the id is null, empty or not a string; otherwise at most one enhancer
        /// runs its full Enhance.
        /// </summary>
        public static void UpdateControl(DependencyObject d)
        {
            string id = d.GetValue(IdProperty) as string;

            if (!string.IsNullOrEmpty(id))
            {
                foreach (var enhancer in enhancers)
                {
                    if (enhancer.IsSuitable(d, id))
                    {
                        enhancer.Enhance(d, id);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same selection as UpdateControl, but calls only EnhanceTooltip on the chosen
        /// enhancer.
        /// </summary>
        public static void UpdateControlOnInputGestureChanged(DependencyObject d)
        {
            string id = d.GetValue(IdProperty) as string;

            if (!string.IsNullOrEmpty(id))
            {
                foreach (var enhancer in enhancers)
                {
                    if (enhancer.IsSuitable(d, id))
                    {
                        enhancer.EnhanceTooltip(d, id);
                        break;
                    }
                }
            }
        }

        public static string GetId(DependencyObject d)
        {
            return (string)d.GetValue(IdProperty);
        }

        public static void SetId(DependencyObject d, string value)
        {
            d.SetValue(IdProperty, value);
        }

        public static RalleNixSize GetIconSize(DependencyObject d)
        {
            return (RalleNixSize)d.GetValue(IconSizeProperty);
        }

        public static void SetIconSize(DependencyObject d, RalleNixSize value)
        {
            d.SetValue(IconSizeProperty, value);
        }

        public static FlowDirection GetImageFlowDirection(DependencyObject d)
        {
            return (FlowDirection)d.GetValue(ImageFlowDirectionProperty);
        }

        public static void SetImageFlowDirection(DependencyObject d, FlowDirection value)
        {
            d.SetValue(ImageFlowDirectionProperty, value);
        }

        public static IconSize GetMSIconSize(DependencyObject obj)
        {
            return (IconSize)obj.GetValue(MSIconSizeProperty);
        }

        public static void SetMSIconSize(DependencyObject obj, IconSize value)
        {
            obj.SetValue(MSIconSizeProperty, value);
        }

        /// <summary>
        /// Returns the enhancer UpdateControl would pick, or null when the id is empty or no
        /// enhancer accepts the element.
        /// </summary>
        private static RibbonControlEnhancer GetEnhancer(DependencyObject d)
        {
            string id = d.GetValue(IdProperty) as string;

            if (!string.IsNullOrEmpty(id))
            {
                foreach (var enhancer in enhancers)
                {
                    if (enhancer.IsSuitable(d, id))
                    {
                        return enhancer;
                    }
                }
            }

            return null;
        }

        private static void IdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                // The element is registered with ControlsManager before the chosen enhancer runs
                // on it.
                if (!(d is InputBinding))
                {
                    ControlsManager.RegisterControl(d);
                    UpdateControl(d);
                }
                else
                {
                    // For an InputBinding, the id names a descriptor whose binding list is
                    // replaced by this single binding. For example, tagging a binding "Cut" leaves
                    // that descriptor holding only it; ids with no descriptor are ignored.
                    if (e.NewValue != null)
                    {
                        RibbonControlDescriptor descriptor = ControlsManager.GetDescriptor(e.NewValue.ToString());
                        if (descriptor != null)
                        {
                            descriptor.InputBindings.Clear();
                            descriptor.InputBindings.Add(d as InputBinding);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Re-runs only EnhanceImage, and only for non-binding elements that have an id and a
        /// matching enhancer.
        /// </summary>
        private static void FlowDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                if (!(d is InputBinding))
                {
                    RibbonControlEnhancer enhancer = GetEnhancer(d);
                    string id = d.GetValue(IdProperty) as string;

                    if (enhancer != null && !string.IsNullOrEmpty(id))
                    {
                        enhancer.EnhanceImage(d, id);
                    }
                }
            }
        }
    }
}
