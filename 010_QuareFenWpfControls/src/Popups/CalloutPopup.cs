/*
 * Wraps the popup's content in a Callout control and makes that callout the popup's real child.
 * The constructor gets the callout from the virtual CreateCallout, and the one-shot Initialized
 * handler copies the popup's state onto it through ConfigureCallout before installing it with
 * base.Child. After that, the overrides keep the callout's arrow side, offsets and nudge vector in
 * step with the base popup's placement logic. When the base popup probes a placement, it is given
 * the callout's size, with room for the arrow and shadow added in some cases.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Controls.Popups;
using System.Windows.Markup;

namespace QuareFen.Wpf.Controls.Popups
{
    /// <summary>
    /// XAML content goes to this class's Child property, which hides Popup.Child; the popup's
    /// actual child is set to the callout through base.Child.
    /// </summary>
    [DefaultProperty("Child")]
    [ContentProperty("Child")]
    public class CalloutPopup : OfficeSuitePopup
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register(
            "Child", typeof(UIElement), typeof(CalloutPopup), new PropertyMetadata(null, OnChildChanged));

        /// <summary>
        /// Read only by ConfigureCallout and has no change callback, so it is applied once at
        /// initialization.
        /// </summary>
        public static readonly DependencyProperty CalloutStyleProperty = DependencyProperty.Register(
            "CalloutStyle", typeof(Style), typeof(CalloutPopup), new PropertyMetadata());

        /// <summary>
        /// Callout Content Template
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(
            "ContentTemplate", typeof(DataTemplate), typeof(CalloutPopup),
            new PropertyMetadata(null, OnContentTemplateChanged));

        /// <summary>
        /// CreateCallout runs before a derived class's constructor body, so an override cannot rely
        /// on fields that body sets.
        /// </summary>
        public CalloutPopup()
        {
            System.Windows.Automation.AutomationProperties.SetAutomationId(this, "CalloutMenu");

            // Callout must exist before any ContentTemplate change, because
            // OnContentTemplateChanged dereferences it without a check.
            Callout = CreateCallout();
            

            // configure Callout
            Initialized += CalloutPopup_Initialized;

            // Lets the area around the callout's arrow and shadow show through instead of being
            // painted as an opaque rectangle.
            AllowsTransparency = true;
        }
        #region Properties

        /// <summary>
        /// Assigned once in the constructor and never replaced.
        /// </summary>
        public Callout Callout { get; private set; }

        public UIElement Child
        {
            get { return (UIElement)GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }

        public Style CalloutStyle
        {
            get { return (Style)GetValue(CalloutStyleProperty); }
            set { SetValue(CalloutStyleProperty, value); }
        }

        /// <summary>
        /// Callout Content Template.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ContentTemplateProperty);
            }
            set
            {
                SetValue(ContentTemplateProperty, value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Copies the popup's current state onto the callout. Template and style are copied only
        /// when set, otherwise the callout keeps its own.
        /// </summary>
        /// <summary>
        /// The callout the popup shows; a derived popup gives its own kind of callout.
        /// </summary>
        public virtual Callout CreateCallout()
        {
            return new Callout();
        }

        /// <summary>
        /// Runs once from the Initialized handler, before the callout becomes the popup's child,
        /// and reads the placement current at that moment.
        /// </summary>
        public virtual void ConfigureCallout()
        {
            Callout.Content = Content;
            Callout.ArrowPosition = CurrentPlacement.ToArrowPosition();
            Callout.HorizontalOffset = HorizontalOffset;
            Callout.VerticalOffset = VerticalOffset;


            // A null template or style leaves the callout's own values in place, unlike
            // OnContentTemplateChanged, which also forwards null.
            if (ContentTemplate != null)
            {
                Callout.ContentTemplate = ContentTemplate;
            }

            if (CalloutStyle != null)
            {
                (Callout as FrameworkElement).Style = CalloutStyle;
            }


        }



        /// <summary>
        /// Callout is null until the constructor assigns it, so the guard skips offset changes
        /// raised before then.
        /// </summary>
        protected override void OnHorizontalOffsetChanged(double newValue)
        {
            if (Callout != null)
                Callout.HorizontalOffset = newValue;
        }


        protected override void OnVerticalOffsetChanged(double newValue)
        {
            if (Callout != null)
                Callout.VerticalOffset = newValue;
        }

        #region General Popup Overrides

        #region GetChildSize

        /// <summary>
        /// The base popup calls this with each placement it tries, so every candidate is sized with
        /// the arrow on the matching side.
        /// </summary>
        protected override Size GetChildSize(PlacementMode probingPlacement)
        {
            return GetCalloutSize(probingPlacement.ToArrowPosition());
        }

        #region Helpers

        /// <summary>
        /// Grows the size only along the axis the arrow points on. For example, a desired size of
        /// 200x100 with ArrowHeight 10, ShadowDepth 4 and a Left arrow gives 214x100, while Top
        /// gives 200x114.
        /// </summary>
        private Size GetCalloutSize(ArrowPosition arrowPosition)
        {
            var desiredSize = Callout.DesiredSize.Width != 0 || Callout.DesiredSize.Height != 0
                                  ? Callout.DesiredSize
                                  : new Size(0, 0);

            // Without this flag, the callout's DesiredSize is returned unchanged.
            if (Callout.MeasurePathWithInfinity)
            {
                var width = desiredSize.Width;
                var height = desiredSize.Height;

                // add Callout Arrow height
                if (arrowPosition == ArrowPosition.Left || arrowPosition == ArrowPosition.Right)
                {
                    var additionalWidth = Callout.ArrowHeight;

                    width += (additionalWidth + Callout.ShadowDepth);
                }

                if (arrowPosition == ArrowPosition.Top || arrowPosition == ArrowPosition.Bottom)
                {
                    var additionalHeight = Callout.ArrowHeight;

                    height += (additionalHeight + Callout.ShadowDepth);
                }


                return new Size(width, height);
            }
            return desiredSize;
        }
        #endregion Helpers
        #endregion GetChildSize

        #region OnPlacementChanged
        /// <summary>
        /// The callout is updated before the base call, so it already reflects the new placement
        /// while the base logic runs.
        /// </summary>
        protected override void OnPlacementChanged()
        {
            Callout.ArrowPosition = CurrentPlacement.ToArrowPosition();
            Callout.NudgedTranslation = NudgedTranslation;

            base.OnPlacementChanged();
        }
        #endregion OnPlacementChanged

        #region OnNudgedTranslationChanged

        /// <summary>
        /// Keeps the callout's drawn offset equal to the popup's nudge after each change.
        /// </summary>
        protected override void OnNudgedTranslationChanged()
        {
            Callout.NudgedTranslation = NudgedTranslation;

            base.OnNudgedTranslationChanged();
        }

        #endregion OnNudgedTranslationChanged

        #endregion General Popup Overrides

        #endregion Methods

        #region Private Methods
        /// <summary>
        /// Unsubscribes first so that configuration and child installation happen only once. It
        /// configures the callout before base.Child so the callout enters the popup fully set up.
        /// </summary>
        private void CalloutPopup_Initialized(object sender, EventArgs e)
        {
            Initialized -= CalloutPopup_Initialized;

            ConfigureCallout();
            base.Child = Callout;
        }

        #endregion Private Methods

        #region Callback Methods
        private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var value = e.NewValue;
        }

        /// <summary>
        /// The cast holds because the property is registered for CalloutPopup. A null new value
        /// clears the callout's template.
        /// </summary>
        private static void OnContentTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var callout = (CalloutPopup)d;

            var newTemplate = e.NewValue as DataTemplate;

            callout.Callout.ContentTemplate = newTemplate;
        }
        #endregion Callback Methods
    }
}
