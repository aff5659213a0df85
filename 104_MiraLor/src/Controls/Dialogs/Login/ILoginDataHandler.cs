using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SavePayment;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.Login
{
    /// <summary>
    /// Interface for handling the data when log in in MS Connect
    /// </summary>
    public interface ILoginDataHandler
    {
        /// <summary>
        /// Handles the login data and login type
        /// </summary>
        /// <param name="loginData">The login data that has been sent</param>
        /// <param name="loginType">The type of login that has been made</param>
        /// <param name="cancellationToken">The cancellation token for the login</param>
        /// <param name="postSubscriptionLinkAction">The post subscription link action to execute after the login</param>
        /// <param name="postKeyLinkAction">The post key link action to execute after the login</param>
        /// <param name="clickeBy">Who triggered the login</param>
        /// <returns>Returns the extended features result from handling</returns>
        Task<ExtendedFeaturesResult> Handle(LoginData loginData, LoginKind loginType, CancellationToken cancellationToken,
            Action<SavePaymentResult> postSubscriptionLinkAction, Action<CreateSubscriptionWithKeyResult> postKeyLinkAction, string clickeBy);
        /// <summary>
        /// Same as the overload above, with a flag telling whether this is a single sign-on login.
        /// </summary>
        Task<ExtendedFeaturesResult> Handle(LoginData loginData, LoginKind loginType, bool isSingleSign, CancellationToken cancellationToken,
           Action<SavePaymentResult> postSubscriptionLinkAction, Action<CreateSubscriptionWithKeyResult> postKeyLinkAction, string clickeBy);
        /// <summary>
        /// Handles one sign-in and returns the link and key outcomes with the features, for the
        /// caller to choose its next step from.
        /// </summary>
        Task<LoginHandlingResult> HandleAsync(SignInAttempt signInAttempt, CancellationToken cancellationToken);
    }
}
