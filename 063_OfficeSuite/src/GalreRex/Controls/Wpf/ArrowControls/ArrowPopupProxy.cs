/*
 * Defers building a popup until it is needed. The proxy presents nothing until its ContentTemplate
 * is set from PopupTemplate, either when the mouse first enters PlacementTarget or when OpenPopup
 * is called. OpenPopup opens the ArrowPopup named "ArrowPopup" if the template has already
 * produced it. Otherwise a flag makes OnVisualChildrenChanged open the popup once it is added.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Controls.Wpf.ArrowControls
{
    public class ArrowPopupProxy : ContentPresenter
    {
        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.Register("PlacementTarget", typeof(UIElement), typeof(ArrowPopupProxy), new PropertyMetadata(OnPlacementTargetPropertyChanged));

        public static readonly DependencyProperty PopupTemplateProperty =
            DependencyProperty.Register("PopupTemplate", typeof(DataTemplate), typeof(ArrowPopupProxy));

        private bool openWhenMaterialized;

        public ArrowPopupProxy()
        {
            // Content stays null; the visible tree comes only from ContentTemplate.
            this.Content = null;
        }

        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        public UIElement PlacementTarget
        {
            get
            {
                return (UIElement)GetValue(PlacementTargetProperty);
            }

            set
            {
                SetValue(PlacementTargetProperty, value);
            }
        }

        /// <summary>
        /// Each new UIElement target gets a MouseEnter handler that copies PopupTemplate into
        /// ContentTemplate on first hover, leaving any template already set untouched.
        /// </summary>
        private static void OnPlacementTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ArrowPopupProxy ctrl = d as ArrowPopupProxy;
            if (e.NewValue is UIElement target)
            {
                target.MouseEnter += (s, ev) =>
                {
                    if (ctrl.ContentTemplate == null)
                    {
                        ctrl.ContentTemplate = ctrl.PopupTemplate;
                    }
                };
            }
        }

        public DataTemplate PopupTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PopupTemplateProperty);
            }

            set
            {
                SetValue(PopupTemplateProperty, value);
            }
        }

        public void OpenPopup()
        {
            if (ContentTemplate == null)
            {
                ContentTemplate = PopupTemplate;
            }

            // ContentTemplate is still null here if PopupTemplate is unset, and then nothing
            // happens.
            if (ContentTemplate != null)
            {
                if (this.FindChild<ArrowPopup>("ArrowPopup") is ArrowPopup popup)
                {
                    popup.IsOpen = true;
                }
                else
                {
                    // The template has not produced the popup yet, so opening waits for
                    // OnVisualChildrenChanged.
                    this.openWhenMaterialized = true;
                }
            }
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            // Any ArrowPopup added while the flag is set is opened, whatever its name.
            if (visualAdded is ArrowPopup arrowPopup && this.openWhenMaterialized)
            {
                arrowPopup.IsOpen = true;
            }
        }
    }
}
