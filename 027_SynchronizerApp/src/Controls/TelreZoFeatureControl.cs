/*
 * Declares a content control that adds two bindable dependency properties, a disabled flag and a
 * feature text, alongside the content it hosts, for its template to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace SynchronizerApp.Controls
{
    public class TelreZoFeatureControl : ContentControl
    {
        /// <summary>
        /// No metadata is given, so IsDisabled defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsDisabledProperty =
            DependencyProperty.Register("IsDisabled", typeof(bool), typeof(TelreZoFeatureControl));

        public bool IsDisabled
        {
            get { return (bool)GetValue(IsDisabledProperty); }
            set { SetValue(IsDisabledProperty, value); }
        }

        public static readonly DependencyProperty FeatureTextProperty =
            DependencyProperty.Register("FeatureText", typeof(string), typeof(TelreZoFeatureControl));

        public string FeatureText
        {
            get { return (string)GetValue(FeatureTextProperty); }
            set { SetValue(FeatureTextProperty, value); }
        }
    }
}
