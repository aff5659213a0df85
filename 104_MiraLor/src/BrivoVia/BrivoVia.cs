using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Features;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Registries;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using QuareFen.BrivoVia;

namespace MiraLor.BrivoVia
{
    /// <summary>
    /// The account service as the programs use it, one instance for the process: the full
    /// BrivoViaService on the account server's API, whose address is the BrivoViaApiUrl setting,
    /// and on the application mode that the program registers. A failed sign-in throws the
    /// service's own error and leaves the user as it was.
    /// </summary>
    public class BrivoVia : BrivoViaService
    {
        private static readonly Lazy<BrivoVia> instance = new Lazy<BrivoVia>(() => new BrivoVia());

        private CancellationTokenSource operation = new CancellationTokenSource();
        private string apiUrl = ConfigurationManager.AppSettings["BrivoViaApiUrl"];
        private IBrivoViaAPI api;

        private BrivoVia()
            : base(null, null, null, null, new OfficeSuiteRelevantFeatures(), new StoredActivationKey(), Environment.MachineName)
        {
        }

        public static BrivoVia Instance => instance.Value;

        public string ApiUrl
        {
            get => apiUrl;
            set
            {
                apiUrl = value;
                api = null;
            }
        }

        public string AppId { get; set; } = ConfigurationManager.AppSettings["BrivoViaAppId"];

        public string Language { get; set; } = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

        public User CurrentUser => User;

        public string UserAccount => User.Account;

        public string UserToken => User.Token;

        /// <summary>
        /// The account server's client, at the API address, app, device and language set here.
        /// </summary>
        public override IBrivoVia Api => api ??= new BrivoViaAPI(AppId, DeviceId, ApiUrl, Language);

        /// <summary>
        /// The program's one application mode, from its container.
        /// </summary>
        public override ApplicationMode ApplicationMode => ServiceLocator.Current.GetInstance<ApplicationMode>();

        /// <summary>
        /// Reads what this user or device has bought of the given product features.
        /// </summary>
        public Task InitAsync(string language, IEnumerable<string> features)
        {
            productFeatures = features;
            return InitAsync(language);
        }

        public async Task Login(string id, string password, LoginType loginType)
        {
            LoginData data = await Api.Login(id, password, operation.Token);
            SetUser(new User
            {
                Account = data.AccountId,
                Token = data.Token,
                Name = data.Profile?.Name,
                Email = data.Profile?.Email,
                ProfileImageUrl = data.Profile?.ProfilePic,
                LoginType = loginType,
            });
        }

        /// <summary>
        /// Cancels the operation under way; the next one runs on a new token.
        /// </summary>
        public void AbortOperation()
        {
            CancellationTokenSource aborted = Interlocked.Exchange(ref operation, new CancellationTokenSource());
            aborted.Cancel();
        }

        /// <summary>
        /// The product's stored activation key, read from the registry when a purchase is read: the
        /// registry's names depend on how the program was deployed, which is known only once it starts.
        /// </summary>
        private sealed class StoredActivationKey : IActivationKeyProvider
        {
            public bool TryGetActivationKey(out string activationKey) => new ActivationKeyProvider().TryGetActivationKey(out activationKey);
        }
    }
}
