/*
 * Extends the pricing plan card with OfficeSuite-specific dependency properties: a brush for the
 * plan, a multi-platform flag, resource keys for the device and storage text, and a highlight
 * label. Each CLR property only wraps GetValue and SetValue on its registered property. Values set
 * by bindings, styles or code therefore all pass through the WPF property system.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WebService = MiraLor.WebServices;
using QuareFen.Constants.Monetization;
using QuareFen.Core;
using QuareFen.Localization.Resources;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public class OfficeSuitePricingPlanControl : PricingPlanControl
    {
        /// <summary>
        /// No metadata is given here, so PlanBrush and both string keys default to null and
        /// SupportMultiPlatform defaults to false.
        /// </summary>
        public static readonly DependencyProperty PlanBrushProperty =
            DependencyProperty.Register("PlanBrush", typeof(Brush), typeof(OfficeSuitePricingPlanControl));

        public static readonly DependencyProperty SupportMultiPlatformProperty =
            DependencyProperty.Register("SupportMultiPlatform", typeof(bool), typeof(OfficeSuitePricingPlanControl));

        public static readonly DependencyProperty PlanDevicesStringKeyProperty =
    DependencyProperty.Register("PlanDevicesStringKey", typeof(string), typeof(OfficeSuitePricingPlanControl));

        public static readonly DependencyProperty PlanStorageStringKeyProperty =
            DependencyProperty.Register("PlanStorageStringKey", typeof(string), typeof(OfficeSuitePricingPlanControl));

        /// <summary>
        /// The default is the SharedStrings best-value label, captured once when the type's static
        /// fields are initialized, and used by any card that sets no other text.
        /// </summary>
        public static readonly DependencyProperty HighlightTextProperty =
            DependencyProperty.Register("HighlightText", typeof(string), typeof(OfficeSuitePricingPlanControl), new PropertyMetadata(SharedStrings.BestValueLabel));

        public Brush PlanBrush
        {
            get { return (Brush)GetValue(PlanBrushProperty); }
            set { SetValue(PlanBrushProperty, value); }
        }

        public bool SupportMultiPlatform
        {
            get { return (bool)GetValue(SupportMultiPlatformProperty); }
            set { SetValue(SupportMultiPlatformProperty, value); }
        }

        public string PlanDevicesStringKey
        {
            get { return (string)GetValue(PlanDevicesStringKeyProperty); }
            set { SetValue(PlanDevicesStringKeyProperty, value); }
        }

        public string PlanStorageStringKey
        {
            get { return (string)GetValue(PlanStorageStringKeyProperty); }
            set { SetValue(PlanStorageStringKeyProperty, value); }
        }

        public string HighlightText
        {
            get { return (string)GetValue(HighlightTextProperty); }
            set { SetValue(HighlightTextProperty, value); }
        }
    }
}
