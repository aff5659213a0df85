using System.Windows;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf.Commands;

/// <summary>
/// Finds the command set of the window that holds an element: the window's "WindowCommands"
/// resource. Null when the element is in no window or the window holds no such set.
/// </summary>
public static class WindowCommandsProvider
{
    public const string WindowCommandsResourceKey = "WindowCommands";

    public static IMainWindowCommands GetCommands(this DependencyObject element)
    {
        return GetWindowCommands<IMainWindowCommands>(element);
    }

    public static IComposeWindowCommands GetComposeWindowCommands(this DependencyObject element)
    {
        return GetWindowCommands<IComposeWindowCommands>(element);
    }

    public static IMailViewerWindowCommands GetMailViewerWindowCommands(this DependencyObject element)
    {
        return GetWindowCommands<IMailViewerWindowCommands>(element);
    }

    public static IAccountSignatureWindowCommands GetAccountSignatureWindowCommands(this DependencyObject element)
    {
        return GetWindowCommands<IAccountSignatureWindowCommands>(element);
    }

    private static T GetWindowCommands<T>(DependencyObject element) where T : class
    {
        var window = element as Window ?? (element == null ? null : Window.GetWindow(element));
        return window?.TryFindResource(WindowCommandsResourceKey) as T;
    }
}
