/*
 * Templated control that drops its content's generated visual tree when unloaded, by giving its
 * ContentPresenter an empty DataTemplate, and puts the ContentTemplate property value back when
 * loaded again. The template must provide a ContentPresenter named PART_ContentPresenter.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.Loading
{
    public class ResetChildVisualTreeOnUnload : Control
    {
        /// <summary>
        /// One empty template shared by all instances; reference equality with it marks a presenter
        /// as reset.
        /// </summary>
        internal static readonly DataTemplate NullTemplate;

        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ResetChildVisualTreeOnUnload), new PropertyMetadata(null));

        private ContentPresenter contentPresenter;

        static ResetChildVisualTreeOnUnload()
        {
            NullTemplate = new DataTemplate();

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResetChildVisualTreeOnUnload), new FrameworkPropertyMetadata(typeof(ResetChildVisualTreeOnUnload)));
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public ResetChildVisualTreeOnUnload()
        {
            Loaded += RemoveContentFromVisualTreeOnUnload_Loaded;
            Unloaded += RemoveContentFromVisualTreeOnUnload_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            contentPresenter = (ContentPresenter)GetTemplateChild("PART_ContentPresenter");
            // ContentTemplate is copied here once; with no change callback, later changes reach
            // the presenter only on the next Loaded after an unload.
            contentPresenter.ContentTemplate = ContentTemplate;
        }

        private void RemoveContentFromVisualTreeOnUnload_Unloaded(object sender, RoutedEventArgs e)
        {
            if (contentPresenter != null)
            {
                contentPresenter.ContentTemplate = NullTemplate;
            }
        }

        private void RemoveContentFromVisualTreeOnUnload_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a presenter reset by Unloaded is restored, so the first Loaded after
            // OnApplyTemplate changes nothing.
            if (contentPresenter != null && contentPresenter.ContentTemplate == NullTemplate)
            {
                contentPresenter.ContentTemplate = ContentTemplate;
            }
        }
    }
}
