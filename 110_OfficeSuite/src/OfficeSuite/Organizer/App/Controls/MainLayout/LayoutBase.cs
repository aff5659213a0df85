/*
 * Provides the shared machinery for panel layouts that size parts described by
 * LayoutPartDefinition objects. It tracks the owner panel and its DPI, and keeps per-thumb pending
 * drag deltas and per-part cached desired sizes in attached properties. It offers two clamping
 * paths: ApplyDelta moves one part's length within its bounds, and ApplyThumbDelta shifts length
 * between two neighbours while keeping their sum. Results are rounded to whole device pixels when
 * the owner uses layout rounding. Subclasses supply the mapping between elements and definitions,
 * and ChangeState uses it to switch a part's display mode together with its width.
 */
using QuareFen.Wpf.Windows.FrameworkFork;
using OfficeSuite.Framework.Wpf.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using static OfficeSuite.Framework.Wpf.CompactControlProperties;
using static System.Math;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public abstract class LayoutBase : DependencyObject
    {
        public abstract Size MeasureOverride(Size availableSize);

        public abstract Size ArrangeOverride(Size availableSize);

        public abstract bool TryGetLayoutPartDefinitionFromElement(DependencyObject element, out LayoutPartDefinition partDefinition);

        /// <summary>
        /// Holds a drag change that has been recorded but not yet applied. The default 0 means
        /// nothing is pending.
        /// </summary>
        protected static readonly DependencyProperty ThumbDragDeltaProperty =
            DependencyProperty.RegisterAttached("ThumbDragDelta", typeof(double), typeof(LayoutBase), new PropertyMetadata(0.0));

        protected static void SetThumbDragDelta(Thumb element, double value)
        {
            element.SetValue(ThumbDragDeltaProperty, value);
        }

        protected static double GetThumbDragDelta(Thumb element)
        {
            return (double)element.GetValue(ThumbDragDeltaProperty);
        }

        /// <summary>
        /// Registered without metadata, so an unset value reads as an empty Size.
        /// </summary>
        protected static readonly DependencyProperty DesiredSizeCacheProperty =
            DependencyProperty.RegisterAttached("DesiredSizeCache", typeof(Size), typeof(LayoutBase));

        protected static void SetDesiredSizeCache(DependencyObject element, Size value)
        {
            element.SetValue(DesiredSizeCacheProperty, value);
        }

        protected static Size GetDesiredSizeCache(DependencyObject element)
        {
            return (Size)element.GetValue(DesiredSizeCacheProperty);
        }

        protected System.Windows.Controls.Panel Owner { get; set; }

        protected DpiInfo DpiInfo { get; set; }

        /// <summary>
        /// Evaluated again on each enumeration, so it always reflects the owner's current children.
        /// </summary>
        protected IEnumerable<UIElement> ForeignElements => ParentElements.Where(e => !IsElementFromLayout(e));

        protected abstract bool IsElementFromLayout(UIElement element);

        /// <summary>
        /// Must run before rounding, since RoundLayoutValue reads DpiInfo.DpiX.
        /// </summary>
        protected void UpdateDpi()
        {
            DpiInfo = GetDpi();
        }

        protected double GetDpiScale()
        {
            return DpiInfo.DpiX;
        }

        /// <summary>
        /// Reports false and Normal when no element matches the definition.
        /// </summary>
        protected bool TryGetLayoutPartDefinitionDisplayMode(LayoutPartDefinition partDefinition, out Framework.Wpf.DisplayMode displayMode)
        {
            displayMode = Framework.Wpf.DisplayMode.Normal;

            var result = false;
            if (TryGetFrameworkElementFromLayoutPartDefinition(partDefinition, out FrameworkElement frameworkElement))
            {
                displayMode = Framework.Wpf.CompactControlProperties.GetDisplayMode(frameworkElement);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Uses canExpand true, so a part in normal mode never shrinks below its MinExpandedWidth.
        /// Example: value 300, minimum 200, delta -150 gives 150, which is raised to 200.
        /// </summary>
        protected void ApplyDelta(LayoutPartDefinition layoutPartDefinition, Orientation orientation, double delta)
        {
            var value = new BoundaryValue()
            {
                MinValue = GetMinLength(layoutPartDefinition, orientation, canExpand: true),
                MaxValue = GetMaxLength(layoutPartDefinition, orientation),
                Value = GetLength(layoutPartDefinition, orientation)
            };

            var length = ApplyDelta(value, delta);

            SetNewLength(layoutPartDefinition, length, orientation);
        }

        protected double ApplyDelta(BoundaryValue value, double lengthDelta)
        {
            var newValue = value.Value + lengthDelta;
            // The minimum is applied before the maximum, so the maximum wins if the two bounds
            // cross.
            var result = Max(value.MinValue, newValue);
            result = Min(value.MaxValue, result);

            return Owner.UseLayoutRounding ? RoundLayoutValue(result) : result;
        }

        private double GetLength(LayoutPartDefinition layoutPartDefinition, Orientation orientation)
        {
            return orientation == Orientation.Horizontal ? layoutPartDefinition.Width : layoutPartDefinition.Height;
        }

        private double GetMinLength(LayoutPartDefinition layoutPartDefinition, Orientation orientation, bool canExpand)
        {
            var result = 0d;
            if (orientation == Orientation.Horizontal)
            {
                result = layoutPartDefinition.MinWidth;
                // MinExpandedWidth replaces MinWidth only if the definition's element is found and
                // in normal mode, and MinExpandedWidth is not NegativeInfinity.
                if (canExpand && TryGetLayoutPartDefinitionDisplayMode(layoutPartDefinition, out Framework.Wpf.DisplayMode displayMode) && displayMode == Framework.Wpf.DisplayMode.Normal && layoutPartDefinition.MinExpandedWidth != double.NegativeInfinity)
                {
                    result = layoutPartDefinition.MinExpandedWidth;
                }
            }
            else
            {
                result = layoutPartDefinition.MinHeight;
            }

            return result;
        }

        private double GetMaxLength(LayoutPartDefinition layoutPartDefinition, Orientation orientation)
        {
            return orientation == Orientation.Horizontal ? layoutPartDefinition.MaxWidth : layoutPartDefinition.MaxHeight;
        }

        private void SetNewLength(LayoutPartDefinition layoutPartDefinition, double length, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                layoutPartDefinition.Width = length;
                return;
            }

            layoutPartDefinition.Height = length;
        }

        /// <summary>
        /// Moves the delta from the right value to the left one, and pays any overshoot past one
        /// side's bound back from the other, so the sum stays constant. Example: left 200 with
        /// minimum 150, right 500 with minimum 300, delta -80. The left drops to 120, so the right
        /// gets 580 - 30 = 550 and the left stays at 150, keeping the sum at 700. Both
        /// BoundaryValue objects are updated in place.
        /// </summary>
        protected void ApplyThumbDelta(double thumbDragDeltaChange, BoundaryValue lvalue, BoundaryValue rvalue)
        {
            var newlValue = lvalue.Value + thumbDragDeltaChange;
            var newrValue = rvalue.Value - thumbDragDeltaChange;

            if (DoubleUtil.LessThan(newlValue, lvalue.MinValue))
            {
                newrValue -= lvalue.MinValue - newlValue;
                newlValue = lvalue.MinValue;
            }
            else if (DoubleUtil.LessThan(newrValue, rvalue.MinValue))
            {
                newlValue -= rvalue.MinValue - newrValue;
                newrValue = rvalue.MinValue;
            };

            if (DoubleUtil.GreaterThan(newlValue, lvalue.MaxValue))
            {
                newrValue += newlValue - lvalue.MaxValue;
                newlValue = lvalue.MaxValue;
            }
            else if (DoubleUtil.GreaterThan(newrValue, rvalue.MaxValue))
            {
                newlValue += newrValue - rvalue.MaxValue;
                newrValue = rvalue.MaxValue;
            }

            // Values within DoubleUtil's tolerance of the old value snap back to it, so tiny
            // floating-point drift does not change a length.
            newlValue = DoubleUtil.AreClose(newlValue, lvalue.Value) ? lvalue.Value : newlValue;
            newrValue = DoubleUtil.AreClose(newrValue, rvalue.Value) ? rvalue.Value : newrValue;

            lvalue.Value = Owner.UseLayoutRounding ? RoundLayoutValue(newlValue) : newlValue;
            rvalue.Value = Owner.UseLayoutRounding ? RoundLayoutValue(newrValue) : newrValue;
        }

        /// <summary>
        /// Ignored unless the sender is a UIElement inside a window and maps to a definition.
        /// Compact sets the width to MinWidth. Normal and Hide both set it to MinExpandedWidth. Any
        /// other mode changes nothing.
        /// </summary>
        public void ChangeState(object sender, Framework.Wpf.DisplayMode displayMode)
        {

            var element = sender as UIElement;
            if (element == null || Window.GetWindow(element) == null)
            { return; }

            if (TryGetLayoutPartDefinitionFromElement(element, out LayoutPartDefinition partDefinition))
            {
                if (displayMode == Framework.Wpf.DisplayMode.Compact)
                {
                    partDefinition.Width = partDefinition.MinWidth;

                    element.SetValue(DisplayModeProperty, Framework.Wpf.DisplayMode.Compact);
                }
                else if (displayMode == Framework.Wpf.DisplayMode.Normal)
                {
                    partDefinition.Width = partDefinition.MinExpandedWidth;

                    element.SetValue(DisplayModeProperty, Framework.Wpf.DisplayMode.Normal);
                }
                else if (displayMode == Framework.Wpf.DisplayMode.Hide)
                {
                    partDefinition.Width = partDefinition.MinExpandedWidth;

                    element.SetValue(DisplayModeProperty, Framework.Wpf.DisplayMode.Hide);
                }
            }
        }

        /// <summary>
        /// Uses canExpand false, so a drag can narrow a part down to MinWidth even in normal mode.
        /// In HorizontalLayout, EnsureAccountItemsMinExpandedWidth then decides the account list's
        /// display mode.
        /// </summary>
        protected void ApplyThumbDelta(double thumbDragDeltaChange, Orientation orientation, LayoutPartDefinition lDefinition, LayoutPartDefinition rDefinition)
        {

            var lValue = new BoundaryValue()
            {
                MinValue = GetMinLength(lDefinition, orientation, canExpand: false),
                MaxValue = GetMaxLength(lDefinition, orientation),
                Value = GetLength(lDefinition, orientation)
            };

            var rValue = new BoundaryValue()
            {
                MinValue = GetMinLength(rDefinition, orientation, canExpand: false),
                MaxValue = GetMaxLength(rDefinition, orientation),
                Value = GetLength(rDefinition, orientation)
            };

            ApplyThumbDelta(thumbDragDeltaChange, lValue, rValue);

            SetNewLength(lDefinition, lValue.Value, orientation);
            SetNewLength(rDefinition, rValue.Value, orientation);
        }

        /// <summary>
        /// Snaps a length to whole device pixels. Example: scale 1.5 and value 10.4 give 15.6,
        /// which rounds to 16, and 16 / 1.5 ≈ 10.67. Math.Round rounds midpoints to even.
        /// </summary>
        protected double RoundLayoutValue(double value)
        {
            double dpiScale = DpiInfo.DpiX;

            double newValue;

            // If DPI == 1, don't use DPI-aware rounding.
            if (!DoubleUtil.AreClose(dpiScale, 1.0))
            {
                newValue = Round(value * dpiScale) / dpiScale;
                // If rounding produces a value unacceptable to layout (NaN, Infinity or MaxValue), use the original value.
                if (DoubleUtil.IsNaN(newValue) ||
                    Double.IsInfinity(newValue) ||
                    DoubleUtil.AreClose(newValue, Double.MaxValue))
                {
                    newValue = value;
                }
            }
            else
            {
                newValue = Round(value);
            }
            return newValue;
        }

        protected Size RoundLayoutSize(Size size)
        {
            return new Size(RoundLayoutValue(size.Width), RoundLayoutValue(size.Height));
        }

        protected Rect RoundLayoutRect(Rect rect, double dpiScaleX, double dpiScaleY)
        {
            return new Rect(RoundLayoutValue(rect.X), RoundLayoutValue(rect.Y), RoundLayoutValue(rect.Width), RoundLayoutValue(rect.Height));
        }

        /// <summary>
        /// TransformToDevice maps device-independent units to device pixels, so M11 and M22 are the
        /// X and Y scales. Without a window the scale falls back to 1.
        /// </summary>
        protected DpiInfo GetDpi()
        {
            var owner = Window.GetWindow(Owner);
            if (owner != null)
            {
                Matrix m = PresentationSource.FromVisual(owner).CompositionTarget.TransformToDevice;
                return new DpiInfo { DpiX = m.M11, DpiY = m.M22 };
            }

            return new DpiInfo { DpiX = 1, DpiY = 1 };
        }

        protected IEnumerable<UIElement> ParentElements => Owner.Children.OfType<UIElement>();

        private bool foreignElementsMeasured;

        /// <summary>
        /// Hidden, not collapsed, so these children still take part in layout.
        /// </summary>
        protected void HideForeignParts()
        {
            foreach (var element in ForeignElements)
            {
                element.Visibility = Visibility.Hidden;
            }
        }

        protected abstract bool TryGetFrameworkElementFromLayoutPartDefinition(LayoutPartDefinition partDefinition, out FrameworkElement frameworkElement);

        /// <summary>
        /// By default the bounds are unlimited, so clamping changes nothing unless MinValue or
        /// MaxValue is set.
        /// </summary>
        protected class BoundaryValue
        {
            public double Value { get; set; }
            public double MinValue { get; set; } = double.NegativeInfinity;
            public double MaxValue { get; set; } = double.PositiveInfinity;
        }

        protected enum Orientation { Horizontal, Vertical }
    }
}
