/*
 * Code-behind for the file menu view. The constructor builds a FileMenuWindowViewModel from
 * services resolved through the global service locator, sets it as DataContext and subscribes to
 * its CloseRequested, all before the markup is loaded by InitializeComponent. After that, the view
 * forwards SelectFileMenu, FileMenuDeactivated and BackCommand to that view model, and re-raises
 * the view model's close request as FileMenuCloseRequested.
 */
using System;
using System.Windows.Input;
using OfficeSuite.Localization;
using PDFCommon.Settings;
using MiraLor;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.About;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.NewFeatures;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Services;
using CommonServiceLocator;

namespace PDFViewerApp.Views.FileMenu
{
  public partial class FileMenuView
  {
    /// <summary>
    /// Per instance, so each FileMenuView drives the view model it is bound to.
    /// </summary>
    private FileMenuWindowViewModel _fileMenuWindowViewModel;

    public FileMenuView()
    {
      _fileMenuWindowViewModel = CreateViewModel();
      DataContext = _fileMenuWindowViewModel;
      _fileMenuWindowViewModel.CloseRequested += FileMenuCloseRequestedHandler;
      InitializeComponent();
    }

    /// <summary>
    /// Resolves every service through ServiceLocator.Current, so the locator must be configured
    /// before any FileMenuView is constructed. The language code is read once here and passed as a
    /// string into the about view model.
    /// </summary>
    private FileMenuWindowViewModel CreateViewModel()
    {
      string fourLetterISOLanguageName = FourLetterLanguageProvider.Instance.Code;
      var whatIsNewFeatures = ServiceLocator.Current.GetInstance<WhatIsNewFeatures>();
      var libraryUsed = new OfficeSuiteLibrariesUsedProvider();
      // Resolved as a factory delegate, so the about view model receives a way to create beta
      // channel view models rather than a single instance.
      var getBetaChannelViewModel = ServiceLocator.Current.GetInstance<Func<IBetaChannelViewModel>>();
      var appDetailsViewModel =
        new FileMenuAboutViewModel(ServiceLocator.Current.GetInstance<MiraLor.AutoUpdate.IUpdateChannelStore>(), getBetaChannelViewModel, whatIsNewFeatures, libraryUsed, fourLetterISOLanguageName,
          ServiceLocator.Current.GetInstance<MiraLor.AppMode.IApplicationModeViewModel>(), ServiceLocator.Current.GetInstance<MiraLor.AppMode.IApplicationMode>(),
          ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.INavigationAnalyticsTracker>(), ServiceLocator.Current.GetInstance<MiraLor.AutoUpdate.IPackageUpdateStatusProvider>(), new AboutFileMenuItemLabels());
      IOfficeSuiteUrlBuilder urlBuilder = ServiceLocator.Current.GetInstance<IOfficeSuiteUrlBuilder>();
      Prism.Events.IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<Prism.Events.IEventAggregator>();
      IRecoveryFilesManager recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
      ProfileImages profileImages = ServiceLocator.Current.GetInstance<ProfileImages>();
      // The items factory gets the about view model built above and the same event aggregator
      // instance that is then passed to the window view model.
      var fileMenuItemsFactory = new PDFViewerApp.FileMenu.PdfViewerFileMenuItemsFactory(appDetailsViewModel, urlBuilder, eventAggregator, recoveryFilesManager, profileImages);

      return new FileMenuWindowViewModel(fileMenuItemsFactory, ServiceLocator.Current.GetInstance<MiraLor.AppMode.IApplicationModeViewModel>(), eventAggregator);
    }

    public event EventHandler FileMenuCloseRequested;

    // commands
    public ICommand BackCommand => _fileMenuWindowViewModel?.BackCommand;

    /// <summary>
    /// The null-conditional makes this a no-op when there is no view model.
    /// </summary>
    public void SelectFileMenu(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
    {
      _fileMenuWindowViewModel?.ActivateFileMenu(selectedMenu, disableBackCommand, parameters);
    }

    public void FileMenuDeactivated()
    {
      _fileMenuWindowViewModel.OnFileMenuDeactivated();
    }

    /// <summary>
    /// Re-raises with the view model's sender rather than this view, so handlers see the original
    /// source.
    /// </summary>
    private void FileMenuCloseRequestedHandler(object sender, EventArgs e)
    {
      FileMenuCloseRequested?.Invoke(sender, e);
    }
  }
}
