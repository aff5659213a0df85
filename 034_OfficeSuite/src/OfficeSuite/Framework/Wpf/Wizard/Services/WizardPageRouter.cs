/*
 * Handles forward, back, finish and restart navigation. It asks a page strategy about the
 * controller's current page and context, then tells the controller where to move. Next completes
 * the wizard when the strategy says the current page can finish, and otherwise moves to the
 * strategy's next page.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;

namespace OfficeSuite.Framework.Wpf.Wizard.Services;

public class WizardPageRouter<TPage, TWizardContext> : IWizardPageRouter<TPage>
    where TPage : Enum
{
    private readonly IWizardController<TPage, TWizardContext> controller;
    private readonly IWizardPageStrategy<TPage, TWizardContext> pageStrategy;

    public WizardPageRouter(IWizardController<TPage, TWizardContext> controller,
        IWizardPageStrategy<TPage, TWizardContext> pageStrategy)
    {
        this.controller = controller ?? throw new ArgumentNullException(nameof(controller));
        this.pageStrategy = pageStrategy ?? throw new ArgumentNullException(nameof(pageStrategy));
    }

    public async Task<bool> Next()
    {
        // Stays false when the wizard is completed, so true means only that the wizard actually
        // moved to another page.
        var transitionedToPage = false;
        if (this.pageStrategy.CanFinish(this.controller.CurrentWizardPageType, this.controller.Context))
        {
            await this.controller.CompleteWizardAsync();
        }
        else
        {
            var nextPage = this.pageStrategy.GetNextPage(this.controller.CurrentWizardPageType, this.controller.Context);
            // The zero enum value marks a missing next page, so no navigable page may use zero as
            // its key.
            if (nextPage.Equals(default(TPage)))
            {
                throw new InvalidOperationException($"There was no assigned next page after page {this.controller.CurrentWizardPageType}");
            }

            transitionedToPage = await this.controller.TrySetNextPageAsync(nextPage);
        }

        return transitionedToPage;
    }

    public bool Previous()
    {
        var prevPageFound = false;

        var prevPage = this.pageStrategy.GetPreviousPage(this.controller.CurrentWizardPageType, this.controller.Context);
        // Back returns false, rather than throwing, when the strategy gives the zero value for the
        // previous page.
        if (!prevPage.Equals(default(TPage)))
        {
            prevPageFound = true;
            this.controller.SetPreviousPage(prevPage);
        }

        return prevPageFound;
    }

    public Task FinishAsync()
    {
        // Finishing is allowed only from the page the strategy reports as last.
        if (!this.pageStrategy.IsLastPage(this.controller.CurrentWizardPageType))
        {
            throw new InvalidOperationException($"Cannot finish wizard from page {this.controller.CurrentWizardPageType}");
        }

        return this.controller.FinishAsync();
    }

    public Task RestartWizard()
    {
        return this.controller.RestartWizardAsync();
    }
}
