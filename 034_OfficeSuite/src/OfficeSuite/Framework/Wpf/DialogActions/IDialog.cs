/*
 * Message box abstraction. Three Show overloads range from text and caption only to an owner
 * Window plus button and image choice. Each returns the MessageBoxResult.
 */
using System.Windows;

namespace OfficeSuite.Framework.Wpf.DialogActions;

public interface IDialog
{
    MessageBoxResult Show(
        string text,
        string caption);

    MessageBoxResult Show(
        string text,
        string caption,
        MessageBoxButton button,
        MessageBoxImage image);

    MessageBoxResult Show(
        Window parent,
        string text,
        string caption,
        MessageBoxButton button,
        MessageBoxImage image);
}
