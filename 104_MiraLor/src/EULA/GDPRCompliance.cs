using System;
using System.Threading.Tasks;
using QuareFen.BrivoVia;
using QuareFen.Logging;

namespace MiraLor.EULA
{
    /// <summary>
    /// The account service takes the user's data-protection compliance from the "gdpr" flag that every request
    /// of the suite carries (BrivoViaApiBase); a signed-in session hands it on by refreshing its sign-in at start.
    /// Signed out, there is no account to send it for.
    /// </summary>
    public static class GDPRCompliance
    {
        public static async Task TrySendGDPRCompliance(IBrivoViaService brivoViaService)
        {
            if (brivoViaService.User?.IsLogged != true)
            {
                return;
            }

            try
            {
                await brivoViaService.RefreshLogin();
            }
            catch (Exception ex)
            {
                Log.WriteError(nameof(GDPRCompliance), $"Sending the compliance failed: {ex}");
            }
        }
    }
}
