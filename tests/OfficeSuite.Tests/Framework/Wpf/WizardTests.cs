using System;
using System.Threading.Tasks;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using Xunit;

namespace OfficeSuite.Tests.Framework.Wpf
{
    public class WizardTests
    {
        public enum Page { None, Welcome, Server, Done }

        public class Context
        {
            public bool SkipServer { get; set; }
        }

        // The wizard's order: Welcome, Server (unless skipped), Done; finishing is allowed on Done.
        private class Strategy : IWizardPageStrategy<Page, Context>
        {
            public Page GetNextPage(Page current, Context context) =>
                current == Page.Welcome ? (context.SkipServer ? Page.Done : Page.Server) : current == Page.Server ? Page.Done : Page.None;
            public Page GetPreviousPage(Page current, Context context) =>
                current == Page.Done ? Page.Server : current == Page.Server ? Page.Welcome : Page.None;
            public bool CanFinish(Page current, Context context) => current == Page.Done;
            public bool IsLastPage(Page current) => current == Page.Done;
        }

        private class Controller : IWizardController<Page, Context>
        {
            public Page CurrentWizardPageType { get; set; } = Page.Welcome;
            public Context Context { get; } = new Context();
            public bool Completed { get; private set; }
            public Task<bool> TrySetNextPageAsync(Page page)
            {
                CurrentWizardPageType = page;
                return Task.FromResult(true);
            }
            public void SetPreviousPage(Page page) => CurrentWizardPageType = page;
            public Task FinishAsync() => Task.CompletedTask;
            public Task CompleteWizardAsync()
            {
                Completed = true;
                return Task.CompletedTask;
            }
            public Task RestartWizardAsync() => Task.CompletedTask;
        }

        private class Router : IWizardPageRouter<Page>
        {
            public int NextCalls { get; private set; }
            public Task<bool> Next()
            {
                NextCalls++;
                return Task.FromResult(true);
            }
            public bool Previous() => true;
            public Task FinishAsync() => Task.CompletedTask;
            public Task RestartWizard() => Task.CompletedTask;
        }

        // A page with one required field, Name.
        private class NamePage : WizardPage<Page, Context>
        {
            private string name;

            public NamePage(IWizardPageRouter<Page> router, Context context)
                : base(router, context)
            {
                RunValidation = false;
                ValidationRules[nameof(Name)] = value => string.IsNullOrEmpty((string)value)
                    ? new[] { new System.ComponentModel.DataAnnotations.ValidationResult("Enter a name") }
                    : new System.ComponentModel.DataAnnotations.ValidationResult[0];
            }

            public string Name
            {
                get => name;
                set => ValidateAndSet(ref name, value);
            }

            public Task GoNext() => Next();

            protected override Task LoadingOperationAsync(Func<Task> operation) => operation();

            protected override Task<bool> OnTransitioningToNextPageAsync(Context context) => Task.FromResult(true);

            protected internal override Task PageShownAsync(Context context) => Task.CompletedTask;
        }

        [Fact]
        public async Task NextFollowsTheStrategyThroughTheContext()
        {
            var controller = new Controller { Context = { SkipServer = true } };
            var router = new WizardPageRouter<Page, Context>(controller, new Strategy());

            Assert.True(await router.Next());

            Assert.Equal(Page.Done, controller.CurrentWizardPageType);
        }

        [Fact]
        public async Task NextOnTheFinishablePageCompletesTheWizardWithoutMoving()
        {
            var controller = new Controller { CurrentWizardPageType = Page.Done };
            var router = new WizardPageRouter<Page, Context>(controller, new Strategy());

            Assert.False(await router.Next());

            Assert.True(controller.Completed);
            Assert.Equal(Page.Done, controller.CurrentWizardPageType);
        }

        [Fact]
        public async Task NextWithoutANextPageThrows()
        {
            var controller = new Controller { CurrentWizardPageType = Page.None };
            var router = new WizardPageRouter<Page, Context>(controller, new Strategy());

            await Assert.ThrowsAsync<InvalidOperationException>(() => router.Next());
        }

        [Fact]
        public void BackGoesToThePreviousPageButNotBeforeTheFirst()
        {
            var controller = new Controller { CurrentWizardPageType = Page.Server };
            var router = new WizardPageRouter<Page, Context>(controller, new Strategy());

            Assert.True(router.Previous());
            Assert.Equal(Page.Welcome, controller.CurrentWizardPageType);
            Assert.False(router.Previous());
            Assert.Equal(Page.Welcome, controller.CurrentWizardPageType);
        }

        [Fact]
        public async Task FinishingBeforeTheLastPageThrows()
        {
            var router = new WizardPageRouter<Page, Context>(new Controller(), new Strategy());

            await Assert.ThrowsAsync<InvalidOperationException>(() => router.FinishAsync());
        }

        [Fact]
        public async Task PageMovesOnOnlyOnceItsFieldsAreValid()
        {
            var router = new Router();
            var page = new NamePage(router, new Context());

            await page.GoNext();
            Assert.True(page.HasErrors);
            Assert.Equal(new[] { "Enter a name" }, page.GetErrors(nameof(NamePage.Name)));
            Assert.Equal(0, router.NextCalls);

            page.Name = "Ann";
            await page.GoNext();
            Assert.False(page.HasErrors);
            Assert.Equal(1, router.NextCalls);
        }
    }
}
