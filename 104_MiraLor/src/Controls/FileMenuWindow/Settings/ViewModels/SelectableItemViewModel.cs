namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

/// <summary>
/// Settings entry that can be selected; always selectable and interactable.
/// </summary>
public class SelectableItemViewModel : SettingsViewModelBase
{
    public SelectableItemViewModel(
        string name,
        string image,
        string automationId = null)
        : base(name, image, isSelectable: true, true, automationId)
    {
    }
}
