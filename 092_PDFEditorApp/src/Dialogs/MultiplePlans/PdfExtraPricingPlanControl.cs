/*
 * Extends the shared pricing plan control with five bindable WPF dependency properties: a features
 * title, a list of feature rows, a discount message, and two element slots for a subtitle and a
 * button area. The CLR properties only wrap GetValue and SetValue.
 */
using System.Collections.Generic;
using System.Windows;

using PDFEditorApp.Dialogs.MultiplePlans.Features;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    class PdfExtraPricingPlanControl : MiraLor.Controls.Dialogs.MultiplePlans.PricingPlanControl
    {
        /// <summary>
        /// Registered without metadata, so each property defaults to null and has no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty FeaturesTitleProperty =
            DependencyProperty.Register("FeaturesTitle", typeof(string), typeof(PdfExtraPricingPlanControl));
        
        public static readonly DependencyProperty FeaturesProperty =
            DependencyProperty.Register("Features", typeof(IEnumerable<PdfExtraFeatureViewModel>), typeof(PdfExtraPricingPlanControl));
        
        public static readonly DependencyProperty DiscountMessageProperty =
            DependencyProperty.Register("DiscountMessage", typeof(string), typeof(PdfExtraPricingPlanControl));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register("SubTitle", typeof(FrameworkElement), typeof(PdfExtraPricingPlanControl));

        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.Register("Buttons", typeof(FrameworkElement), typeof(PdfExtraPricingPlanControl));

        /// <summary>
        /// Keep these wrappers to GetValue and SetValue only. WPF bindings and XAML set the value
        /// through the dependency property directly, so they skip any extra logic placed here.
        /// </summary>
        public string FeaturesTitle
        {
            get => (string)GetValue(FeaturesTitleProperty);
            set => SetValue(FeaturesTitleProperty, value);
        }

        public IEnumerable<PdfExtraFeatureViewModel> Features
        {
            get => (IEnumerable<PdfExtraFeatureViewModel>)GetValue(FeaturesProperty);
            set => SetValue(FeaturesProperty, value);
        }

        public string DiscountMessage
        {
            get => (string)GetValue(DiscountMessageProperty);
            set => SetValue(DiscountMessageProperty, value);
        }

        /// <summary>
        /// Takes a whole FrameworkElement rather than text, so the caller supplies ready-built
        /// content.
        /// </summary>
        public FrameworkElement SubTitle
        {
            get => (FrameworkElement)GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }
        public FrameworkElement Buttons
        {
            get => (FrameworkElement)GetValue(ButtonsProperty);
            set => SetValue(ButtonsProperty, value);
        }
    }
}
