/*
 * Remembers a Window's position, size and state between runs and puts them back when it opens
 * again. Setting IsEnabled to true hooks three events. Initialized reads a JSON placement stored
 * under a key built from the application ID and the window type. If the saved bounds have a
 * positive size and overlap some screen, it applies them; otherwise it applies DefaultWindowState.
 * Closing saves the current state, restore bounds and actual size, and Closed removes all three
 * handlers again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CommonServiceLocator;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using MiraLor;
using MiraLor.Serialization;
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Utils.AttachedBehaviors;

public static class SaveRestoreWindowPositionBehavior
{
    public static readonly DependencyProperty DefaultWindowStateProperty =
        DependencyProperty.RegisterAttached("DefaultWindowState", typeof(WindowState), typeof(SaveRestoreWindowPositionBehavior),
            new PropertyMetadata(WindowState.Normal));

    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(SaveRestoreWindowPositionBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

    /// <summary>
    /// Looked up again from the service locator on every read or write; it is not cached.
    /// </summary>
    private static IDialogSettingsRepository DialogSettingsRepository =>
        ServiceLocator.Current.GetInstance<IDialogSettingsRepository>();

    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }

    public static WindowState GetDefaultWindowState(DependencyObject obj)
    {
        return (WindowState)obj.GetValue(DefaultWindowStateProperty);
    }

    public static void SetDefaultWindowState(DependencyObject obj, WindowState value)
    {
        obj.SetValue(DefaultWindowStateProperty, value);
    }

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Window window)
            return;

        if ((bool)e.NewValue)
        {
            window.Initialized += Window_Initialized;
            window.Closing += Window_Closing;
            window.Closed += Window_Closed;
        }
        else
        {
            window.Initialized -= Window_Initialized;
            window.Closing -= Window_Closing;
            window.Closed -= Window_Closed;
        }
    }

    /// <summary>
    /// Scales device-independent units by the window's DPI and truncates to int. For example, 100
    /// units at a DpiScaleX of 1.5 gives 150 pixels, and 100.4 units at 1.0 gives 100.
    /// </summary>
    private static void TransformToPixels(Window window, double unitX, double unitY, out int pixelX, out int pixelY)
    {
        var dpiInfo = VisualTreeHelper.GetDpi(window);
        pixelX = (int)(dpiInfo.DpiScaleX * unitX);
        pixelY = (int)(dpiInfo.DpiScaleY * unitY);
    }

    private static string GetWindowName(Window window)
    {
        // Type.ToString gives the namespace-qualified type name, so all windows of the same class
        // share one stored record.
        return EldaNix.ApplicationID + "." + window.GetType();
    }

    private static void SavePlacement(Window window)
    {
        var name = GetWindowName(window);
        // Starts from the stored record when one exists, so any fields not set below keep their
        // saved values.
        var placement = ReadWindowPlacement(name) ?? new MSWindowPlacement();

        placement.WindowState = window.WindowState;

        // RestoreBounds holds the normal-state rectangle, so a window closed while maximized still
        // saves the size it will restore to.
        placement.RestoreBounds = new MSRect
        {
            Left = window.RestoreBounds.Left,
            Top = window.RestoreBounds.Top,
            Width = window.RestoreBounds.Width,
            Height = window.RestoreBounds.Height
        };

        placement.Size = new MSSize
        {
            Width = window.ActualWidth,
            Height = window.ActualHeight
        };

        WriteWindowPlacement(name, placement);
    }

    private static bool IsSizeValid(WindowPlacement.RECT normalPosition)
    {
        // Rejects any record whose pixel rectangle is zero or negative in either dimension.
        return normalPosition.Width > 0 && normalPosition.Height > 0;
    }

    private static void Window_Initialized(object? sender, EventArgs e)
    {
        if (sender is not Window window)
            return;

        //don't restore settings while shift is pressed, which is a windows shortcut.
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            return;

        // Becomes true only once saved bounds have been applied; the default state is used only
        // while it is still false.
        var exceptionOccured = false;
        var placement = ReadWindowPlacement(GetWindowName(window));

        if (placement != null)
        {
            // Pixel values are used only for the size and screen checks; the window itself is
            // given the stored device-independent values below.
            TransformToPixels(window, placement.RestoreBounds.Left, placement.RestoreBounds.Top, out var windowLeft, out var windowTop);
            TransformToPixels(window, placement.RestoreBounds.Width, placement.RestoreBounds.Height, out var windowWidth,
                out var windowHeight);

            var normalPosition = new WindowPlacement.RECT(windowLeft, windowTop, windowLeft + windowWidth, windowTop + windowHeight);
            if (IsSizeValid(normalPosition) && IsVisibleOnAnyScreen(normalPosition))
            {
                window.Left = placement.RestoreBounds.Left;
                window.Top = placement.RestoreBounds.Top;
                window.Width = placement.RestoreBounds.Width;
                window.Height = placement.RestoreBounds.Height;

                //Maximized state is not set here, because it triggers window.LocationChanged event.
                //When this event is triggered, Word window will move his popup window which lead to window.RestoreBounds to be updated.
                if (placement.WindowState != WindowState.Maximized) window.WindowState = placement.WindowState;

                // A saved Maximized state therefore leaves the window in its current state with
                // the restored bounds, and the default state is not applied either.
                exceptionOccured = true;
            }
        }

        if (!exceptionOccured)
            window.WindowState = GetDefaultWindowState(window);
    }

    private static void Window_Closing(object? sender, CancelEventArgs e)
    {
        if (sender is not Window window)
            return;

        try
        {
            // Storage or serialization errors are swallowed, so a failed save never stops the
            // window from closing.
            SavePlacement(window);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    private static void Window_Closed(object? sender, EventArgs e)
    {
        if (sender is not Window window)
            return;

        // Once the window has closed, the handlers are removed while IsEnabled keeps its value.
        window.Closing -= Window_Closing;
        window.Initialized -= Window_Initialized;
        window.Closed -= Window_Closed;
    }

    private static bool IsVisibleOnAnyScreen(WindowPlacement.RECT rect)
    {
        // Screen working areas are in pixels and exclude taskbars, which is why the stored bounds
        // are converted first.
        var window = new System.Drawing.Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
        foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            if (screen.WorkingArea.IntersectsWith(window))
            {
                var intersection = screen.WorkingArea;
                intersection.Intersect(window);

                //check in all monitors (also secondary monitors)
                if (intersection.Width > 10 && intersection.Height > 10) return true;
            }

        return false;
    }

    private static MSWindowPlacement? ReadWindowPlacement(string windowName)
    {
        MSWindowPlacement? windowPlacement = null;
        // Returns null both when there is no entry and when the stored string is null or empty.
        var exists = DialogSettingsRepository.TryReadWindowPlacement(windowName, out var serializedWindowPlacement);
        if (exists)
            windowPlacement = !string.IsNullOrEmpty(serializedWindowPlacement)
                ? ObjectSerializer.DeserializeFromJson<MSWindowPlacement>(serializedWindowPlacement!,
                    JsonSourceGenerationContext.Default.MSWindowPlacement)
                : null;
        return windowPlacement;
    }

    private static void WriteWindowPlacement(string windowName, MSWindowPlacement? windowPlacement)
    {
        // A null placement is written as a null string, which ReadWindowPlacement treats as
        // absent.
        var serializedWindowPlacement = windowPlacement != null
            ? ObjectSerializer.SerializeToJson(windowPlacement, JsonSourceGenerationContext.Default.MSWindowPlacement)
            : null;
        DialogSettingsRepository.WriteWindowPlacement(windowName, serializedWindowPlacement);
    }
}
