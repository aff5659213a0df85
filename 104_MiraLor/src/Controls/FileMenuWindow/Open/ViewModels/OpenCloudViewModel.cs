using MiraLor.Controls.FileMenuWindow.Common.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

/// <summary>
/// Open screen for the drive's files when no synced folder is set up: a "my files" tab and a
/// "shared with me" tab from the cloud, with the cards that offer the drive's client.
/// </summary>
public class OpenCloudViewModel : OpenViewModelBase
{
    public OpenCloudViewModel(IOpenFilesViewModelsFactory factory, DriveCardsViewModel driveCardsViewModel)
        : base(factory, null)
    {
        DriveCards = driveCardsViewModel;
    }

    public DriveCardsViewModel DriveCards { get; }

    public override void Refresh()
    {
        base.Refresh();
        DriveCards.Refresh();
    }
}
