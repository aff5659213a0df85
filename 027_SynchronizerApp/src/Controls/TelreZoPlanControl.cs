/*
 * Extends PricingPlanControl with three bindable dependency properties, an OS-included flag, a
 * selectable flag and a FrameworkElement holding feature content, and supplies its own automation
 * peer for UI automation clients.
 */
using MiraLor.Controls.Dialogs.MultiplePlans;
using System.Windows;
using System.Windows.Automation.Peers;

namespace SynchronizerApp.Controls
{
    public class TelreZoPlanControl : PricingPlanControl
    {
        public static readonly DependencyProperty IsOSIncludedProperty =
            DependencyProperty.Register("IsOSIncluded", typeof(bool), typeof(TelreZoPlanControl));

        public bool IsOSIncluded
        {
            get { return (bool)GetValue(IsOSIncludedProperty); }
            set { SetValue(IsOSIncludedProperty, value); }
        }

        public static readonly DependencyProperty IsSelectableProperty =
            DependencyProperty.Register("IsSelectable", typeof(bool), typeof(TelreZoPlanControl));

        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        /// <summary>
        /// Typed as FrameworkElement, so the value is a ready-built piece of UI rather than plain
        /// data.
        /// </summary>
        public static readonly DependencyProperty FeaturesProperty =
            DependencyProperty.Register("Features", typeof(FrameworkElement), typeof(TelreZoPlanControl));

        public FrameworkElement Features
        {
            get { return (FrameworkElement)GetValue(FeaturesProperty); }
            set { SetValue(FeaturesProperty, value); }
        }

        /// <summary>
        /// Returns a plain FrameworkElementAutomationPeer for this control in place of whatever
        /// peer the base class would create, so accessibility tools see it as a generic element.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }
    }
}
