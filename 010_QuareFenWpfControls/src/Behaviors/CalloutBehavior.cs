/*
 * Shows a callout popup for the element it is attached to, once, after that element's first layout
 * pass. Attaching hooks LayoutUpdated. The first pass unhooks it and queues ShowCallout at
 * application-idle priority. ShowCallout copies the behavior's placement, style and template
 * values into a new CalloutPopupSettings, hands them and the element to the popup service, and
 * then asks the service to show the popup.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommonServiceLocator;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Behaviors;

public class CalloutBehavior : Behavior<FrameworkElement>
{
    private IPopupService<CalloutPopupSettings> calloutService;

    /// <summary>
    /// Used when the behavior is declared in XAML; it resolves the popup service from
    /// ServiceLocator.Current, which must be configured before this runs.
    /// </summary>
    public CalloutBehavior()
        : this(ServiceLocator.Current.GetInstance<IPopupService<CalloutPopupSettings>>())
    {
    }

    /// <summary>
    /// Read only in OnAttached, so a subclass must set it before the behavior is attached; when
    /// false, nothing shows the callout automatically.
    /// </summary>
    protected bool ShowOnAttached { get; set; } = true;

    public CalloutBehavior(IPopupService<CalloutPopupSettings> calloutService)
    {
        this.calloutService = calloutService;
    }

    public static readonly DependencyProperty CalloutTemplateProperty = DependencyProperty.Register(
        nameof(CalloutTemplate),
        typeof(DataTemplate),
        typeof(CalloutBehavior),
        new PropertyMetadata(null));

    public DataTemplate CalloutTemplate
    {
        get => (DataTemplate)GetValue(CalloutTemplateProperty);
        set => SetValue(CalloutTemplateProperty, value);
    }

    public static readonly DependencyProperty CalloutStyleProperty = DependencyProperty.Register(
        nameof(CalloutStyle),
        typeof(Style),
        typeof(CalloutBehavior),
        new PropertyMetadata(null));

    public Style CalloutStyle
    {
        get => (Style)GetValue(CalloutStyleProperty);
        set => SetValue(CalloutStyleProperty, value);
    }

    /// <summary>
    /// Replaced with a new instance on every CreateCalloutPopupSettings call.
    /// </summary>
    protected CalloutViewModel CalloutViewModel { get; private set; }

    public string PopupId { get; set; }

    public System.Windows.Controls.Primitives.PlacementMode DesiredPlacement { get; set; }

    public PopupOpenClose PopupOpenClose { get; set; }

    public System.Windows.Controls.Primitives.PopupAnimation PopupAnimation { get; set; }

    public bool AutoCenter { get; set; }

    public double HorizontalOffset { get; set; }

    public double VerticalOffset { get; set; }

    public bool UseLegacyOppositePlacementOnly { get; set; }

    public bool UseAbsolutePositioning { get; set; }

    public bool SurpassOffScreenNudge { get; set; }

    public CalloutPopupSettings CreateCalloutPopupSettings()
    {
        // The view model is created first, so the same instance is both stored on the behavior and
        // put into the settings.
        CalloutViewModel = this.CreateCalloutViewModel();

        return new()
        {
            DesiredPlacement = this.DesiredPlacement,
            PopupOpenClose = this.PopupOpenClose,
            PopupAnimation = this.PopupAnimation,
            AutoCenter = this.AutoCenter,
            HorizontalOffset = this.HorizontalOffset,
            VerticalOffset = this.VerticalOffset,
            UseLegacyOppositePlacementOnly = this.UseLegacyOppositePlacementOnly,
            UseAbsolutePositioning = this.UseAbsolutePositioning,
            SurpassOffScreenNudge = this.SurpassOffScreenNudge,

            Style = this.CalloutStyle,
            CalloutTemplate = this.CalloutTemplate,

            CalloutViewModel = this.CalloutViewModel,
        };
    }

    protected virtual bool CanShowPopup()
    {
        return true;
    }

    protected override void OnAttached()
    {
        // CanShowPopup is asked only once, at attach time.
        if (ShowOnAttached && CanShowPopup())
        {
            this.AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
        }

        base.OnAttached();
    }

    protected override void OnDetaching()
    {
        // Covers the case where no layout pass has run yet; removing a handler that was never
        // added does nothing.
        this.AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;

        base.OnDetaching();
    }

    protected virtual CalloutViewModel CreateCalloutViewModel()
    {
        return new CalloutViewModel(this.PopupId);
    }

    protected virtual Task ShowCallout()
    {
        var settings = CreateCalloutPopupSettings();

        // The service receives the settings and the associated element before it is asked to show
        // the popup.
        calloutService.PreparePopup(settings, AssociatedObject);
        calloutService.TryShowPopup();

        return Task.CompletedTask;
    }

    private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
    {
        // Unsubscribing first makes this run once: LayoutUpdated fires on every layout pass, and
        // each run would otherwise queue another callout.
        this.AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;

        //BeginInvoke to draw popup after main window is drawn (if this behavior is attached to a control in the main window).
        this.Dispatcher.InvokeAsync(async () => await this.ShowCallout(), DispatcherPriority.ApplicationIdle);
    }
}
