/*
 * Opens one window of type T per service instance and reuses it while it is still loaded. It sets
 * the window's owner to the main window of EldaNix.Current when a window with that name is open.
 * Subclasses override ShowDialog to choose between a modal and a modeless display.
 */
using MiraLor;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Windows.Services;

public class WindowServiceBase<T> where T : Window, new()
{
    private Window window;

    /// <summary>
    /// False by default, which means modeless display with activation.
    /// </summary>
    protected virtual bool ShowDialog() => false;

    public void ShowWindow() => ShowWindow(null);

    public void ShowWindow(object dataContext)
    {
        // A window that has been closed is no longer loaded, so a new one is created. A data
        // context is applied only to a newly created window and is ignored when one is reused.
        if (window == null || !window.IsLoaded)
        {
            window = new T();
            if (dataContext != null)
            {
                window.DataContext = dataContext;
            }
        }

        if (IsWindowOpen<Window>(EldaNix.Current.MainWindow.Name))
        {
            window.Owner = EldaNix.Current.MainWindow;
        }

        if (!ShowDialog())
        {
            window.Show();
            window.Activate();
        }
        else
        {
            window.ShowDialog();
        }
    }

    public static bool IsWindowOpen<T0>(string name = "") where T0 : Window
    {
        // An empty name matches any open window of type T0. Otherwise a window must match the name
        // exactly.
        return string.IsNullOrEmpty(name) 
            ? Application.Current.Windows.OfType<T0>().Any() 
            : Application.Current.Windows.OfType<T0>().Any(w => w.Name.Equals(name));
    }
}
