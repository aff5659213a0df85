/*
 * Shared base for the main-panel layout strategies. It holds the owner Panel, the current DPI
 * scale and two attached properties that subclasses store on thumbs and definitions. Its sizing
 * helpers either grow or shrink one definition within its min and max, or move a splitter by
 * trading length between two neighbouring definitions. Results are rounded to device pixels when
 * the owner uses layout rounding. Subclasses map elements to definitions and decide which children
 * belong to them; that decision drives ForeignElements, HideForeignParts and the display-mode
 * lookup. UpdateDpi must run before any rounding because RoundLayoutValue reads DpiInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Models;
using QuareFen;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public abstract class LayoutBase : DependencyObject
    {
        /// <summary>
        /// Pending splitter movement stored on a thumb; 0 means nothing to apply.
        /// </summary>
        protected static readonly DependencyProperty ThumbDragDeltaProperty = DependencyProperty.RegisterAttached("ThumbDragDelta", typeof(double), typeof(LayoutBase), new PropertyMetadata(0.0));

        /// <summary>
        /// Registered without metadata, so the default is an empty Size (0 by 0), and the first
        /// comparison against a measured size is made against zero.
        /// </summary>
        protected static readonly DependencyProperty DesiredSizeCacheProperty = DependencyProperty.RegisterAttached("DesiredSizeCache", typeof(Size), typeof(LayoutBase));

        private bool foreignElementsMeasured;

        protected Panel Owner { get; set; }

        public abstract Size MeasureOverride(Size availableSize);

        public abstract Size ArrangeOverride(Size availableSize);

        public abstract bool TryGetLayoutPartDefinitionFromElement(DependencyObject element, out LayoutPartDefinition partDefinition);

        protected static void SetThumbDragDelta(Thumb element, double value)
        {
            element.SetValue(ThumbDragDeltaProperty, value);
        }

        protected static double GetThumbDragDelta(Thumb element)
        {
            return (double)element.GetValue(ThumbDragDeltaProperty);
        }

        protected static void SetDesiredSizeCache(DependencyObject element, Size value)
        {
            element.SetValue(DesiredSizeCacheProperty, value);
        }

        protected static Size GetDesiredSizeCache(DependencyObject element)
        {
            return (Size)element.GetValue(DesiredSizeCacheProperty);
        }
        
        /// <summary>
        /// Set only by UpdateDpi; RoundLayoutValue and GetDpiScale read it.
        /// </summary>
        protected DpiInfo DpiInfo { get; set; }

        /// <summary>
        /// Re-evaluated on every enumeration, so it reflects the panel's current children.
        /// </summary>
        protected IEnumerable<UIElement> ForeignElements =>  this.ParentElements.Where(e => !this.IsElementFromLayout(e));

        protected void UpdateDpi()
        {
            this.DpiInfo = this.GetDpi();
        }

        protected double GetDpiScale()
        {
            return this.DpiInfo.DpiX;
        }

        protected abstract bool TryGetFrameworkElementFromLayoutPartDefinition(LayoutPartDefinition partDefinition, out FrameworkElement frameworkElement);

        /// <summary>
        /// Returns false with Expanded as a placeholder when the definition has no matching
        /// element.
        /// </summary>
        protected bool TryGetLayoutPartDefinitionDisplayMode(LayoutPartDefinition partDefinition, out DisplayMode displayMode)
        {
            displayMode = DisplayMode.Expanded;
            var result = false;
            if (TryGetFrameworkElementFromLayoutPartDefinition(partDefinition, out var frameworkElement))
            {
                displayMode = CompactControlProperties.GetDisplayMode(frameworkElement);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Passes canExpand as true, so when fitting to the container an Expanded part cannot
        /// shrink below MinExpandedWidth; thumb drags use the plain minimum instead.
        /// </summary>
        protected void ApplyDelta(LayoutPartDefinition layoutPartDefinition, Orientation orientation, double delta)
        {
            BoundaryValue value = new BoundaryValue()
            {
                MinValue = GetMinLength(layoutPartDefinition, orientation, true),
                MaxValue = GetMaxLength(layoutPartDefinition, orientation),
                Value = GetLength(layoutPartDefinition, orientation),
            };

            SetNewLength(layoutPartDefinition, this.ApplyDelta(value, delta), orientation);
        }

        /// <summary>
        /// Clamps to the minimum first and then the maximum, so when MinValue exceeds MaxValue the
        /// maximum wins. Example: value 300, delta −150 and minimum 200 give 200.
        /// </summary>
        protected double ApplyDelta(BoundaryValue value, double lengthDelta)
        {
            var newValue = value.Value + lengthDelta;
            var adjustedValue = Math.Max(value.MinValue, newValue);
            adjustedValue = Math.Min(value.MaxValue, adjustedValue);
            return Owner.UseLayoutRounding ? RoundLayoutValue(adjustedValue) : adjustedValue;
        }

        private double GetLength(LayoutPartDefinition layoutPartDefinition, Orientation orientation)
        {
            return orientation == Orientation.Horizontal ? layoutPartDefinition.Width : layoutPartDefinition.Height;
        }

        /// <summary>
        /// A MinExpandedWidth of negative infinity means no expanded minimum, and MinWidth applies.
        /// </summary>
        private double GetMinLength(LayoutPartDefinition layoutPartDefinition, Orientation orientation, bool canExpand)
        {
            double result = 0;
            if (orientation == Orientation.Horizontal)
            {
                result = layoutPartDefinition.MinWidth;
                if (canExpand
                    && this.TryGetLayoutPartDefinitionDisplayMode(layoutPartDefinition, out var displayMode)
                    && displayMode == DisplayMode.Expanded
                    && layoutPartDefinition.MinExpandedWidth != double.NegativeInfinity)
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
            }
            else
            {
                layoutPartDefinition.Height = length;
            }
        }

        /// <summary>
        /// Moves a splitter by giving one neighbour what the other loses, then clamps. Only one
        /// side is corrected per minimum check and one per maximum check. Example: left 200 within
        /// [100, 400], right 500 and delta −150 give left 50; that is below 100, so left becomes
        /// 100 and right 500+150−50=600. Results are written back into the BoundaryValue objects.
        /// </summary>
        protected void ApplyThumbDelta(double thumbDragDeltaChange, BoundaryValue lvalue, BoundaryValue rvalue)
        {
            double lNewWidth = lvalue.Value + thumbDragDeltaChange;
            double rNewWidth = rvalue.Value - thumbDragDeltaChange;

            if (DoubleUtil.LessThan(lNewWidth, lvalue.MinValue))
            {
                rNewWidth -= lvalue.MinValue - lNewWidth;
                lNewWidth = lvalue.MinValue;
            }
            else if (DoubleUtil.LessThan(rNewWidth, rvalue.MinValue))
            {
                lNewWidth -= rvalue.MinValue - rNewWidth;
                rNewWidth = rvalue.MinValue;
            }

            if (DoubleUtil.GreaterThan(lNewWidth, lvalue.MaxValue))
            {
                rNewWidth += lNewWidth - lvalue.MaxValue;
                lNewWidth = lvalue.MaxValue;
            }
            else if (DoubleUtil.GreaterThan(rNewWidth, rvalue.MaxValue))
            {
                lNewWidth += rNewWidth - rvalue.MaxValue;
                rNewWidth = rvalue.MaxValue;
            }

            // Snapping values within tolerance back to the original avoids tiny drift when the
            // clamps cancel the move.
            lNewWidth = DoubleUtil.AreClose(lNewWidth, lvalue.Value) ? lvalue.Value : lNewWidth;
            rNewWidth = DoubleUtil.AreClose(rNewWidth, rvalue.Value) ? rvalue.Value : rNewWidth;
            lvalue.Value = Owner.UseLayoutRounding ? RoundLayoutValue(lNewWidth) : lNewWidth;
            rvalue.Value = Owner.UseLayoutRounding ? RoundLayoutValue(rNewWidth) : rNewWidth;
        }

        /// <summary>
        /// Acts only when sender is a UIElement in a window that maps to a definition. MultiCompact
        /// sets Width to MinExpandedWidth, although arrange reserves only MinWidth for such parts.
        /// </summary>
        public void ChangeState(object sender, DisplayMode displayMode)
        {
            if (sender is UIElement uiElement &&  Window.GetWindow(uiElement) != null&&  TryGetLayoutPartDefinitionFromElement(uiElement, out var layoutPartDefinition))
            {
                if (displayMode == DisplayMode.Compact)
                {
                    layoutPartDefinition.Width = layoutPartDefinition.MinWidth;
                    uiElement.SetValue(CompactControlProperties.DisplayModeProperty, DisplayMode.Compact);
                }
                else if(displayMode == DisplayMode.Expanded)
                {
                    layoutPartDefinition.Width = layoutPartDefinition.MinExpandedWidth;
                    uiElement.SetValue(CompactControlProperties.DisplayModeProperty, DisplayMode.Expanded);
                }
                else if (displayMode == DisplayMode.MultiCompact)
                {
                    layoutPartDefinition.Width = layoutPartDefinition.MinExpandedWidth;
                    uiElement.SetValue(CompactControlProperties.DisplayModeProperty, DisplayMode.MultiCompact);
                }

            }
        }

        /// <summary>
        /// Thumb drags use the plain minimum (canExpand false); the adjusted values are read back
        /// from the BoundaryValue objects that the overload updates.
        /// </summary>
        protected void ApplyThumbDelta(double thumbDragDeltaChange, Orientation orientation, LayoutPartDefinition lDefinition, LayoutPartDefinition rDefinition)
        {
            BoundaryValue lValue = new BoundaryValue()
            {
                MinValue = GetMinLength(lDefinition, orientation, false),
                MaxValue = GetMaxLength(lDefinition, orientation),
                Value = GetLength(lDefinition, orientation),
            };

            BoundaryValue rValue = new BoundaryValue()
            {
                MinValue = GetMinLength(rDefinition, orientation, false),
                MaxValue = GetMaxLength(rDefinition, orientation),
                Value = GetLength(rDefinition, orientation),
            };

            this.ApplyThumbDelta(thumbDragDeltaChange, lValue, rValue);
            SetNewLength(lDefinition, lValue.Value, orientation);
            SetNewLength(rDefinition, rValue.Value, orientation);
        }

        /// <summary>
        /// Snaps a value to whole device pixels. Example at scale 1.5: 10.3 × 1.5 = 15.45, rounded
        /// to 15, then ÷ 1.5 = 10. Math.Round uses round-half-to-even, and a NaN or infinite result
        /// falls back to the input.
        /// </summary>
        protected double RoundLayoutValue(double value)
        {
            double newValue;

            var dpiScale = this.DpiInfo.DpiX;
            if (!DoubleUtil.AreClose(dpiScale, 1.0))
            {
                newValue = Math.Round(value * dpiScale) / dpiScale;
                if (DoubleUtil.IsNaN(newValue) || Double.IsInfinity(newValue) || DoubleUtil.AreClose(newValue, Double.MaxValue))
                {
                    newValue = value;
                }
            }
            else
            {
                newValue = Math.Round(value);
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
        /// M11 and M22 of TransformToDevice are the device-to-logical scale factors; a scale of 1
        /// is used when the owner is not in a window.
        /// </summary>
        protected DpiInfo GetDpi()
        {
            var window = Window.GetWindow(Owner);

            if (window != null)
            {
                var matrix = PresentationSource.FromVisual(window).CompositionTarget.TransformToDevice;
                return new DpiInfo
                {
                    DpiX = matrix.M11,
                    DpiY = matrix.M22
                };
            }

            return new DpiInfo
            {
                DpiX = 1,
                DpiY = 1
            };
        }

        protected IEnumerable<UIElement> ParentElements => this.Owner.Children.OfType<UIElement>();

        protected abstract bool IsElementFromLayout(UIElement element);

        /// <summary>
        /// Collapses every child of the owner panel that the subclass does not claim through
        /// IsElementFromLayout.
        /// </summary>
        protected void HideForeignParts()
        {
            foreach (var fEl in this.ForeignElements)
            {
                fEl.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        protected enum Orientation
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// A reference type, so ApplyThumbDelta can return its results through the objects passed
        /// in. Bounds default to unbounded on both sides.
        /// </summary>
        protected class BoundaryValue
        {
            public BoundaryValue()
            {
            }

            public double Value { get; set; }

            public double MinValue { get; set; } = double.NegativeInfinity;

            public double MaxValue { get; set; } = double.PositiveInfinity;
        }
    }
}
