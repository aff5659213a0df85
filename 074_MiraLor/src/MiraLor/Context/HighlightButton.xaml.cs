/*
 * User control that loads its XAML and exposes a tooltip title and description as dependency
 * properties, so markup can bind or style them. The static constructor overrides the type's
 * default UI Automation id, so every instance reports it unless one sets its own.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor.Context
{
    public partial class HighlightButton : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null and a change triggers no callback or
        /// re-render.
        /// </summary>
        public static readonly DependencyProperty TooltipTitleProperty =
            DependencyProperty.Register("TooltipTitle", typeof(string), typeof(HighlightButton));

        public static readonly DependencyProperty TooltipDescriptionProperty =
            DependencyProperty.Register("TooltipDescription", typeof(string), typeof(HighlightButton));

        public string TooltipTitle
        {
            get { return GetValue(TooltipTitleProperty) as string; }
            set { SetValue(TooltipTitleProperty, value); }
        }

        public string TooltipDescription
        {
            get { return GetValue(TooltipDescriptionProperty) as string; }
            set { SetValue(TooltipDescriptionProperty, value); }
        }

        static HighlightButton()
        {
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(HighlightButton), new System.Windows.FrameworkPropertyMetadata("HighlightButton"));
        }

        public HighlightButton()
        {
            InitializeComponent();
        }
    }
}
