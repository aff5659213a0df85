/*
 * Code-behind that focuses itself within its focus scope on load, and copies UrlTextBox's text to
 * the injected clipboard on label mouse-down.
 */
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Framework.Wpf;

namespace OfficeSuite.Organizer.Wpf.Views.AccountMigration;

public partial class AccountMigrationOAuthView
{
    private readonly IClipboard clipboard;

    public AccountMigrationOAuthView(IClipboard clipboard)
    {
        this.clipboard = clipboard;

        InitializeComponent();
        
        Loaded += (_, _) => FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
    }

    /// <summary>
    /// Without an argument, the clipboard is resolved from the service locator.
    /// </summary>
    public AccountMigrationOAuthView() : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<IClipboard>()) { }

    private void CopyLinkLabel_OnMouseDown(object sender, MouseButtonEventArgs e) => clipboard.SetText(UrlTextBox.Text);
}
