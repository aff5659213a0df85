/*
 * Account service contract covering sign-in state, login and logout, purchase refresh, and events
 * raised for user, sign-in and single-sign changes. It also exposes the API clients and account
 * settings such as the bin purge period and upload size limit. User and UserId come from
 * IUserProvider, declared below; login data comes from ILoginDataProvider.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.EventArguments;

using QuareFen.Core.Contracts.Interfaces;

using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;

namespace QuareFen.BrivoVia
{
    public interface IBrivoViaService : IUserProvider, ILoginDataProvider
    {
        event EventHandler<UserInfoArgs> UserInfoChanged;
        event EventHandler<UserInfoArgs> SignedIn;
        event EventHandler<UserInfoArgs> SignedOut;
        event EventHandler<UserInfoArgs> SingleSignedIn;
        event EventHandler<UserInfoArgs> SingleSignedOut;
        event EventHandler PurchaseRefreshed;
        event EventHandler InitFinished;

        bool IsInitialized { get; }

        IBrivoVia Api { get; }
        IEldaNixs ApplicationsApi { get; }
        IMSEvents EventApi { get; }

        /// <summary>
        /// Since C# 8, the public modifier on an interface member is allowed and means the same as
        /// leaving it out.
        /// </summary>
        public string DeviceId { get; }
        public long BinPurgePeriod { get; }
        public long UploadFileSizeLimit { get; }
        public DateTime LastCheckForFeatures { get; }

        public MiraLor.AppMode.ApplicationMode ApplicationMode { get; }
        public OfficeSuite.BrivoVia.Data.ChannelProductData ChannelProduct { get; }
        public int MaxAccounts { get; }

        Task<bool> TryLogout();
        Task<bool> TrySingleSignOut();
        Task HandleLoginData(LoginData loginData, ExtendedFeaturesResult extendedFeatures, LoginKind loginType, bool isSingleSign, bool isPurchaseAssociated, IList<ChannelProductActivation> channelProducts);
        Task HandlePurchaseData(ExtendedFeaturesResult features, IEnumerable<ChannelProductActivation> channelProducts);
        /// <summary>
        /// GetExchangeCodeForWeb returns an exchange code; this method takes such a code together
        /// with an account.
        /// </summary>
        Task LogInWithExchangeCode(string exchangeCode, string account);
        Task RefreshLogin();
        Task RefreshPurchase();
        string GetMessageForError(Exception e);
        Task SetPassword(string pass, CancellationToken ct);
        Task<string> GetExchangeCodeForWeb(CancellationToken cancellationToken);
    }

    public interface IUserProvider
    {
        User User { get; }
        string UserId { get; }
    }
}
