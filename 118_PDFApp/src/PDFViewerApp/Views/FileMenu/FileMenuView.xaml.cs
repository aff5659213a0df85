/*
 * Code-behind for the file menu control. It builds its own FileMenuWindowViewModel from services
 * pulled out of the global CommonServiceLocator, binds it as DataContext, and forwards the view
 * model's close requests through its own FileMenuCloseRequested event. Callers drive it through
 * SelectFileMenu, FileMenuDeactivated and BackCommand, each of which delegates to that view model.
 * The service locator must already be configured when the control is constructed, since
 * CreateViewModel runs inside the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor;
using MiraLor.AutoUpdate;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.About;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.IconSet;
using MiraLor.NewFeatures;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Services;
using OfficeSuite.Localization;
using PDFCommon.Settings;
using PDFViewerApp.FileMenu;
using Prism.Events;

namespace PDFViewerApp.Views.FileMenu;

public partial class FileMenuView : UserControl
{
    /// <summary>
    /// Per instance, so each FileMenuView drives the view model it is bound to.
    /// </summary>
    private FileMenuWindowViewModel _fileMenuWindowViewModel;

    public FileMenuView()
    {
        // Created and bound before InitializeComponent, so the XAML bindings see the view model
        // from the start instead of a null DataContext.
        _fileMenuWindowViewModel = CreateViewModel();

        DataContext = _fileMenuWindowViewModel;
        // The subscription is not removed in this class, so the view model holds a reference back
        // to this view through it.
        _fileMenuWindowViewModel.CloseRequested += FileMenuCloseRequestedHandler;

        InitializeComponent();
    }

    private FileMenuWindowViewModel CreateViewModel()
    {
        string fourLetterLowercaseISOLanguageName = FourLetterLanguageProvider.Instance.Code;
        var whatIsNewSettings = new PdfWhatIsNew();
        var libsUsedProvider = new OfficeSuiteLibrariesUsedProvider();
        // Resolved as a factory delegate rather than an instance, so a beta channel view model is
        // produced only when FileMenuAboutViewModel invokes it.
        var prereleasesViewModel =
            CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<IBetaChannelViewModel>>();

        FileMenuAboutViewModel fileMenuAboutViewModel = new FileMenuAboutViewModel(
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IUpdateChannelStore>(),
            prereleasesViewModel,
            whatIsNewSettings,
            libsUsedProvider,
            fourLetterLowercaseISOLanguageName);

        IOfficeSuiteUrlBuilder builder =
          CommonServiceLocator.ServiceLocator.Current.GetInstance<IOfficeSuiteUrlBuilder>();
        IEventAggregator eventAggregator =
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>();
        IRecoveryFilesManager recoveryFilesManager =
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
        ProfileImages profileImages =
           CommonServiceLocator.ServiceLocator.Current.GetInstance<ProfileImages>();
        QuareFen.Core.Contracts.Interfaces.IDispatcher dispatcher =
          CommonServiceLocator.ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.IDispatcher>();
        ITelreZoIntegration telreZoIntegration =
          CommonServiceLocator.ServiceLocator.Current.GetInstance<ITelreZoIntegration>();

        var pdfViewerFileMenuItemsViewModelFactory = new PdfViewerFileMenuItemsFactory(
            fileMenuAboutViewModel,
            builder,
            eventAggregator,
            recoveryFilesManager,
            profileImages,
            dispatcher,
            telreZoIntegration);

        bool showAccountFileMenuItem = true;
        return new FileMenuWindowViewModel(pdfViewerFileMenuItemsViewModelFactory, showAccountFileMenuItem);
    }

    public event EventHandler FileMenuCloseRequested;

    /// <summary>
    /// Returns null when no view model is set, so a binding to it simply has no command.
    /// </summary>
    public ICommand BackCommand => _fileMenuWindowViewModel?.BackCommand;

    public void SelectFileMenu(
        string selectedMenu,
        bool disableBackCommand = false,
        IFileMenuItemParameters parameters = null)
    {
        if (_fileMenuWindowViewModel != null)
        {
            _fileMenuWindowViewModel.ActivateFileMenu(selectedMenu, disableBackCommand, parameters);
        }
    }

    public void FileMenuDeactivated()
    {
        _fileMenuWindowViewModel.OnFileMenuDeactivated();
    }

    private void FileMenuCloseRequestedHandler(object sender, EventArgs e)
    {
        // Re-raises with the original sender, so subscribers receive the view model, not this
        // view, as sender. The null-conditional call skips raising the event when nobody is
        // subscribed.
        FileMenuCloseRequested?.Invoke(sender, e);
    }
}
