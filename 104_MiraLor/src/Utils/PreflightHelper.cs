using System;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using QuareFen.BrivoVia;

namespace MiraLor.Utils
{
    /// <summary>
    /// Checks before a conversion whether the user has the free consumables of a kind that it uses,
    /// asking the account service (the signed-in user's, else the device's).
    /// </summary>
    public static class PreflightHelper
    {
        public const string Torlatix = "torlatix";

        public const string Pdf = "pdf";

        /// <summary>
        /// True when at least numberOfPages consumables of the kind are left; an unknown page count,
        /// or a service that does not answer, gives false.
        /// </summary>
        public static bool HasConsumables(string kind, int? numberOfPages)
        {
            var brivoViaService = ServiceLocator.Current.GetInstance<IBrivoViaService>();
            try
            {
                var user = brivoViaService.User;
                long available = Task.Run(() => user.IsLogged
                    ? brivoViaService.Api.GetAvailableConsumables(user.Account, user.Token, kind, CancellationToken.None)
                    : brivoViaService.Api.GetAvailableConsumables(kind, CancellationToken.None)).Result;
                return available >= numberOfPages;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
