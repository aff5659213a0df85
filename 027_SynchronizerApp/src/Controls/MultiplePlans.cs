/*
 * Declares a WPF control with a single bindable flag, HasLoadedPlans, which starts as false
 * through its property metadata for templates or triggers to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace SynchronizerApp.Controls
{
    public class MultiplePlans : Control
    {
        public static readonly DependencyProperty HasLoadedPlansProperty =
            DependencyProperty.Register("HasLoadedPlans", typeof(bool), typeof(MultiplePlans),
                new PropertyMetadata(false));

        public bool HasLoadedPlans
        {
            get { return (bool)GetValue(HasLoadedPlansProperty); }
            set { SetValue(HasLoadedPlansProperty, value); }
        }
    }
}
