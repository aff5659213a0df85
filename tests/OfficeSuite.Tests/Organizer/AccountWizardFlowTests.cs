using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.App.Wizard.Services;
using OfficeSuite.Organizer.Common.Enums;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    // The account wizard's page flow: which page follows, and which one a Back leads to.
    public class AccountWizardFlowTests
    {
        private readonly AccountWizardPageStrategy strategy = new AccountWizardPageStrategy();

        [Theory]
        [InlineData(false, false, true, ServerProviderType.Gmail, AccountWizardPage.AutomaticSetup)]
        [InlineData(false, false, true, ServerProviderType.OnPremiseExchange, AccountWizardPage.ExchangeSetup)]
        [InlineData(false, true, true, ServerProviderType.OutlookHotmail, AccountWizardPage.OAuthSetup)]
        [InlineData(false, false, false, ServerProviderType.Other, AccountWizardPage.ChooseKnownServer)]
        [InlineData(true, true, true, ServerProviderType.Gmail, AccountWizardPage.ChooseKnownServer)]
        public void TheWelcomePageLeadsToTheSetupThatTheAddressNeeds(bool manualSetup, bool isOAuth, bool isKnownServer, ServerProviderType provider, AccountWizardPage expected)
        {
            var context = new AccountWizardContext { ManualSetup = manualSetup, IsOAuth = isOAuth, IsKnownServer = isKnownServer, ServerProviderType = provider };

            Assert.Equal(expected, strategy.GetNextPage(AccountWizardPage.Welcome, context));
        }

        [Fact]
        public void AnUnknownServerAfterAutomaticSetupGoesToManualSetupAndBackAgain()
        {
            var context = new AccountWizardContext { IsKnownServer = false, ServerProviderType = ServerProviderType.Other };

            Assert.Equal(AccountWizardPage.ManualSetup, strategy.GetNextPage(AccountWizardPage.AutomaticSetup, context));
            Assert.Equal(AccountWizardPage.AutomaticSetup, strategy.GetPreviousPage(AccountWizardPage.ManualSetup, context));
            Assert.Equal(AccountWizardPage.Welcome, strategy.GetPreviousPage(AccountWizardPage.AutomaticSetup, context));
        }

        [Fact]
        public void AnExchangeServerPickedFromTheListGoesBackToTheList()
        {
            // What ChooseKnownServer leaves for an on-premises Exchange that the Welcome page did not detect.
            var context = new AccountWizardContext { IsServerManuallySelected = true, IsKnownServer = true, ServerProviderType = ServerProviderType.OnPremiseExchange };

            Assert.Equal(AccountWizardPage.ExchangeSetup, strategy.GetNextPage(AccountWizardPage.ChooseKnownServer, context));
            Assert.Equal(AccountWizardPage.ChooseKnownServer, strategy.GetPreviousPage(AccountWizardPage.ExchangeSetup, context));
        }

        [Fact]
        public void AnExplicitCalendarAccountKeepsTheWizardGoingAfterFinish()
        {
            var context = new AccountWizardContext { AddExplicitCalendarAccount = true };

            Assert.False(strategy.CanFinish(AccountWizardPage.Finish, context));
            Assert.Equal(AccountWizardPage.CalendarCredentials, strategy.GetNextPage(AccountWizardPage.Finish, context));
            Assert.Equal(AccountWizardPage.Finish, strategy.GetPreviousPage(AccountWizardPage.CalendarCredentials, context));

            context.AddExplicitCalendarAccount = false;
            Assert.True(strategy.CanFinish(AccountWizardPage.Finish, context));
            Assert.Equal(AccountWizardPage.None, strategy.GetNextPage(AccountWizardPage.Finish, context));
        }
    }
}
