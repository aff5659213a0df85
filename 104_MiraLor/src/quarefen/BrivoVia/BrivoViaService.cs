using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Errors;
using MiraLor.BrivoVia.Features;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.EventArguments;
using MiraLor.OfficeSuiteUrl;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;
using QuareFen.BrivoVia.Data;
using QuareFen.BrivoVia.Data.Extensions;
using PurchaseInfoStatus = QuareFen.BrivoVia.Data.PurchaseInfoStatus;

namespace QuareFen.BrivoVia
{
    /// <summary>
    /// The signed-in user and what the account has bought: signs in and out through the account
    /// service's API, reads the account's (or, signed out, this device's) features from it and hands
    /// them to the application mode. Until the service answers with a purchase, the user is signed
    /// out and the mode free.
    /// </summary>
    public class BrivoViaService : IBrivoViaService
    {
        private const string WebAppId = "com.quarefen.web";

        protected IEnumerable<string> productFeatures;
        private readonly IActivationKeyProvider activationKeyProvider;

        public BrivoViaService(IBrivoVia api, IMSEvents eventApi, IEldaNixs applicationsApi, ApplicationMode applicationMode,
            IProductRelevantFeatures productFeatures, IActivationKeyProvider activationKeyProvider, string deviceId)
        {
            Api = api;
            EventApi = eventApi;
            ApplicationsApi = applicationsApi;
            ApplicationMode = applicationMode;
            this.productFeatures = productFeatures.Features;
            this.activationKeyProvider = activationKeyProvider;
            DeviceId = deviceId;
        }

        public event EventHandler<UserInfoArgs> UserInfoChanged;
        public event EventHandler<UserInfoArgs> SignedIn;
        public event EventHandler<UserInfoArgs> SignedOut;
        public event EventHandler<UserInfoArgs> SingleSignedIn;
        public event EventHandler<UserInfoArgs> SingleSignedOut;
        public event EventHandler PurchaseRefreshed;
        public event EventHandler InitFinished;

        public bool IsInitialized { get; private set; }

        public virtual IBrivoVia Api { get; }
        public IEldaNixs ApplicationsApi { get; }
        public IMSEvents EventApi { get; }

        public string DeviceId { get; }
        public long BinPurgePeriod { get; private set; }
        public long UploadFileSizeLimit { get; private set; }
        public DateTime LastCheckForFeatures { get; private set; }

        public virtual ApplicationMode ApplicationMode { get; }
        public ChannelProductData ChannelProduct { get; private set; }
        public int MaxAccounts { get; private set; }

        public User User { get; private set; } = new User();
        public string UserId => User.Account;

