/*
 * Base for settings entries that run a command instead of being chosen: it passes isSelectable as
 * false and leaves ActionCommand to subclasses.
 */
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public abstract class ActionItemViewModel : SettingsViewModelBase
{
    public ActionItemViewModel(
        string name,
        string image,
        string automationId)
        : base(name, image, false, true, automationId)
    {
    }

    public abstract ICommand ActionCommand { get; set; }
}
