using QuareFen.Wpf.Controls.SideBars;
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// A behavior that adds a custom Adorner to selected item.
    /// It can be placed on any UI object that is previewing in SideBarControl
    /// </summary>
    public class SideBarPopupAdornerBehavior : Microsoft.Xaml.Behaviors.Behavior<UIElement>
    {
        /// <summary>
        /// Changing the template while a popup is shown swaps it on the live content; otherwise the
        /// next popup picks it up.
        /// </summary>
        public static readonly DependencyProperty AdornerTemplateProperty = DependencyProperty.Register(nameof(AdornerTemplate), typeof(DataTemplate),
                                                                                typeof(SideBarPopupAdornerBehavior), new(OnAdornerTemplateChanged));

        private SideBarPopupAdorner templatedAdorner = null;
        private ContentControl adornerContent = null;
        private ScrollViewer scrollViewer = null;
        private AdornerLayer adornerLayer;

        /// <summary>
        /// Time of the last scroll change; MinValue means no scroll yet, so the first popup is
        /// never held back.
        /// </summary>
        private DateTime animationStarted = DateTime.MinValue;

        public SideBarPopupAdornerBehavior()
        {
            // Show takes the popup text as its command parameter; hide takes none.
            ShowAdornerCommand = new DelegateCommand<string>(AddAdorner);
            HideAdornerCommand = new DelegateCommand(RemoveAdorner);
        }

        public ICommand ShowAdornerCommand { get; private set; }
        public ICommand HideAdornerCommand { get; private set; }

        public DataTemplate AdornerTemplate
        {
            get => (DataTemplate)GetValue(AdornerTemplateProperty);
            set => SetValue(AdornerTemplateProperty, value);
        }

        /// <summary>
        /// Triggers when the behavior gets attached to the host control.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The layer is looked up once, at attach time, so the host must already sit inside a
            // tab control with a provider set, or this throws.
            adornerLayer = GetMainContentAdornerLayer();
        }

        /// <summary>
        /// Detaches and dispose stuff where it needs to.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Takes off any popup still shown so it does not stay on the layer after the behavior
            // leaves.
            RemoveAdorner();
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= Scroll_ScrollChanged;
            }
        }

        /// <summary>
        /// Triggers as soon as the adorner template changed.
        /// </summary>
        private static void OnAdornerTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SideBarPopupAdornerBehavior b && b.adornerContent != null)
            {
                b.adornerContent.ContentTemplate = (DataTemplate)e.NewValue;
            }
        }

        /// <summary>
        /// Triggers when the scroll viewer scrolls its content.
        /// This method removes the popup as soon as you move one pixel.
        /// It also resets the triggered time that is use to avoid showing unwanted popups.
        /// </summary>
        private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            RemoveAdorner();
            // Restarts the quiet period that AddAdorner waits out before it shows another popup.
            animationStarted = DateTime.Now;
        }

        /// <summary>
        /// Adds the adorner to the host control
        /// </summary>
        private void AddAdorner(string text)
        {
            if (AdornerTemplate is null)
            {
                return;
            }

            // Without a visible horizontal scroll bar the list is treated as not scrollable, so
            // the popup shows at once and the scroll handler is unhooked.
            if (!IsScrollEnabled())
            {
                scrollViewer.ScrollChanged -= Scroll_ScrollChanged;
                CreateAndShowAdorner(text);
            }
            else if (DateTime.Now.Subtract(animationStarted) > TimeSpan.FromSeconds(0.6))
            {
                // Reached only when more than 0.6 s have passed since the last scroll change, so
                // popups do not flash while the list still moves. Removing before adding keeps a
                // single subscription across repeated shows.
                scrollViewer.ScrollChanged -= Scroll_ScrollChanged;
                scrollViewer.ScrollChanged += Scroll_ScrollChanged;
                CreateAndShowAdorner(text);
            }
        }

        /// <summary>
        /// Helper method that creates the Adorner
        /// </summary>
        /// <param name="text">The text</param>
        private void CreateAndShowAdorner(string text)
        {
            // Each popup gets fresh content; the template is set after the view model so it
            // renders that text.
            RemoveAdorner();
            adornerContent = new ContentControl();
            adornerContent.Content = new SideBarPopupViewModel(text);
            adornerContent.ContentTemplate = AdornerTemplate;
            adornerLayer.Add(templatedAdorner = new SideBarPopupAdorner(AssociatedObject, adornerContent));
        }

        /// <summary>
        /// Determines if a scroll viewer can be scrolled
        /// </summary>
        private bool IsScrollEnabled()
        {
            scrollViewer = AssociatedObject.FindParent<ScrollViewer>(false);
            // Only the horizontal scroll bar counts here; vertical scrolling is not checked.
            return scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible;
        }

        /// <summary>
        /// Get the AdornerLayer from the first parent tab control
        /// </summary>
        private AdornerLayer GetMainContentAdornerLayer()
        {
            AdornerLayer AdornerLayer = null;

            // get the first parent that is a tabcontrol
            var tabcontrol = AssociatedObject.ParentOfType<TabControl>();
            if (tabcontrol != null)
            {
                // now get the stuff we need set on the tab control
                var adornerLayerProvider = TabControlAttachedProperties.GetAdornerLayerProvider(tabcontrol);
                if (adornerLayerProvider != null)
                {
                    // The layer comes from the provider element set on the tab control, not from
                    // the host element itself.
                    AdornerLayer = AdornerLayer.GetAdornerLayer(adornerLayerProvider);
                }
            }

            // ... when we have not found anything useful, we end here.
            if (AdornerLayer is null)
            {
                throw new NullReferenceException($"No suitable adorner found for : {AssociatedObject}");
            }

            return AdornerLayer;
        }

        private void RemoveAdorner()
        {
            // Does nothing when no popup is shown. Clearing the content field stops later template
            // changes from reaching removed content.
            if (templatedAdorner != null)
            {
                adornerLayer.Remove(templatedAdorner);
                templatedAdorner = null;
                adornerContent = null;
            }
        }
    }
}
