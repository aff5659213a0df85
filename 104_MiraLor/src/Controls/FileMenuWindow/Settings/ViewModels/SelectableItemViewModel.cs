namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

/// <summary>
/// Settings entry that can be selected; always passes itemEnabled true and true for the next flag.
/// </summary>
public class SelectableItemViewModel : SettingsViewModelBase
{
    public SelectableItemViewModel(
        string name,
        string image,
        string automationId)
        : base(name, image, itemEnabled: true, true, automationId)
    {
    }
}
