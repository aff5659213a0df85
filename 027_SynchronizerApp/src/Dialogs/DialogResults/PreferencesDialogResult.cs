/*
 * Outcome of a preferences dialog as two independent flags, sign out and upgrade; both may be true
 * or both false.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogResults
{
    public class PreferencesDialogResult : IDialogResult
    {
        public PreferencesDialogResult(bool shouldSignOut, bool shouldUpgrade)
        {
            ShouldSignOut = shouldSignOut;
            ShouldUpgrade = shouldUpgrade;
        }

        public bool ShouldSignOut { get; }

        public bool ShouldUpgrade { get; }
    }
}
