using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Services;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    /// <summary>
    /// The account wizard window's close, as the window joins its view model: every close goes through the view
    /// model's confirmation, and the wizard's own close request comes back to the window as a close. Each close
    /// reports the wizard's completion once; only a wizard that reached its Finish page added an account.
    /// </summary>
    public class AccountWizardCloseTests
    {
        private sealed class Page(IWizardPageRouter<AccountWizardPage> router, AccountWizardContext context)
            : WizardPage<AccountWizardPage, AccountWizardContext>(router, context)
        {
            protected override Task LoadingOperationAsync(System.Func<Task> operation) => operation();

            protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context) => Task.FromResult(true);

            protected internal override Task PageShownAsync(AccountWizardContext context) => Task.CompletedTask;
        }

        // Its pages move through the wizard's own router and page strategy.
        private sealed class Pages : IWizardPageProvider<AccountWizardPage, AccountWizardContext>
        {
            public IWizardPageRouter<AccountWizardPage> Router { get; set; }

            public WizardPage<AccountWizardPage, AccountWizardContext> GetPage(AccountWizardPage page, AccountWizardContext context) => new Page(Router, context);

            public void ClearPageCache()
            {
            }
        }

        private sealed class Analytics : IAccountWizardAnalyticsService
        {
            public bool TrySendWizardCompletedAnalyticsEvent(AccountWizardContext context, AccountWizardPage currentPage, bool accountAdded) => true;
        }

        private static (AccountWizardMainViewModel Wizard, List<WizardCompletedEventArgs> Completions) Window()
        {
            var pages = new Pages();
            var wizard = new AccountWizardMainViewModel(new TestLogger(), pages, null, null, null, new Analytics());
            pages.Router = new WizardPageRouter<AccountWizardPage, AccountWizardContext>(wizard, new AccountWizardPageStrategy());
            var completions = new List<WizardCompletedEventArgs>();
            wizard.WizardCompleted += (sender, e) => completions.Add(e);
            wizard.CloseInteraction.Raised += (sender, args) =>
            {
                _ = wizard.ConfirmCloseDelegate();
                args.Callback(null);
            };
            Assert.NotNull(wizard.CurrentWizardPage);
            return (wizard, completions);
        }

        [Fact]
        public async Task Closing_the_wizard_before_its_finish_page_reports_one_completion_without_an_account()
        {
            var (wizard, completions) = Window();

            Assert.True(await wizard.ConfirmCloseDelegate());

            Assert.False(Assert.Single(completions).AccountAdded);
            Assert.False(wizard.GoToInbox);
        }

        [Fact]
        public async Task Completing_the_wizard_on_its_finish_page_closes_it_and_reports_one_added_account()
        {
            var (wizard, completions) = Window();
            Assert.True(await wizard.TrySetNextPageAsync(AccountWizardPage.Finish));

            await wizard.CompleteWizardAsync();

            Assert.True(Assert.Single(completions).AccountAdded);
            Assert.True(wizard.GoToInbox);
        }
    }
}
