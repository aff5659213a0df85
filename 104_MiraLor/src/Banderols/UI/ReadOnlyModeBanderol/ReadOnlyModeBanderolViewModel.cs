using System.Windows;
using QuareFen.Localization.Resources;

namespace MiraLor.Banderols.UI.ReadOnlyModeBanderol;

/// <summary>
/// Shown over a document that was opened read-only because its file could not be locked for
/// editing; it stays until the document leaves read-only mode.
/// </summary>
public class ReadOnlyModeBanderolViewModel : BanderolViewModel
{
    public ReadOnlyModeBanderolViewModel(Window ownerWindow)
    {
        OwnerWindow = ownerWindow;
    }

    /// <summary>The window whose document is read-only.</summary>
    public Window OwnerWindow { get; }

    public string ButtonText => SharedStrings.ReadOnlyModeBanderolButtonText;
}
