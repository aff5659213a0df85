/*
 * Supplies the shared sizing arithmetic for panel layouts: clamping a length to a min/max range,
 * moving a splitter between two neighbouring lengths while keeping their sum, and snapping values
 * to device pixels. Lengths are read from and written back to LayoutPartDefinition objects through
 * BoundaryValue, a mutable holder of a value and its bounds. Rounding uses DpiInfo, which
 * UpdateDpi refreshes from the Owner's window, so UpdateDpi runs at the start of a measure pass
 * before any rounding. Subclasses set Owner and implement MeasureOverride and ArrangeOverride.
 */
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace GalreRex.Mail.Wpf.Controls.MainLayout
{
    /// <summary>
    /// Owner must be set before ApplyDelta, ApplyThumbDelta or GetDpi run, because each of them
    /// reads it.
    /// </summary>
    public abstract class LayoutBase : DependencyObject
    {
        #region Enums

        protected enum Orientation
        {
            Horizontal,
            Vertical
        }

        #endregion

        #region Dependency Property

        /// <summary>
        /// Holds a pending drag distance on a thumb between the drag event and the next measure; 0
        /// means there is nothing to apply.
        /// </summary>
        protected static readonly DependencyProperty ThumbDragDeltaProperty = DependencyProperty.RegisterAttached(
            "ThumbDragDelta", typeof(double), typeof(LayoutBase), new PropertyMetadata(0.0));

        protected static void SetThumbDragDelta(Thumb element, double value)
        {
            element.SetValue(ThumbDragDeltaProperty, value);
        }

        protected static double GetThumbDragDelta(Thumb element)
        {
            return (double)element.GetValue(ThumbDragDeltaProperty);
        }

        /// <summary>
        /// No default is given, so a definition starts with a (0,0) cache, and its first nonzero
        /// measured size always counts as a change.
        /// </summary>
        protected static readonly DependencyProperty DesiredSizeCacheProperty = DependencyProperty.RegisterAttached(
            "DesiredSizeCache", typeof(Size), typeof(LayoutBase));

        protected static void SetDesiredSizeCache(DependencyObject element, Size value)
        {
            element.SetValue(DesiredSizeCacheProperty, value);
        }

        protected static Size GetDesiredSizeCache(DependencyObject element)
        {
            return (Size)element.GetValue(DesiredSizeCacheProperty);
        }

        #endregion

        #region Properties

        protected Panel Owner { get; set; }

        protected DpiInfo DpiInfo { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the cached scale with the window's current one, or with 1 when there is no
        /// window.
        /// </summary>
        protected void UpdateDpi()
        {
            DpiInfo = GetDpi();
        }

        protected double GetDpiScale()
        {
            return DpiInfo.DpiX;
        }

        protected void ApplyDelta(LayoutPartDefinition layoutPartDefinition, Orientation orientation, double delta)
        {
            var boundaryValue = new BoundaryValue
            {
                MinValue = GetMinLength(layoutPartDefinition, orientation),
                MaxValue = GetMaxLength(layoutPartDefinition, orientation),
                Value = GetLength(layoutPartDefinition, orientation),
            };

            var newLength = ApplyDelta(boundaryValue, delta);

            SetNewLength(layoutPartDefinition, newLength, orientation);
        }

        /// <summary>
        /// Clamps value plus delta to [MinValue, MaxValue], with the max taking precedence if the
        /// range is inverted. The result is then snapped to device pixels when the owner uses
        /// layout rounding. Example: value 300, delta 150 and max 400 give 400.
        /// </summary>
        protected double ApplyDelta(BoundaryValue value, double lengthDelta)
        {
            var newAmount = value.Value + lengthDelta;
            var newLength = Math.Max(value.MinValue, newAmount);
            newLength = Math.Min(value.MaxValue, newLength);
            if (!Owner.UseLayoutRounding)
                return newLength;

            return RoundLayoutValue(newLength);
        }

        private double GetLength(LayoutPartDefinition layoutPartDefinition, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                return layoutPartDefinition.Width;
            }
            return layoutPartDefinition.Height;
        }

        private double GetMinLength(FrameworkElement frameworkElement, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                return frameworkElement.MinWidth;
            }
            return frameworkElement.MinHeight;
        }

        private double GetMinLength(LayoutPartDefinition layoutPartDefinition, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                return layoutPartDefinition.MinWidth;
            }
            return layoutPartDefinition.MinHeight;
        }

        private double GetMaxLength(FrameworkElement frameworkElement, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                return frameworkElement.MaxWidth;
            }
            return frameworkElement.MaxHeight;
        }

        private double GetMaxLength(LayoutPartDefinition layoutPartDefinition, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                return layoutPartDefinition.MaxWidth;
            }
            return layoutPartDefinition.MaxHeight;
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
        /// Moves lvalue by the drag and rvalue by its negative, so their sum stays constant. When
        /// one side would leave its range, it is pinned to the bound and the excess is taken back
        /// from the other side. Example: l 100 (min 80), r 500 and drag -40 give 60 and 540; the 20
        /// below the min is returned, ending at 80 and 520. Each bound check corrects only one
        /// side. The results are written into the two BoundaryValue objects, which the caller reads
        /// afterwards.
        /// </summary>
        protected void ApplyThumbDelta(
            double thumbDragDeltaChange, BoundaryValue lvalue, BoundaryValue rvalue)
        {
            var lValue = lvalue.Value + thumbDragDeltaChange;
            var rValue = rvalue.Value - thumbDragDeltaChange;

            if (DoubleUtil.LessThan(lValue, lvalue.MinValue))
            {
                rValue -= lvalue.MinValue - lValue;
                lValue = lvalue.MinValue;
            }
            else if (DoubleUtil.LessThan(rValue, rvalue.MinValue))
            {
                lValue -= rvalue.MinValue - rValue;
                rValue = rvalue.MinValue;
            }

            if (DoubleUtil.GreaterThan(lValue, lvalue.MaxValue))
            {
                rValue += lValue - lvalue.MaxValue;
                lValue = lvalue.MaxValue;
            }
            else if (DoubleUtil.GreaterThan(rValue, rvalue.MaxValue))
            {
                lValue += rValue - rvalue.MaxValue;
                rValue = rvalue.MaxValue;
            }

            // Snapping near-equal results back to the original values keeps floating-point noise
            // from producing tiny size changes.
            lValue = DoubleUtil.AreClose(lValue, lvalue.Value) ? lvalue.Value : lValue;
            rValue = DoubleUtil.AreClose(rValue, rvalue.Value) ? rvalue.Value : rValue;

            lvalue.Value = Owner.UseLayoutRounding ? RoundLayoutValue(lValue) : lValue;
            rvalue.Value = Owner.UseLayoutRounding ? RoundLayoutValue(rValue) : rValue;
        }

        /// <summary>
        /// Wraps both definitions' lengths on the chosen axis, runs the splitter arithmetic and
        /// stores the results. The Width/Height coercion on the definitions then applies their
        /// min/max once more.
        /// </summary>
        protected void ApplyThumbDelta(double thumbDragDeltaChange, Orientation orientation, LayoutPartDefinition lDefinition, LayoutPartDefinition rDefinition)
        {
            var lvalue = new BoundaryValue
            {
                MinValue = GetMinLength(lDefinition, orientation),
                MaxValue = GetMaxLength(lDefinition, orientation),
                Value = GetLength(lDefinition, orientation)
            };
            var rvalue = new BoundaryValue
            {
                MinValue = GetMinLength(rDefinition, orientation),
                MaxValue = GetMaxLength(rDefinition, orientation),
                Value = GetLength(rDefinition, orientation)
            };

            ApplyThumbDelta(thumbDragDeltaChange, lvalue, rvalue);

            SetNewLength(lDefinition, lvalue.Value, orientation);
            SetNewLength(rDefinition, rvalue.Value, orientation);
        }

        /// <summary>
        /// Snaps a length to whole device pixels by scaling it to device units, rounding and
        /// scaling back. Example: scale 1.5 and 10.4 give round(15.6) = 16, then 10.667. A scale of
        /// about 1 rounds to whole units directly, and Math.Round rounds halves to even, so 2.5
        /// becomes 2. A NaN, infinite or near-double.MaxValue result falls back to the unrounded
        /// input.
        /// </summary>
        protected double RoundLayoutValue(double value)
        {
            double newValue;
            var dpi = DpiInfo.DpiX;
            if (!DoubleUtil.AreClose(dpi, 1.0))
            {
                newValue = Math.Round(value * dpi) / dpi;

                if (DoubleUtil.IsNaN(newValue) || double.IsInfinity(newValue) || DoubleUtil.AreClose(newValue, double.MaxValue))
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
            return new Rect(
                RoundLayoutValue(rect.X),
                RoundLayoutValue(rect.Y),
                RoundLayoutValue(rect.Width),
                RoundLayoutValue(rect.Height));
        }

        /// <summary>
        /// The window's device transform gives the scale per axis, for example 1.25 at 120 DPI. A
        /// panel not yet inside a window gets 1 on both axes.
        /// </summary>
        protected DpiInfo GetDpi()
        {
            var window = Window.GetWindow(Owner);
            if (window != null)
            {
                var transformToDevice = PresentationSource.FromVisual(window).CompositionTarget.TransformToDevice;
                return new DpiInfo()
                {
                    DpiX = transformToDevice.M11,
                    DpiY = transformToDevice.M22,
                };
            }
            return new DpiInfo()
            {
                DpiX = 1,
                DpiY = 1,
            };
        }

        #endregion

        #region Classes

        /// <summary>
        /// A mutable class, so changes ApplyThumbDelta makes to Value are seen by the caller. The
        /// bounds default to unbounded.
        /// </summary>
        protected class BoundaryValue
        {
            public double Value { get; set; }

            public double MinValue
            {
                get;
                set;
            } = double.NegativeInfinity;

            public double MaxValue
            {
                get;
                set;
            } = double.PositiveInfinity;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Implementations size and place the Owner's children for one layout pass.
        /// </summary>
        public abstract Size MeasureOverride(Size availableSize);

        public abstract Size ArrangeOverride(Size availableSize);

        #endregion
    }
}
