/*
 * View model for the file menu's Settings page. It extends the base option list with an
 * update-options entry when asked to. On activation it logs a page view and loads the author
 * settings from the open document, or from a fresh authors model. Zoom and recent-position
 * preferences are read from and written straight to the application settings repository on each
 * property access. Subclasses turn the zoom and recent-position sections on by overriding the
 * Has... flags and the zoom defaults.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using MiraLor.Settings;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using OfficeSuite.Settings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommonServiceLocator;
using MiraLor.Controls.FileMenuWindow.Info;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels
{
    public class FileMenuSettingsViewModel : FileMenuSettingsViewModelBase
    {
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private readonly IApplicationSettingsRepository appSettingsRepository;
        private readonly IApplicationModeViewModel applicationMode;
        private readonly IBrivoViaService brivoViaService;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;

        /// <summary>
        /// Only the service-locator constructor sets this, so the injected constructor always
        /// leaves update options off.
        /// </summary>
        private readonly bool enableUpdateOptions;

        private AuthorSettingsViewModel authorSettingsViewModel;

        /// <summary>
        /// The programs' form: the services come from the service locator; with enableUpdateOptions
        /// the update options section follows the general preferences.
        /// </summary>
        public FileMenuSettingsViewModel(bool enableUpdateOptions, bool enableReceiveNotificationsOption)
            : this(enableReceiveNotificationsOption,
                ServiceLocator.Current.GetInstance<IApplicationModeViewModel>(),
                ServiceLocator.Current.GetInstance<IBrivoViaService>(),
                ServiceLocator.Current.GetInstance<ISharedSettingsRepository>(),
                ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>(),
                ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>())
        {
            this.enableUpdateOptions = enableUpdateOptions;
        }

        /// <summary>
        /// Injected form, which leaves enableUpdateOptions false.
        /// </summary>
        public FileMenuSettingsViewModel(bool enableReceiveNotificationsOption, IApplicationModeViewModel applicationMode,
            IBrivoViaService brivoViaService, ISharedSettingsRepository sharedSettingsRepository, IApplicationSettingsRepository appSettingsRepository,
            INavigationAnalyticsTracker navigationAnalyticsTracker)
            : base(enableReceiveNotificationsOption)
        {
            this.sharedSettingsRepository = sharedSettingsRepository;
            this.appSettingsRepository = appSettingsRepository;
            this.applicationMode = applicationMode;
            this.brivoViaService = brivoViaService;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;

        }

        public AuthorSettingsViewModel AuthorSettingsViewModel
        {
            get => authorSettingsViewModel;
            set => SetProperty(ref authorSettingsViewModel, value);
        }

        /// <summary>
        /// Keeps the base entries in their order and appends the update-options entry at the end.
        /// </summary>
        protected override ObservableCollection<SettingsViewModelBase> GenerateOptions()
        {
            ObservableCollection<SettingsViewModelBase> options = base.GenerateOptions();
            if (enableUpdateOptions)
            {
                options.Add(new UpdateOptionsViewModel());
            }

            return options;
        }

        /// <summary>
        /// The author load is started but not awaited, so OnActivate returns before
        /// AuthorSettingsViewModel is set.
        /// </summary>
        public override void OnActivate()
        {
            base.OnActivate();
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "Settings", "Settings");

            LoadAuthors();
        }

        private async void LoadAuthors()
        {
            // Takes the document from the main window's DataContext, which is cast to
            // OfficeWindowViewModel, so that DataContext must be one. Document itself may be null.
            OfficeDocumentViewModel document = ((OfficeWindowViewModel)((System.Windows.FrameworkElement)EldaNix.CurrentMSApp.MainWindow).DataContext).Document;
            // With no open document, it falls back to a new AuthorsViewModel built with null as
            // its first argument and the shared settings and BrivoVia services.
            AuthorsViewModel authors = document?.Authors ?? new AuthorsViewModel(null, sharedSettingsRepository, brivoViaService);

            // Runs the initial load only once, so the document's existing authors model is reused
            // without reloading.
            if (!authors.IsInitializeFinished)
            {
                await authors.InitialLoad();
            }

            // Goes through SetProperty, so bindings update once the authors are ready.
            this.AuthorSettingsViewModel = new AuthorSettingsViewModel(authors, applicationMode);
        }

        /// <summary>
        /// The base page has no zoom section; subclasses override these three members to enable it
        /// and to supply the choices and fallback.
        /// </summary>
        public virtual bool HasDefaultZoomSetting => false;
        public virtual ZoomValue DefaultZoom => ZoomValue.Automatic;
        public virtual IEnumerable<ZoomValue> DefaultZoomValues => [];

        public ZoomValue SelectedZoomValue
        {
            // A stored integer level becomes a ZoomValue; for example, a stored 150 gives
            // ZoomValue.CreateFrom(150). When nothing is stored, it returns DefaultZoom, which is
            // Automatic here.
            get => appSettingsRepository.Read<IDefaultZoomSettings>().DefaultZoomLevel is int level ? ZoomValue.CreateFrom(level) : DefaultZoom;
            // Writing null stores a null level, so the getter falls back to DefaultZoom again.
            set => appSettingsRepository.Write((IDefaultZoomSettings dzs) => { dzs.DefaultZoomLevel = value?.Percent; });
        }

        public bool RecentDocumentPositionsEnabled
        {
            // The fallback order is the stored value, then the window view model's default, then
            // false when there is no app or window view model.
            get => appSettingsRepository.Read<IDocumentPositionsSettings>().SupportRecentDocPositions ?? EldaNix.CurrentMSApp?.WindowViewModel?.RecentDocumentPositionsEnabledDefault ?? false;
            set
            {
                appSettingsRepository.Write((IDocumentPositionsSettings dps) => { dps.SupportRecentDocPositions = value; });
                // Notifies after the write so bound controls re-read the stored value.
                RaisePropertyChanged();
            }
        }

        public virtual bool HasRecentDocumentPositionsSetting => false;
    }
}
