/*
 * Drives the file menu window. The constructor builds the menu items from a factory in its
 * arranged order, indexes them by Id, and wires trial-availability changes and the
 * CloseFileMenuEvent. Callers open the menu through ActivateFileMenu, which previews and then
 * either selects or directly runs the requested item, and tells every item that the menu is
 * active. OnFileMenuShown and OnFileMenuHidden pair up to run the selected item's activate and
 * deactivate commands and to hook or unhook CommandManager.RequerySuggested, which refreshes each
 * item's availability while the menu is visible. Every close path, including Back, the close event
 * and RunAppCommand, ends by raising CloseRequested for the host to act on.
 */
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.PubSubEvents;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace MiraLor
{
    public class FileMenuWindowViewModel : ViewModelBase, IFileMenu, IDisposable
    {
        #region Fields

        /// <summary>
        /// Token from the CloseFileMenuEvent subscription made in the constructor, which routes
        /// each published event to Close.
        /// </summary>
        private readonly SubscriptionToken closeSubscription;

        /// <summary>
        /// Both services are resolved from the service locator rather than passed in, so the
        /// locator must be set up before construction.
        /// </summary>
        private ITrialAvailability trialAvailability;
        private IUpgrader upgrader;

        private IFileMenuItem selectedMenuItem;

        /// <summary>
        /// While true, CanExecuteBack returns false; OnFileMenuDeactivated resets it to false.
        /// </summary>
        private bool isBackCommandDisabled;

        /// <summary>
        /// True from construction until the first OnFileMenuDeactivated call, after which it stays
        /// false.
        /// </summary>
        private bool firstOpen;
        private bool disposed;

        #endregion


        #region Constructor

        /// <summary>
        /// Constructor of this ViewModel.
        /// </summary>
        public FileMenuWindowViewModel(IFileMenuItemsFactory fileMenuItemsFactory, IApplicationModeViewModel applicationMode
            , IEventAggregator messenger, bool subscribeForCommandManager = true)
        {
            ApplicationMode = applicationMode;
            SubscribeForCommandManager = subscribeForCommandManager;

            trialAvailability = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrialAvailability>();
            upgrader = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IUpgrader>();

            // Throws if any arranged Id has no factory, so construction fails rather than yielding
            // a partial menu.
            FileMenuItems = InitFileMenuItems(fileMenuItemsFactory);
            // ToDictionary throws on a repeated key, so every item Id must be unique.
            FileMenuItemsMap = FileMenuItems.ToDictionary(item => item.Id, item => item);

            // ObservesProperty raises CanExecuteChanged whenever IsBackCommandDisabled changes, so
            // bound controls re-query CanExecuteBack without relying on CommandManager.
            BackCommand = new DelegateCommand(Back, CanExecuteBack).ObservesProperty(() => IsBackCommandDisabled);

            // Detached again in Dispose.
            trialAvailability.TrialAvailabilityChanged += TrialAvailability_TrialAvailabilityChanged;

            closeSubscription = messenger.GetEvent<CloseFileMenuEvent>().Subscribe(Close);

            FirstOpen = true;
        }

        /// <summary>
        /// The common file menu (CommonFileMenuItemsFactory) on the services of the program's
        /// container, with the given About page: the New page lists the templates that the program's
        /// registered loader finds in the UI language (the language given) and the registered external provider's (104's
        /// IQuickInvoicePromoProvider), and the Home page the files of the registered extensions that others share with the user.
        /// </summary>
        public FileMenuWindowViewModel(string language, FileMenuAboutViewModel aboutViewModel)
            : this(CreateCommonFileMenuItemsFactory(aboutViewModel),
                global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IApplicationModeViewModel>(),
                global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>())
        {
        }

        /// <summary>
        /// Static because it is called in the constructor-chaining argument list, where no instance
        /// members are reachable; every dependency is resolved from the locator at call time.
        /// </summary>
        private static CommonFileMenuItemsFactory CreateCommonFileMenuItemsFactory(FileMenuAboutViewModel aboutViewModel)
        {
            global::CommonServiceLocator.IServiceLocator locator = global::CommonServiceLocator.ServiceLocator.Current;
            var navigationAnalyticsTracker = locator.GetInstance<Utils.Analytics.INavigationAnalyticsTracker>();
            return new CommonFileMenuItemsFactory(aboutViewModel, locator.GetInstance<OfficeSuiteUrl.IOfficeSuiteUrlBuilder>(), locator.GetInstance<IEventAggregator>(),
                locator.GetInstance<IRecoveryFilesManager>(), locator.GetInstance<IApplicationModeViewModel>(), locator.GetInstance<IApplicationMode>(),
                locator.GetInstance<Controls.FileMenuWindow.FileNew.IPaidTemplates>(), locator.GetInstance<Services.ProfileImages>(),
                locator.GetInstance<global::OfficeSuite.Settings.ISharedSettingsRepository>(), global::QuareFen.Windows.DeploymentTypeDetector.DeploymentType,
                locator.GetInstance<global::QuareFen.Core.Contracts.Interfaces.IDispatcher>(), locator.GetInstance<Cloud.ITelreZoIntegration>(),
                locator.GetInstance<Cloud.ITelreZoLocations>(), locator.GetInstance<global::QuareFen.BrivoVia.IBrivoViaService>(),
                locator.GetInstance<Controls.FileMenuWindow.FileNew.ITemplatesLoader>(), locator.GetInstance<QuickInvoice.IQuickInvoicePromoProvider>(),
                locator.GetInstance<global::QuareFen.Windows.Packages.IResourcePackagesService>(),
                locator.GetInstance<FileOpening.ISupportedExtensions>(),
                locator.GetInstance<Controls.Dialogs.GoPremium.FunctionalitySupport.IFunctionalitySupport>(), navigationAnalyticsTracker,
                locator.GetInstance<global::QuareFen.Core.Contracts.Interfaces.ILogger>());
        }

        #endregion

        #region Destructor - Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeat calls into no-ops, and the finalizer path (disposing
        /// false) only sets that flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) { return; }

            if (disposing)
            {
                trialAvailability.TrialAvailabilityChanged -= TrialAvailability_TrialAvailabilityChanged;
                UnsubscribeFromCommandManager();

                // The New item's view model is disposed explicitly first; any item that itself
                // implements IDisposable is then disposed in the loop below.
                FileMenuItems.OfType<NewFileMenuItem>().FirstOrDefault()?.FileMenuNewFileVM.Dispose();

                var disposableItems = FileMenuItems.OfType<IDisposable>();
                foreach (var item in disposableItems)
                {
                    item.Dispose();
                }
            }

            disposed = true;
        }
        #endregion

        #region Events & Event handlers

        public event EventHandler CloseRequested;

        /// <summary>
        /// Both properties are raised because UpgradeDisplayText is derived from IsTrialAvailable.
        /// </summary>
        private void TrialAvailability_TrialAvailabilityChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(IsTrialAvailable));
            NotifyPropertyChanged(nameof(UpgradeDisplayText));
        }

        #endregion Events & Event handlers

        #region Properties

        public IEnumerable<IFileMenuItem> FileMenuItems { get; }

        public IFileMenuItem SelectedMenuItem
        {
            get { return selectedMenuItem; }
            set { SetProperty(ref selectedMenuItem, value); }
        }

        public bool FirstOpen
        {
            get { return firstOpen; }
            private set { SetProperty(ref firstOpen, value); }
        }

        public ImageSource ApplicationIcon
        {
            // The icon is loaded again on every read of this getter.
            get { return QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.LoadImageWithExtension(EldaNix.ApplicationIconName); }
        }

        /// <summary>
        /// Null when the arranged items contain no PrintFileMenuItem.
        /// </summary>
        public FileMenuPrintViewModel FileMenuPrint => FileMenuItems.OfType<PrintFileMenuItem>().FirstOrDefault()?.FileMenuPrintVM;

        public bool IsTrialAvailable => trialAvailability.IsTrialAvailable;

        /// <summary>
        /// For example, while a trial is available the button reads "Start Trial"; once the
        /// availability event reports otherwise, it reads "Upgrade".
        /// </summary>
        public string UpgradeDisplayText => IsTrialAvailable ? "Start Trial" : "Upgrade";

        public ICommand UpgradeCommand => upgrader.GoPremiumCommand;

        public ICommand BackCommand { get; }

        /// <summary>
        /// Id lookup used by ActivateFileMenu; built once from FileMenuItems in the constructor.
        /// </summary>
        protected Dictionary<string, IFileMenuItem> FileMenuItemsMap { get; }

        public IApplicationModeViewModel ApplicationMode { get; }

        /// <summary>
        /// When false, RequerySuggested is never hooked, so items are not refreshed by
        /// CommandManager_RequerySuggested.
        /// </summary>
        protected bool SubscribeForCommandManager { get; }

        private bool IsBackCommandDisabled
        {
            get { return isBackCommandDisabled; }
            set { SetProperty(ref isBackCommandDisabled, value); }
        }

        #endregion Properties

        #region Methods

        public void ActivateFileMenu(string menuItem, IFileMenuItemParameters parametrs = null)
        {
            // Leaves the back command enabled.
            ActivateFileMenu(menuItem, false, parametrs);
        }

        public void ActivateFileMenu(string menuItem, bool disableBackCommand, IFileMenuItemParameters parameters = null)
        {
            // Set before the lookup, so it applies even when menuItem is null or unknown.
            IsBackCommandDisabled = disableBackCommand;

            // A null or unknown Id skips selection, but all items are still notified and the
            // requery hook is still set below.
            if (menuItem != null && FileMenuItemsMap.TryGetValue(menuItem, out IFileMenuItem item))
            {
                // the major difference with OnFileMenuShown() bellow and the other logic in here is that
                // some activations needed the parameters and the activation implementations are not public
                // so we need to activate it before we set SelectedMenuItem
                item.PreviewActivate(parameters);

                // A non-selectable item runs its ActivateCommand instead of becoming selected, so
                // SelectedMenuItem keeps its previous value.
                if (!item.IsSelectable)
                {
                    item.ActivateCommand.Execute(null);
                }
                else
                {
                    SelectedMenuItem = item;
                }
            }

            // Each item is cast to FileMenuItem here, so every item the factory yields must derive
            // from it or the loop throws InvalidCastException.
            foreach (FileMenuItem tab in FileMenuItems)
            {
                tab.FileMenuActivated();
            }

            SubscribeForCommandManagerIfNeeded();
        }

        public void Close()
        {
            CloseCore();
        }

        /// <summary>
        /// Order matters: OnFileMenuHidden must run while SelectedMenuItem is still set so its
        /// DeactivateCommand executes; only then is the selection cleared.
        /// </summary>
        public void OnFileMenuDeactivated()
        {
            // we can safely reset all of this properties as some of them need to be set before
            // activation and this is called after "FileMenuWindow closed"
            FirstOpen = false;
            IsBackCommandDisabled = false;

            OnFileMenuHidden();
            SelectedMenuItem = null;
        }

        public void OnFileMenuHidden()
        {
            UnsubscribeFromCommandManager();
            // With no selection, or no DeactivateCommand, nothing runs.
            SelectedMenuItem?.DeactivateCommand?.Execute(null);

            foreach (IFileMenuItem tab in FileMenuItems)
            {
                tab.FileMenuDeactivated();
            }
        }

        /// <summary>
        /// Counterpart of OnFileMenuHidden: it re-runs the selected item's ActivateCommand and
        /// hooks RequerySuggested again.
        /// </summary>
        public void OnFileMenuShown()
        {
            SelectedMenuItem?.ActivateCommand?.Execute(null);

            foreach (IFileMenuItem tab in FileMenuItems)
            {
                tab.FileMenuActivated();
            }

            SubscribeForCommandManagerIfNeeded();
        }

        /// <summary>
        /// The menu is closed first; the command is then queued on the dispatcher, so it runs after
        /// the current work rather than inside this call.
        /// </summary>
        public void RunAppCommand(RoutedCommand command, object parameter = null)
        {
            CloseCore();

            EldaNix.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The main window is the command target, so the routed command travels from there
                // and not from the file menu.
                command.Execute(parameter, EldaNix.Current.MainWindow);
            }));
        }

        /// <summary>
        /// Virtual so a derived view model can react to, or replace, the close request.
        /// </summary>
        protected virtual void OnCloseRequested()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void CloseCore()
        {
            OnCloseRequested();
        }

        /// <summary>
        /// Back does nothing beyond closing the menu; CanExecuteBack alone decides whether it is
        /// allowed.
        /// </summary>
        private void Back()
        {
            CloseCore();
        }

        private bool CanExecuteBack()
        {
            return !IsBackCommandDisabled;
        }

        /// <summary>
        /// Example: if Arrange yields "New" and "Open" but Get only maps "New", this throws "No
        /// factory found for 'Open'." Otherwise each factory is invoked once, in arranged order.
        /// </summary>
        private List<IFileMenuItem> InitFileMenuItems(IFileMenuItemsFactory fileMenuItemsFactory)
        {
            var arrangedItems = fileMenuItemsFactory.Arrange();
            var itemsFactory = fileMenuItemsFactory.Get(this);

            // The query is deferred and is evaluated by Any and then again by First.
            var missingItems = arrangedItems.Where(item => !itemsFactory.ContainsKey(item));
            if (missingItems.Any())
            {
                var firstMissingItem = missingItems.First();
                throw new Exception($"No factory found for '{firstMissingItem}'.");
            }

            var menuItems = arrangedItems.Select(item => itemsFactory[item]());
            // ToList runs the factories once; without it, every enumeration of FileMenuItems would
            // create new item instances.
            return menuItems.ToList();
        }

        private void SubscribeForCommandManagerIfNeeded()
        {
            if (SubscribeForCommandManager)
            {
                // Removing before adding keeps exactly one subscription, even though
                // ActivateFileMenu and OnFileMenuShown can both call this; removing an absent
                // handler does nothing.
                CommandManager.RequerySuggested -= CommandManager_RequerySuggested;
                CommandManager.RequerySuggested += CommandManager_RequerySuggested;
            }
        }

        private void UnsubscribeFromCommandManager()
        {
            if (SubscribeForCommandManager)
            {
                CommandManager.RequerySuggested -= CommandManager_RequerySuggested;
            }
        }

        /// <summary>
        /// RequerySuggested can fire often, and every item re-evaluates its availability each time;
        /// the same FileMenuItem cast applies as in ActivateFileMenu.
        /// </summary>
        private void CommandManager_RequerySuggested(object sender, EventArgs e)
        {
            foreach (FileMenuItem item in FileMenuItems)
            {
                item.RefreshAvailability();
            }
        }
        #endregion Methods

    }
}
