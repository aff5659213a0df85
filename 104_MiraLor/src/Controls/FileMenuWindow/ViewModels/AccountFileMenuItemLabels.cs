namespace MiraLor.Controls.FileMenuWindow.ViewModels;

/// <summary>
/// The account page's automation id and title resource key, as AboutFileMenuItemLabels gives the
/// About page's: init-only defaults that an object initializer can override.
/// </summary>
public record AccountFileMenuItemLabels
{
    public AccountFileMenuItemLabels() { }

    public string AutomationId { get; init; } = "AccountItem";

    public string TitleResourceKey { get; init; } = "miStartFileMenuAccount";
}
