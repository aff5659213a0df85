namespace MiraLor.ViewModels.Collaboration
{
    using System;
    using System.Threading;
    using QuareFen.Core;
    using QuareFen.Core.AppService;
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.BrivoVia;
    using QuareFen.BrivoVia.DeviceIdentification;
    using QuareFen.Telemetry;
    using MiraLor.Cloud;
    using MiraLor.TagManager.Providers;
    using MiraLor.TagManager.Providers.Collaboration;
    using OfficeSuite.Settings;

    /// <summary>
    /// This is the entry point into the whole Collaboration Subsystem.<br/>
    /// Its responsibility is to monitor if the current Collaboration settings as defined in TagManager
    /// allow a specific client type (android, windows, desktop) to collaborate<br/>
    /// </summary>
    public class CollaborationManager : ICollaborationManager
    {
        /// <summary>
        /// Executable name given to the launcher factory for every collaboration view model.
        /// </summary>
        private const string CollabProxyExeName = "DraraTor.Collaboration.exe";

        private readonly bool _startCollaborationOnBrivoVia;
        private readonly ServiceLauncherFactory _launcherFactory;
        private readonly ILogger _logger;
        private readonly ISharedSettingsRepository _sharedSettingsRepository;
        private readonly ICollaborationUIInteractions _ui;
        private readonly CollaborationDelegateFactory _delegateFactory;
        private readonly Func<IProfileImages> _profileImages;
        private readonly IAutoSaveConfigurationProvider _autoSaveConfig;
        private readonly IBrivoViaService _brivoViaService;
        private readonly ITelemetry _telemetry;
        private readonly IDeviceIdService deviceIdService;
        private readonly string _collaborationServerUrl;

        /// <summary>
        /// Latest AutoSaveEnabled value; volatile, so a write made by the Changed handler is not
        /// cached away from reads on other threads.
        /// </summary>
        private volatile bool _isAutoSaveConfigEnabled;
        private bool _isCollaborationSupported;

        public CollaborationManager(CollaborationDelegateFactory delegateFactory, string collaborationServerUrl, ServiceLauncherFactory launcherFactory, ILogger logger, ISharedSettingsRepository sharedSettingsRepository, ICollaborationUIInteractions ui, IAutoSaveConfigurationProvider autoSaveConfig, IBrivoViaService brivoViaService, ITelemetry telemetry, Func<IProfileImages> profileImages, IDeviceIdService deviceIdService)
        {
            this._delegateFactory = delegateFactory;
            this._startCollaborationOnBrivoVia = !CollaborationManager.IsConnectingToLocalTestServer(collaborationServerUrl);
            this._launcherFactory = launcherFactory;
            this._logger = logger;
            this._sharedSettingsRepository = sharedSettingsRepository;
            this._ui = ui;

            this._autoSaveConfig = autoSaveConfig;

            this._isAutoSaveConfigEnabled = this._autoSaveConfig.GetAutoSaveConfig().AutoSaveEnabled;

            this._brivoViaService = brivoViaService;

            this._collaborationServerUrl = collaborationServerUrl;

            this._profileImages = profileImages;

            this.deviceIdService = deviceIdService;

            this._autoSaveConfig.Changed += this.AutoSaveConfig_Changed;

            // This first assignment raises the event to nobody, since no handler can be attached
            // before the constructor returns; the call does not need _telemetry, which is assigned
            // afterwards.
            this.UpdateAutoSaveSupported();

            this._telemetry = telemetry;
        }

        public event CollaborationSupportedChangedDelegate CollaborationSupportedChanged;

        /// <summary>
        /// The public setter can override the config, but the next Changed event overwrites it
        /// again with AutoSaveEnabled.
        /// </summary>
        public bool CollaborationSupported
        {
            get => this._isCollaborationSupported;
            set
            {
                if (this._isCollaborationSupported != value)
                {
                    this._isCollaborationSupported = value;
                    this.CollaborationSupportedChanged?.Invoke(this._isCollaborationSupported);
                }
            }
        }

        public bool StartCollaborationOnBrivoVia => this._startCollaborationOnBrivoVia;

        /// <summary>
        /// When the document is opened we want to create and collaboration VM that will share information
        /// between the whole the Document Layout (ribbon, status bar, etc).<br/>
        /// </summary>
        /// <param name="fileKey">Unique identifier of the current document</param>
        public ICollaborationViewModel CreateCollaborationForFile(string fileKey, string fileAccountId, string userAccountId, IInitialCollaborationSyncProgress progress = null, CancellationToken cancellationToken = default)
        {
            // Support is read once here, so a view model that was already created keeps its kind
            // after the config changes.
            if (this.CollaborationSupported)
            {
                // A new launcher and a new delegate are created on each call, while the other
                // services are shared by all view models from this manager.
                var launcher = this._launcherFactory.Invoke(_logger, CollaborationManager.CollabProxyExeName, string.Empty);

                // The constructor receives userAccountId before fileAccountId, the reverse of this
                // method's parameter order.
                return new CollaborationViewModel(fileKey, userAccountId, fileAccountId, this._delegateFactory.Invoke(), launcher, this._sharedSettingsRepository, this._ui,
                    this._telemetry, this._logger, this._brivoViaService, this._profileImages, this.deviceIdService, progress, cancellationToken);
            }

            return this.CreateNoCollaborationViewModel();
        }

        public ICollaborationViewModel CreateNoCollaborationViewModel()
        {
            return new NoCollaborationViewModel(this._ui);
        }

        public CollaborationDisabledViewModel CreateCollaborationDisabledViewModel(Exception reason)
        {
            return new CollaborationDisabledViewModel(reason, this._ui);
        }

        private static bool IsConnectingToLocalTestServer(string collaborationServerUrl)
        {
            return !string.IsNullOrEmpty(collaborationServerUrl) && collaborationServerUrl.StartsWith("zmq://");
        }

        /// <summary>
        /// Re-reads the whole config instead of using the event arguments, then reapplies it.
        /// </summary>
        private void AutoSaveConfig_Changed(object sender, EventArgs e)
        {
            this._isAutoSaveConfigEnabled = this._autoSaveConfig.GetAutoSaveConfig().AutoSaveEnabled;
            this.UpdateAutoSaveSupported();
        }

        /// <summary>
        /// CollaborationSupported simply mirrors the auto-save switch.
        /// </summary>
        private void UpdateAutoSaveSupported()
        {
            this.CollaborationSupported = this._isAutoSaveConfigEnabled;
        }
    }
}
