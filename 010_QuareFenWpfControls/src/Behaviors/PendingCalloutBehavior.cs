/*
 * A callout behavior that, instead of showing its popup itself, queues the popup with a
 * pending-popup service. ShowCallout builds settings from the base callout popup settings plus
 * Priority, and lets subclasses adjust them through ConfigureSettings. It then registers them with
 * PreparePopup together with the associated object and returns the service's TryShowPopup task.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Controls.Callouts;
using CommonServiceLocator;

namespace QuareFen.Wpf.Controls.Behaviors;

public class PendingCalloutBehavior : CalloutBehavior
{
    protected readonly IPendingPopupService pendingPopupService;
    protected readonly ILogger logger;

    /// <summary>
    /// Resolves both services from ServiceLocator.Current, so the locator must be configured before
    /// this constructor runs.
    /// </summary>
    public PendingCalloutBehavior()
        : this(ServiceLocator.Current.GetInstance<IPendingPopupService>(),
            ServiceLocator.Current.GetInstance<ILogger>())
    {
    }

    public PendingCalloutBehavior(IPendingPopupService pendingPopupService, ILogger logger)
    {
        this.pendingPopupService = pendingPopupService;
        this.logger = logger;
    }

    /// <summary>
    /// Copied into the settings on each ShowCallout call, so a change takes effect on the next
    /// show.
    /// </summary>
    public PendingPopupPriority Priority { get; set; }

    /// <summary>
    /// Removes by PopupId and returns the service's result.
    /// </summary>
    protected bool RemovePopup()
    {
        return pendingPopupService.RemovePopup(PopupId);
    }

    protected override Task ShowCallout()
    {
        var settings = CreateSettings();

        pendingPopupService.PreparePopup(settings, AssociatedObject);

        return pendingPopupService.TryShowPopup();
    }

    private PendingPopupSettings CreateSettings()
    {
        // ShowCallout is not async, so a missing or empty PopupId throws directly to the caller
        // rather than through the returned task.
        if (string.IsNullOrEmpty(PopupId))
        {
            throw new ArgumentNullException(nameof(PopupId));
        }

        var settings = CreateCalloutPopupSettings();

        var pendingPopupSettings = new PendingPopupSettings
        {
            PopupSettings = settings,
            Priority = Priority
        };

        ConfigureSettings(pendingPopupSettings);

        return pendingPopupSettings;
    }

    /// <summary>
    /// Overrides that skip the base call leave IsEnabled at the settings object's default.
    /// </summary>
    protected virtual void ConfigureSettings(PendingPopupSettings pendingPopupSettings)
    {
        pendingPopupSettings.IsEnabled = true;
    }
}
