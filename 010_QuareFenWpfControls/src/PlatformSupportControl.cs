/*
 * Defines a templated control that carries two boolean dependency properties, AndroidSupport and
 * AppleSupport, both false by default; it has no logic of its own, so any visual effect comes from
 * its template or bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
    public class PlatformSupportControl : Control
    {
        /// <summary>
        /// The registered name matches the CLR wrapper, which XAML and bindings rely on.
        /// </summary>
        public static readonly DependencyProperty AndroidSupportProperty =
            DependencyProperty.Register("AndroidSupport", typeof(bool), typeof(PlatformSupportControl),
                new PropertyMetadata(false));

        public bool AndroidSupport
        {
            get { return (bool)GetValue(AndroidSupportProperty); }
            set { SetValue(AndroidSupportProperty, value); }
        }

        public static readonly DependencyProperty AppleSupportProperty =
            DependencyProperty.Register("AppleSupport", typeof(bool), typeof(PlatformSupportControl),
                new PropertyMetadata(false));

        public bool AppleSupport
        {
            get { return (bool)GetValue(AppleSupportProperty); }
            set { SetValue(AppleSupportProperty, value); }
        }
    }
}
