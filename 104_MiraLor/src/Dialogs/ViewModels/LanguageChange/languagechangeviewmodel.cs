/*
 * Drives a dialog that downloads and installs a UI language resource package, moving State through
 * Downloading to Finished or Error while reporting progress. The resource id is resolved once from
 * the service. A comma-separated list in local app settings records ids installed through this
 * dialog, and an id in that list also counts as installed. A successful install appends the id and
 * broadcasts over a cross-process channel. Cancel and Finish both end in Close, which raises
 * CloseWindowEvent.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows;
using QuareFen.Windows.Packages;
using QuareFen.Windows.Threading;
using QuareFen.Wpf;
using MiraLor.Localization;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Dialogs.ViewModels.LanguageChange
{
    public class LanguageChangeViewModel : BindableBase
    {
        private readonly IResourcePackagesService resourcePackagesService;
        private readonly ILocalAppSettings localAppSettings;
        private readonly ICrossProcessDataBroadcasterFactory crossProcessDataBroadcasterFactory;
        private readonly ILogger logger;
        private readonly UILanguageDefinitions languageDefinitions = new UILanguageDefinitions();

        private CancellationTokenSource cts;
        private LanguageChangeState state;
        private int downloadProgress;
        private string resourceId;

        public LanguageChangeViewModel(DisplayLanguageDetails language,
                                       IResourcePackagesService resourcePackagesService,
                                       ILocalAppSettings localAppSettings, 
                                       ICrossProcessDataBroadcasterFactory crossProcessDataBroadcasterFactory,
                                       ILogger logger)
        {
            Language = language;
            this.resourcePackagesService = resourcePackagesService;
            this.localAppSettings = localAppSettings;
            this.crossProcessDataBroadcasterFactory = crossProcessDataBroadcasterFactory;
            this.logger = logger;

            // Download and Retry start async work that is handed to Forget with the logger instead
            // of awaited, so the command returns at once.
            DownloadCommand = new DelegateCommand(_ => OnDownload(null).Forget(logger));
            CancelCommand = new DelegateCommand(OnCancel);
            RetryCommand = new DelegateCommand(_ => OnRetry(null).Forget(logger));
            FinishCommand = new DelegateCommand(OnFinish);

            // An already installed language opens in Finished and is moved to the end of the
            // settings list: "a,b,c" with id b becomes "a,c,b". If the id is not in the list,
            // Remove fails and the list is written back with only duplicates dropped.
            if (IsInstalled())
            {
                State = LanguageChangeState.Finished;

                // Move language to last position
                var ids = GetResourceIdsToInstall();
                if (ids.Remove(ResourceId))
                    ids.Add(ResourceId);
                SetResourceIdsToInstall(ids);
            }

            // Unsubscribed in Close; while attached it is re-raised as this model's own
            // CloseAppRequestedBySystem.
            resourcePackagesService.CloseAppRequestedBySystem += ResourcePackagesService_CloseAppRequestedBySystem;
        }

        public DelegateCommand DownloadCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand RetryCommand { get; }
        public DelegateCommand FinishCommand { get; }

        public event EventHandler CloseWindowEvent;
        public event EventHandler CloseAppRequestedBySystem;

        public LanguageChangeState State
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        public int DownloadProgress
        {
            get => downloadProgress;
            set => SetProperty(ref downloadProgress, value);
        }

        /// <summary>
        /// Set only in Close, to whether State was Finished at that moment.
        /// </summary>
        public bool Finished { get; private set; }

        public DisplayLanguageDetails Language { get; }

        public string ResourceId
        {
            get
            {
                // Resolved lazily and cached once non-null. For the system-language entry, the
                // current thread's UI culture name (such as de-DE) is looked up instead of its
                // LangCode.
                if (resourceId == null)
                {
                    string languageCode = Language.LangCode;
                    if (Language.LangCode == languageDefinitions.SystemLanguage.LangCode)
                        languageCode = Thread.CurrentThread.CurrentUICulture.Name;

                    resourceId = resourcePackagesService.GetResourceId(languageCode);
                }

                return resourceId;
            }
        }

        private async Task OnDownload(object a)
        {
            DownloadProgress = 0;
            State = LanguageChangeState.Downloading;

            // Checked after Downloading is set, so a retry of an installed language ends in
            // Finished without downloading.
            if (IsInstalled())
            {
                State = LanguageChangeState.Finished;
                return;
            }

            cts = new CancellationTokenSource();
            bool response = false;
            try
            {
                // The second progress argument is cast to int, so a fractional value such as 42.7
                // shows as 42.
                response = await resourcePackagesService.InstallResourcePackage(ResourceId, (x, y) => DownloadProgress = (int)y, cts.Token);
            }
            catch (OperationCanceledException)
            {
                // A cancel can arrive after the package finished installing, so success is decided
                // by checking installation again rather than treating cancel as failure.
                response = IsInstalled();
            }
            finally
            {
                // Cleared so a Cancel after the download ends finds no source and only closes.
                cts.Dispose();
                cts = null;
            }

            if (response)
            {
                State = LanguageChangeState.Finished;

                // Recording the id makes IsInstalled true from settings; the broadcaster below is
                // disposed when this block ends.
                var ids = GetResourceIdsToInstall();
                ids.Add(ResourceId);
                SetResourceIdsToInstall(ids);

                using ICrossProcessDataBroadcaster crossProcessDataBroadcaster = 
                    crossProcessDataBroadcasterFactory.CreateCrossProcessDataBroadcaster("InstallResourcePackageBroadcasterChannel");
                crossProcessDataBroadcaster.Send(0, 11);
            }
            else
            {
                State = LanguageChangeState.Error;
            }
        }

        private System.Collections.Generic.List<string> GetResourceIdsToInstall()
        {
            // Stored as one comma-joined string; null or empty yields an empty list, otherwise
            // duplicates are dropped, so "a,b,a" gives [a, b].
            string resourceIds = localAppSettings.Get<string>("InstallResourcePackageLanguagesKey");
            
            System.Collections.Generic.List<string> resourceIdsToInstall;
            if (string.IsNullOrEmpty(resourceIds))
                resourceIdsToInstall = [];
            else
                resourceIdsToInstall = [..resourceIds.Split(',').Distinct()];

            return resourceIdsToInstall;
        }

        private void SetResourceIdsToInstall(System.Collections.Generic.List<string> resourceIds)
        {
            // Duplicates are removed again before joining, so an Add never stores an id twice.
            string value = string.Join(",", resourceIds.Distinct());
            localAppSettings.Set("InstallResourcePackageLanguagesKey", value);
        }

        private void OnCancel(object a)
        {
            try
            {
                // Only set while a download runs. Exceptions thrown by Cancel are logged, and the
                // window closes either way.
                cts?.Cancel();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            Close();
        }

        private Task OnRetry(object a)
        {
            return OnDownload(null);
        }

        private void OnFinish(object a)
        {
            Close();
        }

        private bool IsInstalled()
        {
            // The service is asked first; the settings list is the fallback.
            bool response = resourcePackagesService.IsInstalled(ResourceId);

            if (!response)
                response = GetResourceIdsToInstall().Contains(ResourceId);

            return response;
        }

        private void Close()
        {
            // The service event is unhooked before CloseWindowEvent is raised, so a closed dialog
            // stops forwarding system close requests.
            resourcePackagesService.CloseAppRequestedBySystem -= ResourcePackagesService_CloseAppRequestedBySystem;
            Finished = State == LanguageChangeState.Finished;
            CloseWindowEvent?.Invoke(this, EventArgs.Empty);
        }

        private void ResourcePackagesService_CloseAppRequestedBySystem(object sender, EventArgs e)
        {
            CloseAppRequestedBySystem?.Invoke(this, EventArgs.Empty);
        }
    }
}
