using Fluent;

using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;

using QuareFen.Core.Contracts.Interfaces;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using MenuItem = System.Windows.Controls.MenuItem;

namespace MiraLor;

public class ClickAnalyticsRegistrar : IClickAnalyticsRegistrar
{
    internal const int MaxParameterLength = 100;
    private const int MaxAncestors = 512;

    // Control type keywords that mark ancestors as part of the interaction hierarchy
    private static readonly string[] ContainerKinds = ["Menu", "Dialog", "Group", "Tab", "Tabs", "Page", "Window", "List", "SidePanel", "Banderol", "Tooltip", "SplitButton", "Palette"];

    private readonly ITagManagerBoolProvider tagManager;
    private readonly ILogger logger;
    private readonly IAnalyticsTracker analyticsTracker;

    public ClickAnalyticsRegistrar(ITagManagerBoolProvider tagManager, ILogger logger, IAnalyticsTracker analyticsTracker)
    {
        this.tagManager = tagManager;
        this.logger = logger;
        this.analyticsTracker = analyticsTracker;
    }

    public void RegisterClickAnalytics()
    {
        EventManager.RegisterClassHandler(typeof(ButtonBase), ButtonBase.ClickEvent, new RoutedEventHandler(Button_Click));
        EventManager.RegisterClassHandler(typeof(MenuItem), MenuItem.ClickEvent, new RoutedEventHandler(MenuItem_Click));
        // DropDownButton is tracked on mouse down, so a press is recorded whether or not it opens
        // a menu.
        EventManager.RegisterClassHandler(typeof(DropDownButton), UIElement.PreviewMouseDownEvent, new RoutedEventHandler(Button_Click));
    }

    internal void Button_Click(object sender, RoutedEventArgs e)
    {
        // Repeat buttons raise Click repeatedly while held, which would flood the service with
        // events for one press.
        if (sender is RepeatButton)
        {
            return;
        }

        Track((DependencyObject)sender);
    }

    internal void MenuItem_Click(object sender, RoutedEventArgs e)
    {
        Track((DependencyObject)sender);
    }

    private void Track(DependencyObject control)
    {
        string? automationId = null;
        // Analytics failures are logged and swallowed so a click handler never throws into the UI.
        try
        {
            if (ShouldTrackButtonClicks())
            {
                automationId = AutomationProperties.GetAutomationId(control);
                // Controls without an AutomationId are not reported at all.
                if (!string.IsNullOrEmpty(automationId))
                {
                    var parameters = new Dictionary<string, object>
                    {
                        ["content_id"] = Truncate(automationId)
                    };

                    var containerPath = GetContainerPath(control);
                    // content_type is omitted rather than sent empty when no container ancestor
                    // has a usable AutomationId.
                    if (containerPath.Length > 0)
                    {
                        parameters["content_type"] = containerPath;
                    }

                    analyticsTracker.TrackEvent("select_content", parameters);
                }
            }
        }
        catch (Exception exception)
        {
            logger.LogWarn($"Failed to send click analytics event for control {control} with automationId: {automationId}. Error:", exception);
        }
    }

    /// <summary>
    /// Builds a container path of the outermost-to-innermost ancestors whose AutomationId
    /// ends with a UI container type suffix, so callers can determine where a control lives.
    /// Walks across both visual and logical tree boundaries.
    /// </summary>
    internal static string GetContainerPath(DependencyObject control)
    {
        // Captured before the walk so the control's template owner is recognised even if its
        // AutomationId lacks a container suffix.
        var templateOwner = (control as FrameworkElement)?.TemplatedParent;
        var components = new List<string>();
        var total = 0;

        var current = GetParent(control);
        // MaxAncestors bounds the walk in case parent links form a cycle across the visual and
        // logical trees.
        for (var depth = 0; current != null && depth < MaxAncestors; depth++, current = GetParent(current))
        {
            var automationId = AutomationProperties.GetAutomationId(current);
            if (string.IsNullOrEmpty(automationId))
            {
                continue;
            }

            // The template owner counts as a container even without a matching suffix
            if (current != templateOwner && !IsContainer(automationId))
            {
                continue;
            }

            var delimiter = components.Count == 0 ? 0 : 1;
            // The limit counts the "/" separators too, so the joined path never exceeds
            // MaxParameterLength. Example: "FileMenu" (8) then "SaveDialog" gives 8 + 10 + 1 = 19
            // characters. The walk stops at the first ancestor that would overflow, so the path
            // keeps the innermost containers and drops the outer ones.
            if (total + automationId.Length + delimiter > MaxParameterLength)
            {
                break;
            }

            components.Add(automationId);
            total += automationId.Length + delimiter;
        }

        // Components are collected innermost first; reversing yields outermost-to-innermost order,
        // e.g. "MainWindow/FileMenu".
        components.Reverse();
        return string.Join("/", components);
    }

    /// <summary>
    /// Gets the logical parent of a DependencyObject, handling both visual and non-visual elements.
    /// Walks both visual tree (for visual elements) and logical tree (for logical elements like
    /// DataTemplates, Popups, ToolTips, ContextMenus) to find ancestors in either tree.
    /// </summary>
    private static DependencyObject? GetParent(DependencyObject element)
    {
        // ContextMenu uses PlacementTarget to reference its parent
        if (element is ContextMenu contextMenu && contextMenu.PlacementTarget is { } contextMenuParent)
        {
            return contextMenuParent;
        }

        // ToolTip also uses PlacementTarget
        if (element is ToolTip toolTip && toolTip.PlacementTarget is { } toolTipParent)
        {
            return toolTipParent;
        }

        // Popup uses PlacementTarget
        if (element is Popup popup && popup.PlacementTarget is { } popupParent)
        {
            return popupParent;
        }

        // Elements hosted directly in a Popup
        if (element is FrameworkElement { Parent: Popup hostPopup })
        {
            return hostPopup;
        }

        // Walk visual tree for visual elements, falling back to the logical tree
        return (element is Visual or Visual3D ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
    }

    private static bool IsContainer(string automationId)
    {
        foreach (var kind in ContainerKinds)
        {
            // Ordinal suffix match is case sensitive, so "mainmenu" does not count as a container.
            if (automationId.EndsWith(kind, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    private static string Truncate(string value)
    {
        // Cuts to the first MaxParameterLength characters; shorter values pass unchanged.
        return value.Length <= MaxParameterLength ? value : value[..MaxParameterLength];
    }

    private bool ShouldTrackButtonClicks()
    {
        // Tracking stays on when the setting is absent or unreadable; only an explicit false turns
        // it off.
        if (!tagManager.TryGetBool("ga4ShouldTrackButtonClicks", out var shouldTrackButtonClicks))
        {
            shouldTrackButtonClicks = true;
        }

        return shouldTrackButtonClicks;
    }
}
