/*
 * Maps a one-off edition string to its plan name, download URL and plans URL.
 */
#nullable enable

namespace MiraLor.Controls.Dialogs.Login.OneOff
{
    public interface IOneOffDetails
    {
        string GetPlanName(string oneOffEdition);

        string GetDownloadUrl(string oneOffEdition);
        
        string GetPlansUrl(string oneOffEdition);
    }
}
