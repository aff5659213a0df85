/*
 * Acts as the wizard controller: it holds the current page and its enum key, builds the context
 * with its parameterless constructor, and gets pages from a page provider. Forward moves ask the
 * current page to approve the transition, then switch pages and run the new page's page-shown
 * logic. Back moves run leave and return hooks around the switch. The first page is created lazily
 * when CurrentWizardPage is first read.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using Prism.Mvvm;

namespace OfficeSuite.Framework.Wpf.Wizard.ViewModels;

public abstract class MainWizardViewModel<TPage, TWizardContext> : BindableBase, IWizardController<TPage, TWizardContext>
    where TPage : Enum
    where TWizardContext : new()
{
    protected readonly ILogger logger;
    protected readonly IWizardPageProvider<TPage, TWizardContext> pageSource;
    protected readonly TPage firstPage;
    private WizardPage<TPage, TWizardContext> currentWizardPage;

    public TWizardContext Context { get; protected set; } = new();

    protected MainWizardViewModel(ILogger logger, IWizardPageProvider<TPage, TWizardContext> pageSource,
        TPage firstPage)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.pageSource = pageSource ?? throw new ArgumentNullException(nameof(pageSource));

        this.firstPage = firstPage;
    }

    public WizardPage<TPage, TWizardContext> CurrentWizardPage
    {
        get
        {
            // On the first read, or the first read after ResetCurrentPage, the first page is
            // loaded and its page-shown work is started without awaiting, with the task passed to
            // Forget along with the logger.
            if (this.currentWizardPage == null)
            {
                this.currentWizardPage = this.pageSource.GetPage(this.firstPage, this.Context);
                this.CurrentWizardPageType = this.firstPage;

                this.CurrentWizardPage.PageShownAsyncInternal(this.Context).Forget(this.logger);
            }

            return this.currentWizardPage;
        }
        protected set => this.SetProperty(ref this.currentWizardPage, value);
    }

    protected void ResetCurrentPage()
    {
        // Clears the field without change notification, so the next CurrentWizardPage read reloads
        // the first page.
        this.currentWizardPage = null;
    }

    public TPage CurrentWizardPageType { get; private set; }

    protected Task SetNextPage(TPage page)
    {
        this.CurrentWizardPage = this.pageSource.GetPage(page, this.Context);
        this.CurrentWizardPageType = page;

        return this.CurrentWizardPage.PageShownAsyncInternal(this.Context);
    }

    public void SetPreviousPage(TPage page)
    {
        // The outgoing page's hook runs before the switch and the incoming page's hook runs after
        // it.
        this.CurrentWizardPage.OnTransitioningToPreviousPage(this.Context);
        this.CurrentWizardPage = this.pageSource.GetPage(page, this.Context);
        this.CurrentWizardPage.OnTransitioningBackToThisPage(this.Context);
        this.CurrentWizardPageType = page;
    }

    public async Task<bool> TrySetNextPageAsync(TPage page)
    {
        var transitionedToPage = false;
        try
        {
            transitionedToPage = await this.CurrentWizardPage.TryTransitionToPageInternalAsync(page);
        }
        catch (Exception ex)
        {
            this.logger.LogError($"An exception occurred when attempting to transition from {this.CurrentWizardPageType} to {page}:", ex);
        }

        if (transitionedToPage)
        {
            await this.SetNextPage(page);
        }

        return transitionedToPage;
    }

    public abstract Task CompleteWizardAsync();
    public abstract Task RestartWizardAsync();

    public virtual Task FinishAsync()
    {
        return Task.CompletedTask;
    }
}
