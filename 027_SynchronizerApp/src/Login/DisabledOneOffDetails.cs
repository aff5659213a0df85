/*
 * Implements IOneOffDetails with every lookup switched off: each method returns an empty string
 * for the download URL, plan name and plans URL, whatever edition is passed.
 */
using MiraLor.Controls.Dialogs.Login.OneOff;

namespace SynchronizerApp.Login
{
    public class DisabledOneOffDetails : IOneOffDetails
    {
        public string GetDownloadUrl(string oneOffEdition)
        {
            return string.Empty;
        }

        public string GetPlanName(string oneOffEdition)
        {
            return string.Empty;
        }

        public string GetPlansUrl(string oneOffEdition)
        {
            return string.Empty;
        }
    }
}
