using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using CommonServiceLocator;
using Microsoft.Web.WebView2.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.WebView;
using NativeWrappers.User;

namespace MiraLor.Referral.Cello;

/// <summary>
/// Hosts the referral WebView. It writes the boot page that loads the Cello script, exposes
/// the host object to that script, reports the component's load state to the view model and
/// closes the popup it is shown in when the component asks for it.
/// </summary>
internal class CelloReferralWebView : WebView
{
    private const string LogTag = "CelloReferral";

    // A virtual host maps a folder to a URL, so the boot page runs with a secure context and
    // the bridge to the native host stays usable.
    private const string VirtualHostName = "cello-referral.quarefen.local";
    private const string BootPageFileName = "index.html";

    /// <summary>
    /// The host object lives as long as this control, so the script bridge and its three event
    /// handlers are wired once in the constructor rather than on each Loaded.
    /// </summary>
    private readonly CelloReferralHost celloHost = new CelloReferralHost();

    /// <summary>
    /// Set before the async load starts so a second Loaded (the popup reopening) does not boot the
    /// component again; it is never reset.
    /// </summary>
    private bool isComponentLoaded;
    /// <summary>
    /// Holds only the latest navigation to the virtual host, so completion events from other
    /// navigations are ignored.
    /// </summary>
    private ulong bootPageNavigationId;

    // Tracks the popup the referral UI is rendered into, along with the owner window
    // (clicks, keys, deactivation, move, resize) and the popup's own HWND (deactivation).
    private Popup? ownerPopup;
    private Window? ownerWindow;
    private HwndSource? popupSource;

    public CelloReferralWebView()
    {
        celloHost.CloseRequested += CelloHost_CloseRequested;
        celloHost.BootSucceeded += CelloHost_BootSucceeded;
        celloHost.BootFailed += CelloHost_BootFailed;

        Loaded += CelloReferralWebView_Loaded;
        Unloaded += CelloReferralWebView_Unloaded;
    }

    private CelloReferralViewModel? ViewModel => DataContext as CelloReferralViewModel;

    private void CelloReferralWebView_Loaded(object sender, RoutedEventArgs e)
    {
        // Runs on every Loaded, even when the component is already booted, because the popup tree
        // and owner window can differ each time it opens.
        AttachPopupHandling();

        // With no view model yet, nothing is booted and the flag stays false, so a later Loaded
        // can still start the load.
        if (isComponentLoaded || ViewModel is not { } viewModel)
        {
            return;
        }

        isComponentLoaded = true;
        LoadComponentAsync(viewModel).Forget(ServiceLocator.Current.GetInstance<ILogger>());
    }

    private void CelloReferralWebView_Unloaded(object sender, RoutedEventArgs e)
    {
        DetachPopupHandling();
    }

    private async Task LoadComponentAsync(CelloReferralViewModel viewModel)
    {
        viewModel.NotifyLoadStarted();
        Log.WriteRelease(LogTag, "Booting the referral component.");

        try
        {
            if (CoreWebView2 is null)
            {
                await EnsureCoreWebView2Async();
            }

            // Checked again because initialization can finish without yielding an instance;
            // without this the mapping call below would throw.
            if (CoreWebView2 is null)
            {
                Log.WriteError(LogTag, "CoreWebView2 initialization did not produce an instance.");
                viewModel.NotifyLoadFailed();
                return;
            }

            CelloBootParameters parameters = await viewModel.CreateBootParametersAsync();
            string bootPageFolder = CreateBootPage(parameters);
            // The mapping must exist before Source is set, otherwise the virtual host URL cannot
            // be resolved.
            CoreWebView2.SetVirtualHostNameToFolderMapping(
                VirtualHostName,
                bootPageFolder,
                CoreWebView2HostResourceAccessKind.Allow);

            Log.WriteRelease(LogTag, $"Navigating to the boot page (folder: {bootPageFolder}).");
            Source = new Uri($"https://{VirtualHostName}/{BootPageFileName}");
        }
        catch (Exception ex)
        {
            Log.WriteError(LogTag, "Loading the referral component failed.", ex);
            ErrorHandler?.HandleError(ex);
            viewModel.NotifyLoadFailed();
        }
    }

