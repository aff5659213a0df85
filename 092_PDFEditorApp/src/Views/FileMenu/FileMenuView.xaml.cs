/*
 * Builds the file menu's view model by resolving services from the global ServiceLocator,
 * combining them into an about-page view model and a menu item factory, and wrapping both in a
 * FileMenuWindowViewModel that becomes the view's DataContext. Callers steer the menu through
 * SelectFileMenu and FileMenuDeactivated, which forward to that view model. When the view model
 * raises CloseRequested, the view re-raises it as FileMenuCloseRequested, passing the view model's
 * sender and arguments through unchanged.
 */
using CommonServiceLocator;
using MiraLor;
using MiraLor.AutoUpdate;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.NewFeatures;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Services;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers.Translation;
using MSAppUtils=MiraLor.Utils;
using PDFEditorApp.Settings;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels.FileMenu;
using Prism.Events;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using PDFEditorApp.FileMenu;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia.FileTransfer;

namespace PDFEditorApp.Views.FileMenu;

public partial class FileMenuView 
{
    /// <summary>
    /// Per instance, so each FileMenuView drives the view model it is bound to.
    /// </summary>
    private FileMenuWindowViewModel _fileMenuWindowViewModel;

    /// <summary>
    /// Exposes the view model's back command so code that holds only the view can bind to it or
    /// invoke it.
    /// </summary>
    public ICommand BackCommand
    {
        get
        {
            // Null until this view's constructor has created the view model.
            return _fileMenuWindowViewModel?.BackCommand;
        }
    }

    public FileMenuView()
    {
        // The view model is created and assigned as DataContext before InitializeComponent, so
        // bindings declared in the XAML resolve against it as soon as the elements are built.
        _fileMenuWindowViewModel = CreateViewModel();

        DataContext = _fileMenuWindowViewModel;
        // The view model keeps a reference to this view, since the handler is never detached.
        _fileMenuWindowViewModel.CloseRequested += FileMenuCloseRequestedHandler;

        this.InitializeComponent();
    }

    private FileMenuWindowViewModel CreateViewModel()
    {
        // Read once here and passed as a plain string, so the about view model gets the language
        // code that is current when the view is constructed.
        string languageCode = OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code;

        // Every dependency comes from ServiceLocator.Current; if a requested service is not
        // registered, GetInstance throws and the view cannot be constructed.
        var aboutTagRequest = new PdfEditorWhatIsNew(ServiceLocator.Current.GetInstance<MiraLor.TagManager.Providers.AppLinks.IAppLinksConfigProvider>(), ServiceLocator.Current.GetInstance<IQuareFenWebUrls>());
        var librariesUsedProvider = new PdfExtraLibrariesUsedProvider();

        // A factory delegate is passed rather than an instance, so the about view model decides
        // when beta channel view models get created.
        var betaChannelViewModel = ServiceLocator.Current.GetInstance<Func<IBetaChannelViewModel>>();

        var fileMenuAboutViewModel = new FileMenuAboutViewModel(
            ServiceLocator.Current.GetInstance<IUpdateChannelStore>(),
            betaChannelViewModel,
            aboutTagRequest,
            librariesUsedProvider,
            languageCode,
            ServiceLocator.Current.GetInstance<MiraLor.AppMode.IApplicationModeViewModel>(), ServiceLocator.Current.GetInstance<MiraLor.AppMode.IApplicationMode>(),
            ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.INavigationAnalyticsTracker>(), ServiceLocator.Current.GetInstance<MiraLor.AutoUpdate.IPackageUpdateStatusProvider>(), new AboutFileMenuItemLabels());

        var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        var officeSuiteUrlBuilder = ServiceLocator.Current.GetInstance<IOfficeSuiteUrlBuilder>();
        var webCartManager = ServiceLocator.Current.GetInstance<IWebCartManager>();
        var recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();

        var profileImages = ServiceLocator.Current.GetInstance<ProfileImages>();
        var dispatcher = ServiceLocator.Current.GetInstance<IDispatcher>();

        var telreZoIntegration = ServiceLocator.Current.GetInstance<ITelreZoIntegration>();

        var tagManager = ServiceLocator.Current.GetInstance<ITranslationConfigProvider>();

        var httpFileTransfer = ServiceLocator.Current.GetInstance<IHttpFileTransfer>();
        var fileMenuItemsFactory = new PdfExtraFileMenuItemsFactory(
            fileMenuAboutViewModel,
            officeSuiteUrlBuilder,
            eventAggregator,
            recoveryFilesManager,
            webCartManager,
            profileImages,
            dispatcher,
            tagManager,
            httpFileTransfer,
            telreZoIntegration);

        return new FileMenuWindowViewModel(
            fileMenuItemsFactory, ServiceLocator.Current.GetInstance<MiraLor.AppMode.IApplicationModeViewModel>(), eventAggregator, true);
    }

    /// <summary>
    /// Subscribers see the view model, not this view, as the sender, because the relay passes the
    /// original sender on.
    /// </summary>
    public event EventHandler FileMenuCloseRequested;

    public void SelectFileMenu(string selectedMenu, bool disableBackCommand = false,
        IFileMenuItemParameters parameters = null)
    {
        // The null-conditional call makes this a no-op if no view model exists; disableBackCommand
        // and parameters are optional and forwarded unchanged.
        _fileMenuWindowViewModel?.ActivateFileMenu(selectedMenu, disableBackCommand, parameters);
    }

    public void FileMenuDeactivated()
    {
        _fileMenuWindowViewModel.OnFileMenuDeactivated();
    }

    /// <summary>
    /// Copying the delegate to a local first means a subscriber removed between the null check and
    /// the call cannot cause a null invocation.
    /// </summary>
    private void FileMenuCloseRequestedHandler(object sender, EventArgs e)
    {
        var handler = FileMenuCloseRequested;
        if( handler != null)
        {
            handler(sender, e);
        }
    }
}
