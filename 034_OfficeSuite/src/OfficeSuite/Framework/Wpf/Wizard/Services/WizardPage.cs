/*
 * Base class for a wizard page view model that navigates through an IWizardPageRouter and shares a
 * wizard context object. Next validates the page, then asks the subclass whether to proceed while
 * IsLoading is set, then calls the router. Transition and page-shown calls from the controller go
 * through internal wrappers that set IsLoading and invoke the subclass hooks.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Framework.Wpf.Wizard.Services;

public abstract class WizardPage<TPage, TWizardContext> : ValidatableBase
    where TPage : Enum
{
    private readonly IWizardPageRouter<TPage> router;
    private readonly TWizardContext context;

    private bool isLoading;

    protected WizardPage(IWizardPageRouter<TPage> router, TWizardContext context)
    {
        this.router = router ?? throw new ArgumentNullException(nameof(router));
        this.context = context;
    }

    public bool IsLoading
    {
        get => this.isLoading;
        set => this.SetProperty(ref this.isLoading, value);
    }

    /// <summary>
    /// Sets IsLoading for the length of the operation and clears it in finally, so an exception
    /// still resets the flag before propagating to the caller.
    /// </summary>
    protected async Task<T> LoadingOperationAsync<T>(Func<Task<T>> operation)
    {
        var result = default(T);
        this.IsLoading = true;
        try
        {
            result = await operation();
        }
        finally
        {
            this.IsLoading = false;
        }

        return result;
    }
            
    protected abstract Task LoadingOperationAsync(Func<Task> operation);

    internal Task<bool> TryTransitionToPageInternalAsync(TPage next)
    {
        // OnTransitionedToNextPage runs only when TryTransitionToPageAsync returns true, and it
        // runs inside the loading scope.
        return this.LoadingOperationAsync(async () =>
        {
            var shouldTransition = await this.TryTransitionToPageAsync(this.context, next);
            if (shouldTransition)
            {
                this.OnTransitionedToNextPage(this.context);
            }

            return shouldTransition;
        });
    }

    /// <summary>
    /// By default every requested transition is accepted.
    /// </summary>
    protected virtual Task<bool> TryTransitionToPageAsync(TWizardContext context, TPage next)
    {
        return Task.FromResult(true);
    }

    protected abstract Task<bool> OnTransitioningToNextPageAsync(TWizardContext context);

    protected virtual async Task Next()
    {
        // HasErrors is read after RunValidation is set; when it is true, the page neither asks the
        // subclass nor navigates.
        this.RunValidation = true;
        if (!this.HasErrors)
        {
            var shouldTransition = await this.LoadingOperationAsync(() => this.OnTransitioningToNextPageAsync(this.context));
            // Router navigation runs after the loading scope has ended and IsLoading is cleared.
            if (shouldTransition)
            {
                await this.router.Next();
            }
        }
    }

    protected Task FinishAsync()
    {
        return this.router.FinishAsync();
    }

    protected Task RestartWizard()
    {
        return this.router.RestartWizard();
    }

    protected virtual bool Back()
    {
        return this.router.Previous();
    }

    protected virtual void OnTransitionedToNextPage(TWizardContext context)
    {
    }
            
    protected internal virtual void OnTransitioningToPreviousPage(TWizardContext context)
    {
    }

    protected internal virtual void OnTransitioningBackToThisPage(TWizardContext context)
    {
    }

    protected internal abstract Task PageShownAsync(TWizardContext context);

    internal Task PageShownAsyncInternal(TWizardContext context)
    {
        return this.LoadingOperationAsync(() => this.PageShownAsync(context));
    }
}