    /// <summary>
    /// Handlers and the host object are attached here, once the core exists, so they are in place
    /// before the boot page navigation starts.
    /// </summary>
    protected override void OnCoreWebView2InitializationSucceeded()
    {
        base.OnCoreWebView2InitializationSucceeded();

        CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
        CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
        CoreWebView2.ProcessFailed += CoreWebView2_ProcessFailed;

        try
        {
            // A failure here is reported but does not stop the load, so the page can still come up
            // without a working bridge.
            CoreWebView2.AddHostObjectToScript("CelloHost", celloHost);
        }
        catch (Exception ex)
        {
            ErrorHandler?.HandleError(ex);
        }
    }

    private static string CreateBootPage(CelloBootParameters parameters)
    {
        // A fixed folder under the temp path, so every boot overwrites the same index.html.
        string folder = Path.Combine(Path.GetTempPath(), "QuareFen", LogTag);
        Directory.CreateDirectory(folder);

        string html = CelloBootPageFactory.CreateHtml(parameters);
        File.WriteAllText(Path.Combine(folder, BootPageFileName), html);
        return folder;
    }

    private void CoreWebView2_NavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
    {
        // Matches by prefix and case-insensitively, so any page under the virtual host counts as
        // the boot page.
        if (e.Uri?.StartsWith($"https://{VirtualHostName}", StringComparison.OrdinalIgnoreCase) == true)
        {
            bootPageNavigationId = e.NavigationId;
        }
    }

    private void CoreWebView2_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        if (e.NavigationId != bootPageNavigationId)
        {
            return;
        }

        if (!e.IsSuccess)
        {
            Log.WriteError(LogTag, $"Boot page navigation failed: {e.WebErrorStatus} (HTTP {e.HttpStatusCode}).");
            ViewModel?.NotifyLoadFailed();
            return;
        }

