/*
 * Builds a hover ToolTip for an annotation view, using this control as its content. Markup
 * annotations show their contents and title, widgets show their alternate name, and links show
 * their URI under a localized title. Create returns null for any other view type, a free-text
 * editor or empty content, so callers must handle a missing tooltip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PDF.Controls.Annotations;

namespace PDFCommon.Views
{
    /// <summary>
    /// Interaction logic for MarkupToolTip.xaml
    /// </summary>
    public partial class MarkupToolTip : UserControl
    {
        private const string LinkTooltipTitleKey = "LinkTooltipTitle";
        public MarkupToolTip()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return TextBlockTitle.Text; }
            set
            {
                TextBlockTitle.Text = value;
                // An empty title collapses its text block, so a tooltip with only a description
                // takes no title space.
                if (value.Length > 0)
                {
                    TextBlockTitle.Visibility = Visibility.Visible;
                }
                else
                {
                    TextBlockTitle.Visibility = Visibility.Collapsed;
                }
            }
        }

        public string Description
        {
            get { return TextBlockDscription.Text; }
            set { TextBlockDscription.Text = value; }
        }

        public static ToolTip Create(AnnotationView view)
        {
            var toolTipVM = new MarkupToolTip();

            // MarkupAnnotationView is tested first. A FreeTextEditor, being a subclass, lands here
            // and is excluded explicitly.
            if (view is MarkupAnnotationView)
            {
                var markup = view as MarkupAnnotationView;

                string popupContents = markup.AnnotationContents;
                // FreeTextEditor which is a child of MarkupAnnotationView, returns null here, 
                // so do not show the tooltip for it.
                // If the contents are empty, do not show the tooltip at all
                if (markup is FreeTextEditor || String.IsNullOrEmpty(popupContents))
                {
                    return null;
                }

                toolTipVM.Description = popupContents;
                toolTipVM.Title = markup.Title;
            }
            else if (view is WidgetView)
            {
                var widgetView = view as WidgetView;

                // Widgets set no Title, so the title block keeps its XAML state.
                var alternateName = widgetView.AlternateName;

                if (String.IsNullOrEmpty(alternateName))
                {
                    return null;
                }

                toolTipVM.Description = alternateName;
            }
            else if (view is LinkAnnotationView)
            {
                var url = (view as LinkAnnotationView).Uri;

                // Only null is rejected here, so an empty URI string still produces a tooltip.
                if (url != null)
                {
                    toolTipVM.Description = url;
                    toolTipVM.Title = OfficeSuite.Localization.LocalizersRegistry.Localize(LinkTooltipTitleKey);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            var customToolTip = new ToolTip();

            customToolTip.Content = toolTipVM;

            // FindResource throws if the key is missing. The null check therefore only covers a
            // resource that exists but is not a Style.
            var style = Application.Current.FindResource("AnnotationToolTipStyle") as Style;

            if (style != null)
            {
                customToolTip.Style = style;
            }

            return customToolTip;
        }
    }
}
