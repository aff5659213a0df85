using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SynchronizerApp.Controls
{
    /// <summary>
    /// Progress bar that keeps a leading skipped segment of width SkipValue before the indicator.
    /// </summary>
    public class UsedSpaceProgressBar : ProgressBar
    {
        /// <summary>
        /// The property is registered with ProgressBar as its owner type, not UsedSpaceProgressBar.
        /// </summary>
        public static readonly DependencyProperty SkipValueProperty =
               DependencyProperty.Register("SkipValue", typeof(double), typeof(ProgressBar),
                new PropertyMetadata(0d, OnSkipValueChanged));

        public double SkipValue
        {
            get { return (double)GetValue(SkipValueProperty); }
            set { SetValue(SkipValueProperty, value); }
        }

        #region Privates
        internal FrameworkElement ElementIndicator { get; set; } = default!;

        internal FrameworkElement ElementTrack { get; set; } = default!;

        internal FrameworkElement ElementSpacer { get; set; } = default!;

        /// <summary>
        /// Unhooks the old track before fetching the template parts so handlers do not build up
        /// when the template is reapplied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (ElementTrack != null)
            {
                ElementTrack.SizeChanged -= OnTrackSizeChanged;
            }

            ElementTrack = GetTemplateChild("ProgressBarTrack") as FrameworkElement;
            ElementIndicator = GetTemplateChild("ProgressBarIndicator") as FrameworkElement;
            ElementSpacer = GetTemplateChild("SkipValueSpacer") as FrameworkElement;

            if (ElementTrack != null)
            {
                ElementTrack.SizeChanged += OnTrackSizeChanged;
            }
        }

        /// <summary>
        /// SkipValue as a share of the range, e.g. 20 on a 0 to 100 bar gives 0.2.
        /// </summary>
        internal double GetSkipRatio()
        {
            return SkipValue / GetRange();
        }

        internal double GetRange()
        {
            return Maximum - Minimum;
        }

        /// <summary>
        /// Assumes the sender is a UsedSpaceProgressBar.
        /// </summary>
        private static void OnSkipValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as UsedSpaceProgressBar).SetProgressBarIndicatorLength();
        }

        private void OnTrackSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            SetProgressBarIndicatorLength();
        }

        /// <summary>
        /// Sizes the spacer and indicator by hand from the parent's width without its margins and
        /// padding.
        /// </summary>
        private void SetProgressBarIndicatorLength()
        {
            double minimum = Minimum;
            double maximum = Maximum;
            double value = Value;
            if (ElementTrack is not null && ElementIndicator is not null)
            {
                var indicatorParent = VisualTreeHelper.GetParent(ElementIndicator) as FrameworkElement;

                if (indicatorParent is null)
                    return;

                double indicatorMargins = ElementIndicator.Margin.Left + ElementIndicator.Margin.Right;

                if (indicatorParent is Border indicatorBorder)
                {
                    indicatorMargins += indicatorBorder.Padding.Left + indicatorBorder.Padding.Right;
                }
                else if (indicatorParent is Control indicatorControl)
                {
                    indicatorMargins += indicatorControl.Padding.Left + indicatorControl.Padding.Right;
                }
                // Indeterminate or empty ranges fill the whole track, which also avoids dividing
                // by zero.
                var indicatorProgressRatio = IsIndeterminate || maximum == minimum ? 1 : (value - minimum) / (maximum - minimum);
                var trackLength = Math.Max(0, indicatorParent.ActualWidth - indicatorMargins);

                if (ElementSpacer != null)
                {
                    // The spacer takes its share of the full track; the indicator ratio then
                    // applies to what is left. Example: 200 px, skip 0.25, value ratio 0.5 gives
                    // 50 px spacer and a 75 px indicator.
                    ElementSpacer.Width = trackLength * GetSkipRatio();
                    trackLength -= ElementSpacer.Width;
                }

                ElementIndicator.Width = indicatorProgressRatio * trackLength;
            }
        }
        #endregion
    }
}