        Log.WriteRelease(LogTag, "Boot page loaded.");
    }

    private void CoreWebView2_ProcessFailed(object? sender, CoreWebView2ProcessFailedEventArgs e)
    {
        Log.WriteError(
            LogTag,
            $"WebView2 process failed while hosting the Cello referral component. Reason: {e.Reason}. Exit code: {e.ExitCode}. Failed kind: {e.ProcessFailedKind}.");
        ErrorHandler?.HandleError(
            $"WebView2 process failed while hosting the Cello referral component. Reason: {e.Reason}. Exit code: {e.ExitCode}. Failed kind: {e.ProcessFailedKind}.");
        // ProcessFailed may arrive off the UI thread, so the view model is notified through the
        // dispatcher.
        _ = Dispatcher.InvokeAsync(() => ViewModel?.NotifyLoadFailed());
    }

    private void CelloHost_CloseRequested(object? sender, EventArgs e)
    {
        // Closing dismisses just this popup and leaves the window behind it alone.
        _ = Dispatcher.InvokeAsync(ClosePopup);
    }

    private void CelloHost_BootSucceeded(object? sender, EventArgs e)
    {
        // Host object events may be raised off the UI thread, so logging and view model updates
        // are marshalled to the dispatcher.
        _ = Dispatcher.InvokeAsync(() =>
        {
            Log.WriteRelease(LogTag, "The referral component is ready.");
            ViewModel?.NotifyLoadSucceeded();
        });
    }

    private void CelloHost_BootFailed(object? sender, CelloBootFailedEventArgs e)
    {
        _ = Dispatcher.InvokeAsync(() =>
        {
            Log.WriteError(LogTag, $"The Cello referral component failed to boot: {e.Error}");
            ErrorHandler?.HandleError($"The Cello referral component failed to boot: {e.Error}");
            ViewModel?.NotifyLoadFailed();
        });
    }

    #region Popup dismissal

    /// <summary>
    /// Locates the popup the referral UI is rendered into (it is <c>StaysOpen</c> so nothing
    /// else dismisses it), then watches every path that can take interaction away from that
    /// popup — owner-window clicks, Escape and deactivation, the popup's own foreground state,
    /// window movement and resize — closing just the popup, never the application window behind it.
    /// </summary>
    private void AttachPopupHandling()
    {
        // Detaching first keeps repeated Loaded events from subscribing the same handlers twice.
        DetachPopupHandling();

        ownerPopup = FindAncestor<Popup>(this);
        if (ownerPopup is null)
        {
            return;
        }

        // With StaysOpen false the popup would close on outside clicks that land in the WebView2
        // child window; dismissal is handled here instead.
        ownerPopup.StaysOpen = true;

        // Falls back to the popup itself when it has no placement target.
        ownerWindow = Window.GetWindow(ownerPopup.PlacementTarget ?? ownerPopup);
        if (ownerWindow is null)
        {
            return;
        }

        ownerWindow.PreviewMouseDown += OwnerWindow_PreviewMouseDown;
        ownerWindow.PreviewKeyDown += OwnerWindow_PreviewKeyDown;
        ownerWindow.Deactivated += OwnerWindow_Deactivated;
        ownerWindow.LocationChanged += OwnerWindow_LayoutChanged;
        ownerWindow.SizeChanged += OwnerWindow_SizeChanged;

        // The popup's HWND exists only while it is open; when it is not yet open, no hook is added
        // and dismissal relies on the owner-window events.
        popupSource = PresentationSource.FromVisual(ownerPopup.Child) as HwndSource;
        popupSource?.AddHook(PopupWindowHook);
    }

    private void DetachPopupHandling()
    {
        if (ownerWindow is not null)
        {
            ownerWindow.PreviewMouseDown -= OwnerWindow_PreviewMouseDown;
            ownerWindow.PreviewKeyDown -= OwnerWindow_PreviewKeyDown;
            ownerWindow.Deactivated -= OwnerWindow_Deactivated;
            ownerWindow.LocationChanged -= OwnerWindow_LayoutChanged;
            ownerWindow.SizeChanged -= OwnerWindow_SizeChanged;
            ownerWindow = null;
        }

        if (popupSource is not null)
        {
            // A disposed source has already dropped its hooks, and calling RemoveHook on it is
            // skipped.
            if (!popupSource.IsDisposed)
            {
                popupSource.RemoveHook(PopupWindowHook);
            }

            popupSource = null;
        }

        ownerPopup = null;
    }

    /// <summary>
    /// Watches the popup's own window for deactivation. Once WM_ACTIVATE reports it inactive,
    /// the popup is closed unless the foreground still belongs to the popup or its owner window.
    /// </summary>
    private nint PopupWindowHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        const int WM_ACTIVATE = 0x0006;

        // The low word of wParam is WA_INACTIVE (0) when the window is being deactivated; the high
        // word holds the minimized flag and is masked off.
        if (msg == WM_ACTIVATE && ((int)wParam & 0xFFFF) == 0)
        {
            // Deferred because the foreground window may not have changed yet while WM_ACTIVATE is
            // being handled.
            _ = Dispatcher.InvokeAsync(() =>
            {
                if (ownerPopup?.IsOpen == true && !IsOwnerOrPopupForeground())
                {
                    ClosePopup();
                }
            });
        }

        // Never marks the message handled, so default activation processing still runs.
        return IntPtr.Zero;
    }

    private bool IsOwnerOrPopupForeground()
    {
        const uint GA_ROOT = 2;

        if (IsPopupForeground())
        {
            return true;
        }

        IntPtr foreground = User32.GetForegroundWindow();
        if (foreground == IntPtr.Zero || ownerWindow is null)
        {
            return false;
        }

        // Compares the foreground window's root ancestor with the owner window handle, so child
        // windows of the owner also count as the owner.
        IntPtr ownerRoot = User32.GetAncestor(foreground, GA_ROOT);
        IntPtr ownerRootInProcess = new WindowInteropHelper(ownerWindow).Handle;
        return ownerRoot == ownerRootInProcess;
    }

    private void OwnerWindow_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        Popup? popup = ownerPopup;
        if (popup is null)
        {
            return;
        }

        // Clicks on the placement target are left alone, so the control that opens the popup can
        // toggle it without an immediate close and reopen.
        DependencyObject? placementTarget = popup.PlacementTarget ?? popup.TemplatedParent;
        if (e.OriginalSource is DependencyObject original
            && !IsWithin(original, popup.Child)
            && !IsWithin(original, placementTarget))
        {
            ClosePopup();
        }
    }

    private void OwnerWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Escape)
        {
            ClosePopup();
        }
    }

    private void OwnerWindow_Deactivated(object? sender, EventArgs e)
    {
        // Focus may move into the WebView2 content after this deactivation, so wait for a
        // background-priority tick before deciding the referral UI has truly lost interaction.
        _ = Dispatcher.InvokeAsync(() =>
        {
            if (ownerPopup?.IsOpen == true && !IsPopupForeground())
            {
                ClosePopup();
            }
        },
        DispatcherPriority.Background);
    }

    /// <summary>
    /// Checks whether the foreground window currently belongs to the referral popup: its own
    /// HWND (or one of its descendants) or any window in the WebView2 browser process.
    /// </summary>
    private bool IsPopupForeground()
    {
        const uint GA_ROOT = 2;

        IntPtr foreground = User32.GetForegroundWindow();
        if (foreground == IntPtr.Zero)
        {
            return false;
        }

        if (popupSource is not null && !popupSource.IsDisposed)
        {
            IntPtr popupHandle = popupSource.Handle;
            if (foreground == popupHandle
                || User32.GetAncestor(foreground, GA_ROOT) == popupHandle)
            {
                return true;
            }
        }

        // WebView2 content runs in a separate browser process, so a foreground window in that
        // process is treated as part of the popup.
        if (CoreWebView2 is not null)
        {
            User32.GetWindowThreadProcessId(foreground, out uint foregroundProcessId);
            if (foregroundProcessId == CoreWebView2.BrowserProcessId)
            {
                return true;
            }
        }

        return false;
    }

    // Moving or resizing the owner window closes the popup.
    private void OwnerWindow_LayoutChanged(object? sender, EventArgs e) => ClosePopup();
    private void OwnerWindow_SizeChanged(object sender, SizeChangedEventArgs e) => ClosePopup();

    private void ClosePopup()
    {
        // SetCurrentValue keeps any binding on IsOpen instead of replacing it with a local value.
        ownerPopup?.SetCurrentValue(Popup.IsOpenProperty, false);
    }

    private static T? FindAncestor<T>(DependencyObject? element) where T : DependencyObject
    {
        while (element is not null)
        {
            if (element is T match)
            {
                return match;
            }

            // Content elements are not Visuals, so the walk falls back to the logical parent; a
            // Visual with no visual parent (such as a popup child) also falls back to it.
            element = element is System.Windows.Media.Visual or System.Windows.Media.Media3D.Visual3D
                ? System.Windows.Media.VisualTreeHelper.GetParent(element)
                    ?? LogicalTreeHelper.GetParent(element)
                : LogicalTreeHelper.GetParent(element);
        }

        return null;
    }

    private static bool IsWithin(DependencyObject element, DependencyObject? root)
    {
        if (root is null)
        {
            return false;
        }

        while (element is not null)
        {
            if (ReferenceEquals(element, root))
            {
                return true;
            }

            element = element is System.Windows.Media.Visual or System.Windows.Media.Media3D.Visual3D
                ? System.Windows.Media.VisualTreeHelper.GetParent(element)
                    ?? LogicalTreeHelper.GetParent(element)
                : LogicalTreeHelper.GetParent(element);
        }

        return false;
    }

    #endregion
}
