/*
 * Builds the browser context menu view model for an owner element and its menu parameters.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.Browser
{
    using System.Windows;
    using OfficeSuite.Mail.Cef;

    public interface IBrowserContextMenuViewModelFactory
    {
        BrowserContextMenuViewModel CreateViewModel(FrameworkElement owner, ContextMenuParams contextMenuParams);
    }
}
