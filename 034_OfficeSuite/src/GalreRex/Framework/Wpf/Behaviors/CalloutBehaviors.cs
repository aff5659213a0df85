/*
 * Attachable WPF behaviors that show a callout popup beside the element they are attached to, once
 * that element's layout has settled. On attach, CanShowPopup decides whether to listen for
 * LayoutUpdated. The first layout pass unsubscribes and queues ShowCallout on the dispatcher at
 * ApplicationIdle priority. ShowCallout copies the behavior's properties into a settings object
 * through ConfigureSettings, passes it with the element to a callout service, and then asks that
 * service to show it. InfoCalloutBehavior adds an id, texts and a priority, and shows only when
 * the application's major and minor version match its targets.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using GalreRex.Framework.Wpf.Controls.Popups;
using CommonServiceLocator;
using GalreRex.Framework.Wpf.Controls.Callouts;

namespace GalreRex.Framework.Wpf.Behaviors
{
    public class CalloutBehavior : System.Windows.Interactivity.Behavior<System.Windows.FrameworkElement>
    {
        /// <summary>
        /// Registered as dependency properties, unlike the plain settings below, so these three can
        /// take bindings; each defaults to null.
        /// </summary>
        public static readonly DependencyProperty CalloutTemplateProperty =
            DependencyProperty.Register("CalloutTemplate", typeof(DataTemplate), typeof(CalloutBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(CalloutBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CalloutStyleProperty =
            DependencyProperty.Register("CalloutStyle", typeof(Style), typeof(CalloutBehavior), new PropertyMetadata(null));

        public DataTemplate CalloutTemplate
        {
            get { return (DataTemplate)GetValue(CalloutTemplateProperty); }
            set { SetValue(CalloutTemplateProperty, value); }
        }

        public object Content
        {
            get { return (object)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public Style CalloutStyle
        {
            get { return (Style)GetValue(CalloutStyleProperty); }
            set { SetValue(CalloutStyleProperty, value); }
        }

        /// <summary>
        /// Plain CLR properties, read only when ConfigureSettings runs, so changing them after the
        /// callout has been requested does not affect it.
        /// </summary>
        public System.Windows.Controls.Primitives.PlacementMode DesiredPlacement { get; set; }

        public PopupOpenClose PopupOpenClose { get; set; }

        public System.Windows.Controls.Primitives.PopupAnimation PopupAnimation { get; set; }

        public bool AutoCenter { get; set; }

        public double HorizontalOffset { get; set; } = 0;

        public double VerticalOffset { get; set; } = 0;

        public bool UseLegacyOppositePlacementOnly { get; set; }

        public bool UseAbsolutePositioning { get; set; }

        /// <summary>
        /// One point to prepare all extra conditional settings to avoid unwanted displaying
        /// </summary>
        /// <returns>Wheter the Popup should be shown</returns>
        protected virtual bool CanShowPopup()
        {
            // The base behavior always allows the callout; this is checked only once, in
            // OnAttached, so a false result means the behavior never subscribes to LayoutUpdated
            // at all.
            return true;
        }

        private readonly ICalloutService<CalloutSettings> calloutService;


        public CalloutBehavior(ICalloutService<CalloutSettings> calloutService)
        {
            this.calloutService = calloutService;
        }

        /// <summary>
        /// Resolves the service from the global ServiceLocator when the behavior is constructed, so
        /// the locator must be configured before any behavior is created this way.
        /// </summary>
        public CalloutBehavior() : this(ServiceLocator.Current.GetInstance<ICalloutService<CalloutSettings>>())
        {
        }


        protected override void OnAttached()
        {
            if (CanShowPopup())
            {
                AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
            }

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            // Removing a handler that was never added, or was already removed by the first layout
            // pass, is a no-op, so this is unconditional.
            AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;

            base.OnDetaching();
        }

        protected virtual Task ShowCallout()
        {
            // Fresh settings on each call, so the popup reflects the property values at the time
            // it is shown.
            var settings = new CalloutSettings();
            ConfigureSettings(settings);
            // Prepare must come before TryShowPopup: the shown CalloutService stores the prepared
            // popup in a slot and opens it only in TryShowPopup.
            calloutService.PreparePopup(settings, AssociatedObject);
            // Returned, so the dispatcher callback awaits it and any failure surfaces there.
            return calloutService.TryShowPopup();
        }

        /// <summary>
        /// Public so InfoCalloutBehavior can fill the shared placement, animation, offset, style,
        /// template and content part of its InfoCalloutSettings the same way.
        /// </summary>
        public void ConfigureSettings(CalloutSettings settings)
        {
            settings.DesiredPlacement = DesiredPlacement;
            settings.PopupOpenClose = PopupOpenClose;
            settings.PopupAnimation = PopupAnimation;
            settings.AutoCenter = AutoCenter;
            settings.HorizontalOffset = HorizontalOffset;
            settings.VerticalOffset = VerticalOffset;
            settings.UseLegacyOppositePlacementOnly = UseLegacyOppositePlacementOnly;
            settings.UseAbsolutePositioning = UseAbsolutePositioning;
            settings.Style = CalloutStyle;
            settings.CalloutTemplate = CalloutTemplate;
            settings.Content = Content;
        }

        private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
        {
            // Unsubscribes first because LayoutUpdated is raised on every layout pass; without
            // this the callout would be requested over and over.
            AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;

            // We have to wait here till CalloutArea is laid out completely
            Dispatcher.InvokeAsync(async () =>
            {
                await ShowCallout();
            }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }
    }

    /// <summary>
    /// Behavior for one-off info callouts: each carries an id, which the info service uses to skip
    /// callouts already seen and to avoid queuing the same one twice.
    /// </summary>
    public class InfoCalloutBehavior : CalloutBehavior
    {
        private readonly ICalloutService<InfoCalloutSettings> infoCalloutService;
        private readonly IVersionService versionService;

        public string InfoPopupId { get; set; }

        public int TargetMajorVersion { get; set; }

        public int TargetMinorVersion { get; set; }

        public InfoCalloutPriority Priority { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string HelpUrl { get; set; }

        public bool TrackPlacementTargetVisibility { get; set; }

        /// <summary>
        /// Implicitly chains to the base parameterless constructor, so the locator must also supply
        /// ICalloutService&lt;CalloutSettings&gt;, even though this class shows its callouts only
        /// through infoCalloutService.
        /// </summary>
        public InfoCalloutBehavior(IInfoCalloutService infoCalloutService, IVersionService versionService)
        {
            this.infoCalloutService = infoCalloutService;
            this.versionService = versionService;
        }

        public InfoCalloutBehavior() : this(ServiceLocator.Current.GetInstance<IInfoCalloutService>(), ServiceLocator.Current.GetInstance<IVersionService>())
        {
        }

        private InfoCalloutSettings CreateSettings()
        {
            // The id is required because the info service dedupes queued callouts and records the
            // seen state by it; a null or empty id throws here, inside the dispatcher callback
            // that awaits ShowCallout.
            if (string.IsNullOrEmpty(InfoPopupId))
            {
                throw new ArgumentNullException(nameof(InfoPopupId));
            }

            var settings = new InfoCalloutSettings
            {
                Title = Title,
                Text = Text,
                Id = InfoPopupId,
                Priority = Priority,
                TrackPlacementTargetVisibility = TrackPlacementTargetVisibility,
                HelpUrl = HelpUrl
            };

            // Runs after the initializer, so the shared placement and content values come from the
            // base behavior's properties.
            ConfigureSettings(settings);

            return settings;
        }

        protected override bool CanShowPopup()
        {
            var show = false;
            var appVersion = versionService.GetApplicationVersion();
            // Both parts must match exactly, and no other part of the version is compared: with
            // targets 5 and 2, version 5.2 shows the callout, while 5.3 or 6.2 do not.
            if (appVersion.Major == TargetMajorVersion && appVersion.Minor == TargetMinorVersion)
            {
                show = true;
            }

            return show;
        }

        protected override Task ShowCallout()
        {
            // Uses the info service instead of the base calloutService, which this subclass never
            // calls.
            var settings = CreateSettings();

            infoCalloutService.PreparePopup(settings, AssociatedObject);
            return infoCalloutService.TryShowPopup();
        }
    }
}
