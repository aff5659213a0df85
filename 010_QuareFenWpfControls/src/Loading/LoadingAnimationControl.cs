/*
 * Templated control that declares dependency properties for a loading overlay: an animation
 * source, its size and stretch, a background opacity, and an optional message. It has no logic of
 * its own, so what these values do on screen depends on the control's template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Loading
{
    public class LoadingAnimationControl : Control
    {
        static LoadingAnimationControl()
        {
            // Makes the default theme style keyed on this type apply instead of the one for
            // Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingAnimationControl), new FrameworkPropertyMetadata(typeof(LoadingAnimationControl)));
        }

        /// <summary>
        /// No metadata is given, so the value starts null.
        /// </summary>
        public static readonly DependencyProperty AnimationUriProperty =
            DependencyProperty.Register("AnimationUri", typeof(Uri), typeof(LoadingAnimationControl));

        public Uri AnimationUri
        {
            get { return (Uri)GetValue(AnimationUriProperty); }
            set { SetValue(AnimationUriProperty, value); }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsOpacityEnabledProperty =
            DependencyProperty.Register("IsOpacityEnabled", typeof(bool), typeof(LoadingAnimationControl), new PropertyMetadata(false));

        public bool IsOpacityEnabled
        {
            get { return (bool)GetValue(IsOpacityEnabledProperty); }
            set { SetValue(IsOpacityEnabledProperty, value); }
        }

        /// <summary>
        /// Defaults to Stretch.None, the WPF value for keeping content at its natural size.
        /// </summary>
        public static readonly DependencyProperty AnimationStretchProperty =
            DependencyProperty.Register("AnimationStretch", typeof(Stretch), typeof(LoadingAnimationControl), new PropertyMetadata(Stretch.None));

        public Stretch AnimationStretch
        {
            get { return (Stretch)GetValue(AnimationStretchProperty); }
            set { SetValue(AnimationStretchProperty, value); }
        }

        /// <summary>
        /// NaN is the WPF value for an Auto size, so by default no width is imposed.
        /// </summary>
        public static readonly DependencyProperty AnimationWidthProperty =
            DependencyProperty.Register("AnimationWidth", typeof(double), typeof(LoadingAnimationControl), new PropertyMetadata(double.NaN));

        public double AnimationWidth
        {
            get { return (double)GetValue(AnimationWidthProperty); }
            set { SetValue(AnimationWidthProperty, value); }
        }

        /// <summary>
        /// Also NaN by default, meaning an Auto height.
        /// </summary>
        public static readonly DependencyProperty AnimationHeightProperty =
            DependencyProperty.Register("AnimationHeight", typeof(double), typeof(LoadingAnimationControl), new PropertyMetadata(double.NaN));

        public double AnimationHeight
        {
            get { return (double)GetValue(AnimationHeightProperty); }
            set { SetValue(AnimationHeightProperty, value); }
        }

        /// <summary>
        /// Defaults to 0.85, a mostly opaque background.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty =
            DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(LoadingAnimationControl), new PropertyMetadata(0.85));

        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// Null by default; whether a message is shown is controlled separately by
        /// ShowLoadingMessage.
        /// </summary>
        public static readonly DependencyProperty LoadingMessageProperty =
            DependencyProperty.Register("LoadingMessage", typeof(string), typeof(LoadingAnimationControl), new PropertyMetadata(null));

        public string LoadingMessage
        {
            get { return (string)GetValue(LoadingMessageProperty); }
            set { SetValue(LoadingMessageProperty, value); }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty ShowLoadingMessageProperty =
            DependencyProperty.Register("ShowLoadingMessage", typeof(bool), typeof(LoadingAnimationControl), new PropertyMetadata(true));

        public bool ShowLoadingMessage
        {
            get { return (bool)GetValue(ShowLoadingMessageProperty); }
            set { SetValue(ShowLoadingMessageProperty, value); }
        }
    }
}
