/*
 * Dialog parameters joining the configured cloud space and sync root with the user's account, plan
 * and premium details, each held as an immutable group.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class PreferencesDialogParameters : IDialogParameters
    {
        public PreferencesDialogParameters(ConfiguredParams configuredInfo, UserInfoParams userInfo)
        {
            ConfiguredInfo = configuredInfo;
            UserInfo = userInfo;
        }

        public ConfiguredParams ConfiguredInfo { get; }

        public UserInfoParams UserInfo { get; }
    }
}
