using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.DialogServices;
using MiraLor.OfficeSuiteUrl;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

/// <summary>
/// Builds the cloud "my files" and "shared with me" lists of the Open page; both open the chosen
/// file through the same opener.
/// </summary>
public class CloudFilesViewModelsFactory(
    string fileFilter,
    IOfficeSuiteUrlBuilder urlBuilder,
    IDialogsService dialogService,
    IBrivoViaService brivoViaService,
    IRecoveryFilesManager recoveryFilesManager,
    ILocalFileOpener localFileOpener,
    ITelreZoIntegration telreZoIntegration,
    ITelreZoLocations telreZoLocations,
    ILogger logger) : IOpenFilesViewModelsFactory
{
    /// <summary>
    /// The cloud list starts at the drive's root, so no root is taken.
    /// </summary>
    public IRefreshable CreateMyFilesViewModel(string root) =>
        new OpenCloudMyFilesViewModel(fileFilter, urlBuilder, dialogService, brivoViaService, recoveryFilesManager, localFileOpener,
            telreZoIntegration, telreZoLocations, logger);

    public IRefreshable CreateSharedWithMeFilesViewModel() =>
        new OpenSharedWithMeViewModel(fileFilter, urlBuilder, dialogService, brivoViaService, recoveryFilesManager, localFileOpener,
            telreZoIntegration, telreZoLocations, logger);
}
