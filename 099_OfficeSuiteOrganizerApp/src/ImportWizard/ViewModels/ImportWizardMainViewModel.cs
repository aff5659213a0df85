/*
 * Runs the import wizard on the shared wizard base, starting at the choose-source page, and
 * coordinates closing with its window. CompleteWizardAsync asks the window to close, raises
 * WizardCompleted and copies the context's results into its own properties. When the window is
 * closed any other way, OnClosing tears down the current page and raises WizardCompleted itself.
 * The forceClose flag tells the two paths apart so completion is signalled once per close.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.ViewModels;
using OfficeSuite.Organizer.App.ImportWizard.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels;

public class ImportWizardMainViewModel : MainWizardViewModel<ImportWizardPage, ImportWizardContext>, ICloseNotifiable, IClosableViewModel
{
    /// <summary>
    /// Set by CompleteWizardAsync just before it raises the close request and cleared by OnClosing
    /// after use, so a later user-initiated close reports completion again.
    /// </summary>
    private bool forceClose;

    public event EventHandler<ImportWizardCompletedEventArgs> WizardCompleted;
    public AccountItem ImportFolder { get; private set; }

    public ImportType ImportType { get; private set; }
    public MainLayoutType? RedirectLayoutType { get; private set; }

    public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

    public ImportWizardMainViewModel(
        ILogger logger,
        IWizardPageProvider<ImportWizardPage, ImportWizardContext> pageSource
        )
        : base(logger, pageSource, ImportWizardPage.ChooseImportSource)
    { 
    }

    private void OnWizardCompleted()
    {
        WizardCompleted?.Invoke(this, new ImportWizardCompletedEventArgs());
    }

    public void OnClosing(WindowClosingEventArgs eventArgs)
    {
        try
        {
            OnClosingAsync(eventArgs, forceClose).Forget(logger);
        }
        finally
        {
            forceClose = false;
        }
    }

    public Task OnClosingAsync(WindowClosingEventArgs eventArgs, bool forceClose)
    {
        pageSource.ClearPageCache();

        if (CurrentWizardPage is ICloseNotifiable closeNotifiable)
        {
            closeNotifiable.OnClosing(eventArgs);
        }

        ResetCurrentPage();

        // A forced close comes from CompleteWizardAsync, which raises WizardCompleted on its own.
        if (!forceClose)
        {
            OnWizardCompleted();
        }

        return Task.CompletedTask;
    }

    public override Task FinishAsync() => Task.CompletedTask;

    public override async Task CompleteWizardAsync()
    {
        forceClose = true;
        await CloseInteraction.RaiseAsync();
        OnWizardCompleted();

        // Results are copied before the context is replaced, because the fresh context holds only
        // defaults.
        ImportFolder = Context.ImportFolder;
        ImportType = Context.ImportType;
        RedirectLayoutType = Context.RedirectLayoutType;
        Context = new ImportWizardContext();
        ResetCurrentPage();
    }

    public override async Task RestartWizardAsync()
    {
        pageSource.ClearPageCache();
        ImportFolder = null;
        ImportType = ImportType.None;
        RedirectLayoutType = null;
        Context = new ImportWizardContext();

        await SetNextPage(firstPage);
    }
}
