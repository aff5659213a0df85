/*
 * Gives this ribbon icon presenter its own IsEnabled metadata with a change callback. WPF merges
 * property-changed callbacks when metadata is overridden, so callbacks already registered for base
 * types still run before this one.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Fluent;

namespace QuareFen.Wpf.Controls.Ribbon
{
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Automation;
    using Fluent.Automation.Peers;

    public class MSFluentIconPresenter : IconPresenter
    {
        static MSFluentIconPresenter()
        {
            // The override applies only to instances of this type and its subclasses.
            IsEnabledProperty.OverrideMetadata(
                typeof(MSFluentIconPresenter),
                new UIPropertyMetadata(OnIsEnabledChanged));
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
