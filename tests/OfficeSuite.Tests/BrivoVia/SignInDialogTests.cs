using System;
using System.Diagnostics;
using System.Threading.Tasks;
using BrivoViaServer;
using MiraLor.Controls.Dialogs;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils.Analytics;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.BrivoVia
{
    [Collection("account service")]
    public class SignInDialogTests
    {
        [Fact]
        public async Task TheSignInDialogOpensOnTheAddressStepShowsTheServicesAnswerAndHandsTheAddressToSignUp()
        {
            using var server = new AccountServiceStandIn();
            AccountService service = AccountService.Instance;
            service.ApiUrl = server.Url;
            // Only what the address step and the sign-up step reach is given; the rest comes in with a sign-in.
            var dialog = new LoginDialogViewModel(new NullLogger(), null, null, service, null, null, null,
                new MSGA4AnalyticsImpl(null, null, false), null, null, null, null, null, null, null, null);

            // As most callers open it: with no step named.
            dialog.OnDialogOpened(new LoginDialogParameters("Account"));

            var selectLogin = Assert.IsType<SelectLoginViewModel>(dialog.CurrentStep);
            Assert.True(dialog.IsCloseAllowed);
            selectLogin.Email = "someone@example.com";
            selectLogin.ContinueCommand.Execute(new Password("secret"));
            await WaitUntil(() => !selectLogin.IsBusy && !string.IsNullOrEmpty(selectLogin.ErrorMessage));

            Assert.Equal(SharedStrings.MSCEidentityNotFound, selectLogin.ErrorMessage);
            Assert.False(service.CurrentUser.IsLogged);

            selectLogin.CreateAccountCommand.Execute(null);

            var createAccount = Assert.IsType<CreateAccountViewModel>(dialog.CurrentStep);
            Assert.Equal("someone@example.com", createAccount.Email);
            Assert.Equal("SelectLogin", createAccount.NavigateBackStepId);
        }

        private static async Task WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                await Task.Delay(50);
            }
        }

        private sealed class Password : IPasswordFeed
        {
            private readonly string password;

            public Password(string password) => this.password = password;

            public string GetPassword() => password;

            public void Clear() { }
        }
    }
}