        /// <summary>
        /// Reads what this user or device has bought; a service that can't be reached leaves the
        /// mode as it is (free on a first start).
        /// </summary>
        public async Task InitAsync(string language)
        {
            if (Api is IBrivoViaAPI api)
            {
                api.Lang = language;
            }

            try
            {
                await RefreshPurchase();
            }
            catch (Exception)
            {
                ApplicationMode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), User.IsLogged, null);
            }
            finally
            {
                IsInitialized = true;
                InitFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        public Task<bool> TryLogout() => SignOut(SignedOut);

        public Task<bool> TrySingleSignOut() => SignOut(SingleSignedOut);

        public async Task HandleLoginData(LoginData loginData, ExtendedFeaturesResult extendedFeatures, LoginKind loginType, bool isSingleSign, bool isPurchaseAssociated, IList<ChannelProductActivation> channelProducts)
        {
            UserInfoArgs args = SetUser(new User
            {
                Account = loginData.AccountId,
                Token = loginData.Token,
                Name = loginData.Profile?.Name,
                Email = loginData.Profile?.Email,
                ProfileImageUrl = loginData.Profile?.ProfilePic,
                LoginType = (LoginType)(int)loginType,
                AssociationHappendOnCurrentLogin = isPurchaseAssociated,
            });
            (isSingleSign ? SingleSignedIn : SignedIn)?.Invoke(this, args);

            // A purchase linked while signing in isn't in the features read before it: read them again.
            if (isPurchaseAssociated)
            {
                await RefreshPurchase();
            }
            else
            {
                await HandlePurchaseData(extendedFeatures, channelProducts);
            }
        }

        public Task HandlePurchaseData(ExtendedFeaturesResult features, IEnumerable<ChannelProductActivation> channelProducts)
        {
            FeaturesResult userFeatures = features?.UserFeatures;
            LastCheckForFeatures = DateTime.UtcNow;
            BinPurgePeriod = userFeatures?.BinPurgePeriod ?? 0;
            UploadFileSizeLimit = userFeatures?.UploadFileSizeLimit ?? 0;
            MaxAccounts = userFeatures?.NumberOfAccounts ?? 0;

            ChannelProductActivation channelProduct = channelProducts?.FirstOrDefault();
            ChannelProduct = channelProduct == null
                ? null
                : new ChannelProductData { Channel = channelProduct.Channel, RateProductUrl = channelProduct.RateProductUrl };

            FeaturesResult keyFeatures = features?.Keys?.Values.FirstOrDefault();
            ApplicationMode.Update(userFeatures.ToPurchaseInfo().ToPurchaseInfoModel(), keyFeatures?.ToPurchaseInfo().ToPurchaseInfoModel(),
                User.IsLogged, features?.Subscriptions, true);

            PurchaseRefreshed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public async Task LogInWithExchangeCode(string exchangeCode, string account)
        {
            LoginData loginData = await Api.SignInWithExchangeCode(exchangeCode, account, CancellationToken.None);
            string[] keys = GetActivationKeys();
            ExtendedFeaturesResult features = await Api.GetExtendedFeatures(loginData.AccountId, loginData.Token, productFeatures, keys, CancellationToken.None);
            List<ChannelProductActivation> channelProducts = await Api.GetChannelProducts(loginData.AccountId, loginData.Token, CancellationToken.None);

            await HandleLoginData(loginData, features, LoginKind.exchangeCode, false, false, channelProducts);
        }

        public async Task RefreshLogin()
        {
            if (!User.IsLogged)
            {
                return;
            }

            LoginData loginData = await Api.RefreshToken(User.Account, User.Token, CancellationToken.None);
            SetUser(new User
            {
                Account = loginData.AccountId ?? User.Account,
                Token = loginData.Token,
                Name = loginData.Profile?.Name ?? User.Name,
                Email = loginData.Profile?.Email ?? User.Email,
                ProfileImageUrl = loginData.Profile?.ProfilePic ?? User.ProfileImageUrl,
                LoginType = User.LoginType,
            });
        }

        /// <summary>
        /// Signed in, the account's features; signed out, the ones bought on this device or with its
        /// stored activation key.
        /// </summary>
        public async Task RefreshPurchase()
        {
            string[] keys = GetActivationKeys();
            ExtendedFeaturesResult features;
            List<ChannelProductActivation> channelProducts;

            if (User.IsLogged)
            {
                features = await Api.GetExtendedFeatures(User.Account, User.Token, productFeatures, keys, CancellationToken.None);
                channelProducts = await Api.GetChannelProducts(User.Account, User.Token, CancellationToken.None);
            }
            else
            {
                features = await Api.GetExtendedFeatures(productFeatures, keys, CancellationToken.None);
                channelProducts = await Api.GetChannelProducts(CancellationToken.None);
            }

            await HandlePurchaseData(features, channelProducts);
        }

        public string GetMessageForError(Exception e)
        {
            return e is BrivoViaException error ? error.GetLocalizedErrorMessage() : e.Message;
        }

        public Task SetPassword(string pass, CancellationToken ct)
        {
            return Api.SetPassword(pass, User.Account, User.Token, ct);
        }

        public Task<string> GetExchangeCodeForWeb(CancellationToken cancellationToken)
        {
            return Api.GetExchangeCode(User.Account, User.Token, WebAppId, cancellationToken);
        }

        /// <summary>
        /// The signed-in account and a one-time code for the web, as query parameters; empty when
        /// signed out.
        /// </summary>
        public async Task<string> GetExchangeCodeParameters()
        {
            if (!User.IsLogged)
            {
                return string.Empty;
            }

            string exchangeCode = await GetExchangeCodeForWeb(CancellationToken.None);
            var parameters = new ParametersBuilder();
            parameters.AppendAccountId(User.Account);
            parameters.AppendExchangeCode(exchangeCode);
            return parameters.Build();
        }

        private async Task<bool> SignOut(EventHandler<UserInfoArgs> signedOut)
        {
            if (!User.IsLogged)
            {
                return false;
            }

            try
            {
                await Api.Logout(User.Account, User.Token, CancellationToken.None);
            }
            catch (Exception)
            {
                // The session ends here whether or not the service heard of it.
            }

            UserInfoArgs args = SetUser(new User());
            signedOut?.Invoke(this, args);
            ApplicationMode.Update(new PurchaseInfoModel(), null, false, null, true);
            return true;
        }

        protected UserInfoArgs SetUser(User user)
        {
            User oldUser = User;
            User = user;
            var args = new UserInfoArgs(user, oldUser);
            UserInfoChanged?.Invoke(this, args);
            return args;
        }

        private string[] GetActivationKeys()
        {
            return activationKeyProvider.TryGetActivationKey(out string key) ? new[] { key } : new string[0];
        }
    }
}
