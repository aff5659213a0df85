/*
 * File-menu entry that cannot be selected and, when activated, runs the shared contact-support
 * routed command with the main window as its target.
 */
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.ViewModels;

public class ContactSupportFileMenuItem : NonSelectableFileMenuItem
{
    private const string ContactSupportAutomationId = "menuFileContactSupport";
    private const string ContactSupportTitleResourceKey = "miContactSupport";

    /// <summary>
    /// Supplies the default automation id and title resource key; the other constructor lets
    /// callers replace both while the item name stays fixed.
    /// </summary>
    public ContactSupportFileMenuItem() : this(ContactSupportAutomationId, ContactSupportTitleResourceKey)
    {
    }

    public ContactSupportFileMenuItem(string automationId, string titleResourceKey) : base("ContactSupport", automationId, titleResourceKey)
    {
    }

    protected override void OnActivate()
    {
        ((RoutedCommand)ResourceManagement.OfficeCommandsBase.ContactSupport).Execute(null, EldaNix.Current.MainWindow);
    }
}
