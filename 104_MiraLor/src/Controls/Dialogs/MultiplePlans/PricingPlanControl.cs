/*
 * Base content control for a pricing plan card. It exposes a title, a price element, best-value
 * and selected flags, and a user count as dependency properties, so templates and bindings can
 * drive them. It holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public class PricingPlanControl : ContentControl
    {
        /// <summary>
        /// Title defaults to an empty string; the other properties take their type defaults of
        /// null, false or 0.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(PricingPlanControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PriceInfoProperty =
            DependencyProperty.Register("PriceInfo", typeof(FrameworkElement), typeof(PricingPlanControl));

        public static readonly DependencyProperty IsBestValueProperty =
            DependencyProperty.Register("IsBestValue", typeof(bool), typeof(PricingPlanControl));

        public static readonly DependencyProperty IsSelectedProperty =
                    DependencyProperty.Register("IsSelected", typeof(bool), typeof(PricingPlanControl));

        public static readonly DependencyProperty NumberOfUsersProperty =
                    DependencyProperty.Register("NumberOfUsers", typeof(int), typeof(PricingPlanControl));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// PriceInfo takes a whole FrameworkElement, so the caller supplies the full price layout
        /// rather than plain text.
        /// </summary>
        public FrameworkElement PriceInfo
        {
            get { return (FrameworkElement)GetValue(PriceInfoProperty); }
            set { SetValue(PriceInfoProperty, value); }
        }

        public bool IsBestValue
        {
            get { return (bool)GetValue(IsBestValueProperty); }
            set { SetValue(IsBestValueProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public int NumberOfUsers
        {
            get { return (int)GetValue(NumberOfUsersProperty); }
            set { SetValue(NumberOfUsersProperty, value); }
        }
    }
}
