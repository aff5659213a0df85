/*
 * Keeps one invisible automation overlay in the page view for each content layout element on the
 * page. It does this only while the document view has automation test mode enabled and is in one
 * of the content editing modes. RequestRefresh merges bursts of requests into a single
 * Background-priority dispatcher callback, and a full request wins over a light one. A full
 * refresh enumerates layout elements and adds, replaces or removes overlays by positional id. A
 * light refresh only moves the overlays already tracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PDF.Controls.ContentEditors;
using PDF;

namespace PDF.Controls.Automation;

internal sealed class ContentObjectAutomationManager
{
    /// <summary>
    /// Light only repositions tracked overlays; Full re-enumerates layout elements and reconciles
    /// the overlay set.
    /// </summary>
    private enum RefreshKind
    {
        Light,
        Full
    }

    private sealed class TrackedElement
    {
        public TrackedElement(LayoutElement layoutElement, string objectType, string automationId, ContentObjectAutomationElement overlay)
        {
            LayoutElement = layoutElement;
            ObjectType = objectType;
            AutomationId = automationId;
            Overlay = overlay;
        }

        public LayoutElement LayoutElement { get; }

        public string ObjectType { get; }

        public string AutomationId { get; }

        public ContentObjectAutomationElement Overlay { get; }
    }

    private readonly PageEditorView pageView;

    /// <summary>
    /// Ids are positional (type, page, order), so after reordering the same id can refer to a
    /// different layout element.
    /// </summary>
    private readonly Dictionary<string, TrackedElement> elements = new(StringComparer.Ordinal);

    /// <summary>
    /// True while a dispatcher callback is queued; further requests merge into it instead of
    /// queuing another.
    /// </summary>
    private bool refreshPending;

    private bool fullRefreshPending;

    /// <summary>
    /// Lets a Light refresh detect that the previous pass removed everything, so it is upgraded to
    /// Full.
    /// </summary>
    private bool wasActiveOnLastRefresh;

    public ContentObjectAutomationManager(PageEditorView pageView)
    {
        this.pageView = pageView ?? throw new ArgumentNullException(nameof(pageView));
    }

    public void RequestRefresh(bool fullRefresh = false)
    {
        var documentView = pageView.DocumentView;

        // With no view or test mode off, overlays go at once; a callback already queued then sees
        // refreshPending false and does nothing.
        if (documentView == null || !documentView.IsAutomationTestModeEnabled)
        {
            refreshPending = false;

            fullRefreshPending = false;

            RemoveAllOverlays(resetIdentity: false);

            wasActiveOnLastRefresh = false;

            return;
        }

        if (refreshPending)
        {
            // Example: a light request followed by a full one before the callback runs yields a
            // single Full refresh.
            fullRefreshPending |= fullRefresh;
            return;
        }

        refreshPending = true;

        fullRefreshPending = fullRefresh;

        // Background priority runs the refresh after higher-priority dispatcher work such as
        // layout and rendering.
        pageView.Dispatcher.BeginInvoke(new Action(() =>
        {
            if (!refreshPending)
            {
                return;
            }

            refreshPending = false;

            // Flags are read and cleared before Refresh, so a request raised during Refresh queues
            // a fresh callback.
            var effectiveRefreshKind = fullRefreshPending ? RefreshKind.Full : RefreshKind.Light;

            fullRefreshPending = false;

            Refresh(effectiveRefreshKind);
        }), System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Does not clear refreshPending, so a callback already queued still runs afterwards.
    /// </summary>
    public void Clear()
    {
        RemoveAllOverlays(resetIdentity: true);
    }

    private void Refresh(RefreshKind refreshKind)
    {
        var documentView = pageView.DocumentView;

        var pageNumber = GetPageNumber(documentView);

        // Activity is checked again at callback time because the mode or page may have changed
        // since the request.
        if (!IsActive(documentView, pageNumber))
        {
            RemoveAllOverlays(resetIdentity: false);

            wasActiveOnLastRefresh = false;

            return;
        }

        if (refreshKind == RefreshKind.Light)
        {
            // Light refresh cannot create overlays, so with nothing tracked or after an inactive
            // pass it becomes Full.
            if (!wasActiveOnLastRefresh || elements.Count == 0)
            {
                refreshKind = RefreshKind.Full;
            }
        }

        if (refreshKind == RefreshKind.Light)
        {
            RefreshPositions();

            wasActiveOnLastRefresh = true;

            return;
        }

        RebuildElements(pageNumber);

        wasActiveOnLastRefresh = true;
    }

    private void RebuildElements(int pageNumber)
    {
        var currentIds = new HashSet<string>(StringComparer.Ordinal);

        // Counts only elements that have bounds, because the increment comes after the skip; so
        // the ids of later elements shift when one loses its bounds.
        var order = 0;

        foreach (var layoutElement in pageView.GetAutomationLayoutElements())
        {
            if (!pageView.TryGetAutomationBounds(layoutElement, out var bounds))
            {
                continue;
            }

            var type = PageEditorView.GetAutomationElementType(layoutElement);

            var automationId = BuildAutomationId(type, pageNumber, order++);

            currentIds.Add(automationId);

            // An unseen id gets a new overlay; an id now mapped to a different layout element gets
            // its old overlay swapped for a new one.
            if (!elements.TryGetValue(automationId, out var tracked))
            {
                var overlay = new ContentObjectAutomationElement();

                tracked = new TrackedElement(layoutElement, type, automationId, overlay);

                elements.Add(automationId, tracked);

                pageView.AddAutomationOverlay(overlay);
            }
            else if (!tracked.LayoutElement.Equals(layoutElement))
            {
                pageView.RemoveAutomationOverlay(tracked.Overlay);

                var overlay = new ContentObjectAutomationElement();

                tracked = new TrackedElement(layoutElement, type, automationId, overlay);

                elements[automationId] = tracked;

                pageView.AddAutomationOverlay(overlay);
            }

            // Reused overlays are updated too, so type, page and bounds always match this pass.
            UpdateOverlay(tracked.Overlay, tracked.ObjectType, pageNumber, tracked.AutomationId, bounds);
        }

        // Stale ids are collected first because removing from the dictionary while enumerating its
        // keys would throw.
        var removedIds = new List<string>();

        foreach (var automationId in elements.Keys)
        {
            if (!currentIds.Contains(automationId))
            {
                removedIds.Add(automationId);
            }
        }

        foreach (var automationId in removedIds)
        {
            pageView.RemoveAutomationOverlay(elements[automationId].Overlay);

            elements.Remove(automationId);
        }
    }

    private void RefreshPositions()
    {
        // Enumerates a copy so entries can be removed inside the loop.
        foreach (var tracked in new List<TrackedElement>(elements.Values))
        {
            // An element that lost its bounds is dropped, and only a later Full refresh can bring
            // it back.
            if (!pageView.TryGetAutomationBounds(tracked.LayoutElement, out var bounds))
            {
                pageView.RemoveAutomationOverlay(tracked.Overlay);

                elements.Remove(tracked.AutomationId);

                continue;
            }

            // Only position and size change here; the type, page and id set by the last full pass
            // stay.
            Canvas.SetLeft(tracked.Overlay, bounds.Left);

            Canvas.SetTop(tracked.Overlay, bounds.Top);

            tracked.Overlay.Width = bounds.Width;

            tracked.Overlay.Height = bounds.Height;
        }
    }

    private static void UpdateOverlay(ContentObjectAutomationElement overlay, string type, int pageNumber, string automationId, Rect bounds)
    {
        overlay.ObjectType = type;

        overlay.PageNumber = pageNumber;

        overlay.AutomationId = automationId;

        // These attached properties place the overlay when its parent is a Canvas.
        Canvas.SetLeft(overlay, bounds.Left);

        Canvas.SetTop(overlay, bounds.Top);

        overlay.Width = bounds.Width;

        overlay.Height = bounds.Height;
    }

    /// <summary>
    /// Example: type "text", page 0, order 2 gives "content-text-0-2".
    /// </summary>
    private static string BuildAutomationId(string type, int pageNumber, int order)
    {
        return $"content-{type}-{pageNumber}-{order}";
    }

    private bool IsActive(DocumentView? documentView, int pageNumber)
    {
        // A page number of -1 from GetPageNumber means there is no usable page, so the manager is
        // inactive.
        if (documentView == null || pageNumber < 0)
        {
            return false;
        }

        return documentView.InteractionMode == DocumentViewInteractionMode.EditContent ||
               documentView.InteractionMode == DocumentViewInteractionMode.EditText ||
               documentView.InteractionMode == DocumentViewInteractionMode.EditImages ||
               documentView.InteractionMode == DocumentViewInteractionMode.EditPaths;
    }

    private int GetPageNumber(DocumentView? documentView)
    {
        // Returns -1 for missing pages, a missing page or an invalid page id; otherwise returns
        // what Pages.GetPageNumber gives.
        if (documentView?.Pages == null || pageView.Page == null)
        {
            return -1;
        }

        var pageId = pageView.Page.Id;

        if (!pageId.IsValid())
        {
            return -1;
        }

        return documentView.Pages.GetPageNumber(pageId);
    }

    private void RemoveAllOverlays(bool resetIdentity)
    {
        foreach (var tracked in elements.Values)
        {
            pageView.RemoveAutomationOverlay(tracked.Overlay);
        }

        elements.Clear();

        // Only Clear passes true; the other callers reset the flag themselves after removing the
        // overlays.
        if (resetIdentity)
        {
            wasActiveOnLastRefresh = false;
        }
    }
}
