/*
 * Inert divider entry with no name or image; it cannot be selected or interacted with.
 */
namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels
{
    public class SeparatorViewModel : SettingsViewModelBase
    {
        public SeparatorViewModel() 
            : base(null, string.Empty, false, false, "SeparatorItem")
        {

        }
    }
}
