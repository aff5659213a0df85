using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    public class ChangeGmailLoginTests
    {
        /// <summary>
        /// An OAuth account whose sign-in was refused signs in again in the change-login dialog: the provider's page is
        /// asked with the account's address as the hint; a sign-in as another address is refused with a notice and the
        /// dialog stays open; the account's own sign-in is handed on and closes the dialog as done.
        /// </summary>
        [Fact]
        public async Task TheDialogTakesOnlyTheAccountsOwnSignIn_AndHandsItOn()
        {
            var oauth = new OAuth { SignedInAs = "other@example.com" };
            var viewModel = new ChangeGmailLoginViewModel(oauth, new TestLogger(), null)
            {
                AccountName = "me@example.com",
                ProviderTypeOverride = ServerProviderType.Gmail,
            };
            OAuthResult handedOn = null;
            viewModel.OnAuthenticatedOverride = result => { handedOn = result; return Task.CompletedTask; };
            int notices = 0, closes = 0;
            viewModel.NotificationDialogInteraction.Raised += (s, e) => { notices++; e.Callback(default); };
            viewModel.CloseInteraction.Raised += (s, e) => { closes++; e.Callback(null); };

            await SignIn(viewModel);

            Assert.Equal(new[] { (ServerProviderType.Gmail, "me@example.com") }, oauth.Asked);
            Assert.Equal((1, 0), (notices, closes));
            Assert.Null(handedOn);
            Assert.Null(viewModel.DialogResult);

            oauth.SignedInAs = "ME@example.com";
            await SignIn(viewModel);

            Assert.Equal("token", handedOn.Token);
            Assert.Equal((1, 1), (notices, closes));
            Assert.True(viewModel.DialogResult);
        }

        private static async Task SignIn(ChangeGmailLoginViewModel viewModel)
        {
            viewModel.ChangeLoginCommand.Execute();
            for (int i = 0; i < 100 && viewModel.AuthorizingInProgress; i++)
            {
                await Task.Delay(20);
            }

            Assert.False(viewModel.AuthorizingInProgress);
        }

        private sealed class OAuth : IOAuthService
        {
            public string SignedInAs { get; set; }

            public List<(ServerProviderType, string)> Asked { get; } = new List<(ServerProviderType, string)>();

            public Task<OAuthResult> SendAuthenticateRequest(ServerProviderType serverProviderType, string successHtml, string errorHtml, string loginHint, CancellationToken cancellationToken)
            {
                Asked.Add((serverProviderType, loginHint));
                return Task.FromResult(new OAuthResult(serverProviderType) { Token = "token", IdToken = "id" });
            }

            public Task<AuthUserData> GetAuthPersonalData(ServerProviderType serverProviderType, string idToken, string accessToken) =>
                Task.FromResult(new AuthUserData { EmailAddress = SignedInAs });

            public Task<string> GetCurrentAuthorizationUrl() => throw new NotSupportedException();

            public OAuthResult RefreshAccessToken(ServerProviderType serverProviderType, string refreshToken) => throw new NotSupportedException();

            public Task<OAuthResult> RefreshAccessTokenAsync(ServerProviderType serverProviderType, string refreshToken) => throw new NotSupportedException();
        }
    }
}
