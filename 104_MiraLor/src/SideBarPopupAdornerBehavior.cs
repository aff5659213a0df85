/*
 * Shows a popup adorner with a given text over the associated element, and hides it, through
 * ShowAdornerCommand and HideAdornerCommand. The popup is a ContentControl holding a
 * SideBarPopupViewModel, rendered with AdornerTemplate. It is added to the adorner layer of the
 * main window's MainContentGrid, which is looked up once at construction. When the enclosing
 * ScrollViewer shows a horizontal scroll bar, any scroll removes the popup. A new popup is then
 * shown only after 0.6 seconds without scrolling.
 */
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace MiraLor
{
    public class SideBarPopupAdornerBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty AdornerTemplateProperty =
            DependencyProperty.Register("AdornerTemplate", typeof(DataTemplate), typeof(SideBarPopupAdornerBehavior),
                new PropertyMetadata(OnAdornerTemplateChanged));

        /// <summary>
        /// Resolved in the constructor, before any element is attached. Construction throws if the
        /// main content grid has no adorner layer.
        /// </summary>
        private readonly AdornerLayer adornerLayer;

        private SideBarPopupAdorner templatedAdorner;
        private ContentControl adornerContent;

        /// <summary>
        /// Time of the last scroll. The default value makes the first show pass the 0.6 second
        /// check, because the elapsed time since that default is huge.
        /// </summary>
        private DateTime animationStarted;

        private ScrollViewer scrollViewer;

        public SideBarPopupAdornerBehavior()
        {
            templatedAdorner = null;
            adornerContent = null;

            scrollViewer = null;
            animationStarted = default;
            adornerLayer = GetMainContentAdornerLayer();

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

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            RemoveAdorner();
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= Scroll_ScrollChanged;
            }
        }

        /// <summary>
        /// Pushes a new template into a popup that is currently shown. With no popup shown, the new
        /// value is only used by the next CreateAndShowAdorner.
        /// </summary>
        private static void OnAdornerTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SideBarPopupAdornerBehavior behavior && behavior.adornerContent != null)
            {
                behavior.adornerContent.ContentTemplate = (DataTemplate)e.NewValue;
            }
        }
        /// <summary>
        /// Hides the popup on any scroll and restarts the quiet period checked in AddAdorner.
        /// </summary>
        private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            RemoveAdorner();
            animationStarted = DateTime.Now;
        }

        private void AddAdorner(string text)
        {
            if (AdornerTemplate is null)
            {
                return;
            }

            // Without a horizontal scroll bar, the scroll handler is dropped so the popup is not
            // hidden by scrolling, and it is shown at once.
            if (!IsScrollEnabled())
            {
                scrollViewer.ScrollChanged -= Scroll_ScrollChanged;
                CreateAndShowAdorner(text);
                return;
            }

            // Example: after a scroll at time t, a show at t+0.4 s is ignored and a show at t+0.7
            // s succeeds. Removing the handler before adding it keeps exactly one subscription.
            if (DateTime.Now.Subtract(animationStarted) > TimeSpan.FromSeconds(0.6))
            {
                scrollViewer.ScrollChanged -= Scroll_ScrollChanged;
                scrollViewer.ScrollChanged += Scroll_ScrollChanged;
                CreateAndShowAdorner(text);
            }
        }
        /// <summary>
        /// A popup still shown is removed first, so a second show without a hide does not leave
        /// the old one on the layer.
        /// </summary>
        private void CreateAndShowAdorner(string text)
        {
            RemoveAdorner();
            adornerContent = new ContentControl()
            {
                Content = new SideBarPopupViewModel(text),
                ContentTemplate = AdornerTemplate
            };
            adornerLayer.Add(templatedAdorner = new SideBarPopupAdorner(AssociatedObject, adornerContent));
        }

        private bool IsScrollEnabled()
        {
            // Also caches the found ScrollViewer. AddAdorner and OnDetaching use that cached value
            // to subscribe and unsubscribe the scroll handler.
            scrollViewer = AssociatedObject.FindParent<ScrollViewer>(false);

            return scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible;
        }

        private AdornerLayer GetMainContentAdornerLayer()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer((EldaNix.CurrentMSApp.MainWindow as OfficeWindowBase).MainContentGrid);
            if (layer is null) throw new NullReferenceException(string.Format("No suitable adorner found for : {0}", AssociatedObject));
            return layer;
        }

        /// <summary>
        /// Clearing adornerContent as well stops OnAdornerTemplateChanged from updating a popup
        /// that is no longer on the layer. Calls with no popup shown do nothing.
        /// </summary>
        private void RemoveAdorner()
        {
            if (templatedAdorner != null)
            {
                adornerLayer.Remove(templatedAdorner);
                templatedAdorner = null;
                adornerContent = null;
            }
        }
    }
}
