/*
 * Abstract base for the shell's main view model. It stores the dispatcher, application and logger
 * for derived classes and exposes the status bar, ribbon, activities and progress view models it
 * is given. It also exposes interaction requests that the view answers with compose, settings and
 * certificate confirmation dialogs. Its subscriptions collection is disposed through Cleanup once
 * the application raises ShutdownStarting. Derived classes supply folder navigation and may
 * override the new item, new folder and print behaviour.
 */
using System;
using System.Windows;
using System.Windows.Input;
using QuareFen;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Actions.Interactions;
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels.Base;

public abstract class ShellViewModelBase : BindableBase
{
    protected readonly IDispatcher dispatcher;
    protected readonly CompositeDisposable subscriptions = new();
    protected readonly ILogger logger;
    protected readonly IApplication application;

    public ShowComposeEmailWindowInteraction ShowComposeEmailWindowInteraction { get; } = new();

    /// <summary>
    /// Request Open Application Settings window.
    /// </summary>
    public InteractionRequest<OpenApplicationSettingsNotification> OpenApplicationSettingsInteraction { get; } = new();

    public InteractionRequest<QuareFen.Wpf.InteractionRequest.Notification, QuareFen.Wpf.Dialogs.CheckboxMessageBoxDialogResult> ConfirmationCertificateInteraction { get; } =
        new();

    public ShellViewModelBase(
        IDispatcher dispatcher,
        IApplication application,
        ILogger logger,
        StatusBarViewModelBase statusBarViewModel,
        RibbonBarViewModelBase ribbonBarViewModelBase,
        ActivitiesViewModel activitiesViewModel,
        ShowProgressInteractionRequest showProgressInteractionRequest)
    {
        this.dispatcher = dispatcher;
        this.application = application;
        this.logger = logger;

        StatusBarViewModel = statusBarViewModel;
        RibbonBarViewModelBase = ribbonBarViewModelBase;
        ActivitiesViewModel = activitiesViewModel;
        ShowProgressInteractionRequest = showProgressInteractionRequest;

        // A weak event subscription, so the application object does not keep this view model
        // alive; at shutdown Cleanup runs and releases everything added to subscriptions.
        WeakEventManager<IApplication, EventArgs>.AddHandler(application, nameof(IApplication.ShutdownStarting), (_, _) => this.Cleanup());

        // Prism re-queries OnCanPrint only when RaiseCanExecuteChanged is called on PrintCommand,
        // so a derived class whose print condition changes has to raise it.
        this.PrintCommand = new DelegateCommand(this.OnPrint, this.OnCanPrint);
    }

    public ShowProgressInteractionRequest ShowProgressInteractionRequest { get; }

    /// <summary>
    /// Overrides should call this base method, or the subscriptions collection is never disposed.
    /// </summary>
    public virtual void Cleanup()
    {
        this.subscriptions.Dispose();
    }

    public StatusBarViewModelBase StatusBarViewModel { get; set; }

    public RibbonBarViewModelBase RibbonBarViewModelBase { get; set; }

    public ActivitiesViewModel ActivitiesViewModel { get; }

    public virtual ICommand NewItemCommand { get; }

    public virtual ICommand NewFolderCommand { get; }

    /// <summary>
    /// Derived shells navigate to the folder with this id in the given account.
    /// </summary>
    public abstract void OpenFolder(Account account, ulong folderId);

    public DelegateCommand PrintCommand { get; private set; }

    /// <summary>
    /// Printing is enabled by default and OnPrint does nothing, so the command has no effect until
    /// a derived class overrides OnPrint.
    /// </summary>
    protected virtual bool OnCanPrint() => true;

    protected virtual void OnPrint()
    {
    }
}
