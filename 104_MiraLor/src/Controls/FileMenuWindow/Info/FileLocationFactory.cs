/*
 * Builds the Location entry for the current document in the file menu's info pane. An unmapped
 * local file shows its containing folder. A local file mapped to a cloud copy, or a cloud file,
 * has its details fetched from the remote service, and its folder path is derived from those
 * details. The result is null for a cloud key whose account differs from its file id's account,
 * and for any other key type.
 */
using MiraLor.Cloud;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using OfficeSuite.BrivoVia.Contracts;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.FileMenuWindow.Info;

public class FileLocationFactory : IFileLocationFactory
{
    private readonly DriveFilePath builder;
    private readonly IUserDataLoader userDataLoader;
    private readonly IOfficeSuiteUrlBuilder urlBuilder;
    private readonly IBrivoViaService brivoVia;

    public FileLocationFactory(IUserDataLoader userDataLoader, IOfficeSuiteUrlBuilder urlBuilder, IBrivoViaService brivoVia)
    {
        builder = new();
        this.userDataLoader = userDataLoader;
        this.urlBuilder = urlBuilder;
        this.brivoVia = brivoVia;
    }


    public async Task<LocationViewModel> GetLocationProperty()
    {
        // The null-conditional only covers WindowViewModel; the switch below still needs a
        // document to be open.
        OfficeDocumentViewModel documentViewModel = EldaNix.Current.WindowViewModel?.Document;

        LocationViewModel locationVMToReturn = null;

        switch (documentViewModel.CurrentFileKey)
        {
            case LocalFileKey localFileKey:
            {
                // A mapped local file is located through its cloud mapping's account and key, not
                // through its local path.
                if (localFileKey.MappedFile != null)
                    locationVMToReturn = await CreateCloudFileLocationViewModel(documentViewModel, localFileKey.MappedFile.Account, localFileKey.MappedFile.FileKey);
                else
                {
                    locationVMToReturn = new LocalFileLocationViewModel
                    {
                        PropertyName = SharedStrings.FileMenuInfo_Location,
                        PropertyValue = Path.GetDirectoryName(documentViewModel.CurrentFile.FilePath)
                    };
                }
                break;
            }
            case CloudFileKey cloudFileKey:
            {
                if (cloudFileKey.Account == cloudFileKey.FileId.Account)
                    locationVMToReturn = await CreateCloudFileLocationViewModel(documentViewModel, cloudFileKey.FileId.Account, cloudFileKey.FileId.FileKey);
                break;
            }
        }

        return locationVMToReturn;
    }

    /// <summary>
    /// Fetches file details with the signed-in user's credentials and turns them into a directory
    /// path. The request cannot be cancelled, and any failure propagates to GetLocationProperty's
    /// caller.
    /// </summary>
    private async Task<CloudFileLocationViewModel> CreateCloudFileLocationViewModel(OfficeDocumentViewModel documentViewModel, string account, string key)
    {
        var user = brivoVia.User;

        var fileDetails = await brivoVia.Api.FileDetails(user.Account, user.Token, account, key, CancellationToken.None);

        string directoryPath = builder.GetDirectoryPath(fileDetails);

        return new CloudFileLocationViewModel(account, key, urlBuilder, brivoVia, userDataLoader)
        {
            PropertyName = SharedStrings.FileMenuInfo_Location,
            PropertyValue = directoryPath
        };
    }
}
