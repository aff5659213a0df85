using System.Threading;
using System.Threading.Tasks;
using MiraLor.OfficeSuiteUrl;
using QuareFen.BrivoVia;

namespace MiraLor.BrivoVia
{
    /// <summary>
    /// Loads the signed-in user's account and a one-time exchange code from the account service, so that an
    /// address opened in the browser signs the user in there too. Signed out, there is no user data (null).
    /// </summary>
    public class BrivoViaUserDataLoader : IUserDataLoader
    {
        private readonly IBrivoViaService brivoViaService;

        public BrivoViaUserDataLoader(IBrivoViaService brivoViaService)
        {
            this.brivoViaService = brivoViaService;
        }

        public async Task<IUserData> LoadAsync(CancellationToken cancellationToken)
        {
            var user = brivoViaService.User;
            if (user is null || !user.IsLogged)
            {
                return null;
            }

            string exchangeCode = await brivoViaService.GetExchangeCodeForWeb(cancellationToken);
            return new UserData(exchangeCode, user.Account);
        }
    }
}
