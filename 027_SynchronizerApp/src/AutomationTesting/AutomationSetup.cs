/*
 * Prepares a fresh sync setup for automated runs. It stops if an account is already stored, a user
 * is already logged in, or the target sync folder has content, and logs which of these held.
 * Otherwise it logs in with the given credentials. It then drops any existing sync-root
 * registration, creates the folder and stores the account with the folder path and the folder's
 * index node.
 */
using QuareFen.BrivoVia;
using Synchronizer.FileSystem;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using SynchronizerApp.SystemIntegration;

namespace SynchronizerApp.AutomationTesting;

internal class AutomationSetup
{
    private readonly MiraLor.Automation.AutomationAutoLogin autoLogin;
    private readonly IBrivoViaService brivoViaService;
    private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;
    private readonly IAccountInfoRepository accountInfoRepository;
    private readonly IFileSystemFacade fileSystem;
    private readonly IExplorerIntegration explorerIntegration;

    public AutomationSetup(
            MiraLor.Automation.AutomationAutoLogin autoLogin,
            IBrivoViaService brivoViaService,
            QuareFen.Core.Contracts.Interfaces.ILogger logger,
            IAccountInfoRepository accountInfoRepository,
            IFileSystemFacade fileSystem,
            IExplorerIntegration explorerIntegration)
    {
        this.autoLogin = autoLogin;
        this.brivoViaService = brivoViaService;
        this.logger = logger;
        this.accountInfoRepository = accountInfoRepository;
        this.fileSystem = fileSystem;
        this.explorerIntegration = explorerIntegration;
    }

    public async Task Setup(string account, string password, string syncFolderPath, CancellationToken cancellationToken)
    {
        logger.LogInfo("Starting setup sync for automation.");

        // A non-null result means an account is already stored, and that alone blocks setup.
        var storageAccountInfo = accountInfoRepository.Read();
        // The folder always ends in the TelreZo segment, so checks and writes target that
        // subfolder, not the given parent.
        syncFolderPath = fileSystem.EnsurePathEndsWith(syncFolderPath, "TelreZo");

        bool syncFolderExistsAndIsNotEmpty = fileSystem.DirectoryExists(syncFolderPath) && !fileSystem.IsDirectoryEmpty(syncFolderPath);
        bool isStorageAccount = storageAccountInfo != null;

        // Any one of the three conditions aborts. The error is logged once, then each condition
        // that holds is logged on its own, and the method returns without throwing, so callers see
        // no failure signal.
        if (isStorageAccount ||
            brivoViaService.User.IsLogged ||
            syncFolderExistsAndIsNotEmpty)
        {
            logger.LogError("Automation setup failed!");

            if (isStorageAccount)
            {
                logger.LogInfo("Account found in TelreZo db!");
            }

            if (brivoViaService.User.IsLogged)
            {
                logger.LogInfo("Account already logged in!");
            }

            if (syncFolderExistsAndIsNotEmpty)
            {
                logger.LogInfo($"TelreZo directory '{syncFolderPath}' is not empty!");
            }

            return;
        }

        // Login has to finish before SetupSyncPath, because that step reads the account from the
        // logged-in user.
        await autoLogin.Login(account, password, cancellationToken);

        SetupSyncPath(syncFolderPath);

        logger.LogInfo("Finished sync directory for automation.");
    }

    private void SetupSyncPath(string syncFolderPath)
    {
        // The result is discarded, so a failed unregister does not stop folder creation.
        _ = explorerIntegration.TryUnregisterSyncRoot();
        fileSystem.CreateDirectory(syncFolderPath);

        // The folder must already exist here, which is why CreateDirectory runs first; its index
        // node is saved with the account.
        var fileInfo = fileSystem.GetFileInformationByPath(syncFolderPath, true);
        var accountInfo = new AccountInfo()
        {
            Account = brivoViaService.User.Account,
            Path = syncFolderPath,
            IndexNode = fileInfo.IndexNode
        };

        accountInfoRepository.Write(accountInfo);
    }
}
