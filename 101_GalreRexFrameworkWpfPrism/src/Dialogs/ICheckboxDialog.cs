/*
 * Contract for a message box with a checkbox and two configurable buttons, returning one
 * MessageBoxWithCheckResult that combines button and check state. The two overloads differ only in
 * whether they take a parent window.
 */
using GalreRex.Framework.Wpf.Prism.Enums;
using System.Windows;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface ICheckboxDialog
    {
        MessageBoxWithCheckResult Show(string text, string checkboxText, string caption, MessageBoxButton button,
            System.Windows.Media.ImageSource image,
            string leftButtonText, string rightButtonText, bool rightButtonVisible, bool isCheckBoxVisible, bool isOkDefault);

        MessageBoxWithCheckResult Show(Window parent, string text, string checkboxText, string caption, MessageBoxButton button,
            System.Windows.Media.ImageSource image,
            string leftButtonText, string rightButtonText, bool rightButtonVisible, bool isCheckBoxVisible, bool isOkDefault);
    }
}
