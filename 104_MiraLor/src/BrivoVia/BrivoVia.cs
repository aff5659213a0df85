using System;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.BrivoVia.Errors;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.EventArguments;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.BrivoVia
{
    /// <summary>
    /// The account service as the programs use it, one instance for the process: signs the user in
    /// through the account server's API, whose address is the BrivoViaApiUrl setting, and holds the
    /// signed-in user. A failed sign-in throws the service's own error and leaves the user as it was.
    /// </summary>
    public class BrivoVia
    {
        private static readonly Lazy<BrivoVia> instance = new Lazy<BrivoVia>(() => new BrivoVia());

        private CancellationTokenSource operation = new CancellationTokenSource();

        public static BrivoVia Instance => instance.Value;

        public string ApiUrl { get; set; } = ConfigurationManager.AppSettings["BrivoViaApiUrl"];

        public string AppId { get; set; } = ConfigurationManager.AppSettings["BrivoViaAppId"];

        public string DeviceId { get; set; } = Environment.MachineName;

        public string Language { get; set; } = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

        public User CurrentUser { get; private set; } = new User();

        public string UserAccount => CurrentUser.Account;

        public string UserToken => CurrentUser.Token;

        /// <summary>
        /// The account server's client, at the API address, app, device and language set here.
        /// </summary>
        public OfficeSuite.BrivoVia.Contracts.IBrivoViaAPI Api => new BrivoViaAPI(AppId, DeviceId, ApiUrl, Language);

        public event EventHandler<UserInfoArgs> UserInfoChanged;

        public async Task Login(string id, string password, LoginType loginType)
        {
            var api = new BrivoViaAPI(AppId, DeviceId, ApiUrl, Language);
            LoginData data = await api.Login(id, password, operation.Token);
            var user = new User
            {
                Account = data.AccountId,
                Token = data.Token,
                Name = data.Profile?.Name,
                Email = data.Profile?.Email,
                ProfileImageUrl = data.Profile?.ProfilePic,
                LoginType = loginType,
            };
            User oldUser = CurrentUser;
            CurrentUser = user;
            UserInfoChanged?.Invoke(this, new UserInfoArgs(user, oldUser));
        }

        /// <summary>
        /// Cancels the operation under way; the next one runs on a new token.
        /// </summary>
        public void AbortOperation()
        {
            CancellationTokenSource aborted = Interlocked.Exchange(ref operation, new CancellationTokenSource());
            aborted.Cancel();
        }

        public string GetMessageForError(Exception e)
        {
            return e is BrivoViaException error ? error.GetLocalizedErrorMessage() : e.Message;
        }
    }
}
