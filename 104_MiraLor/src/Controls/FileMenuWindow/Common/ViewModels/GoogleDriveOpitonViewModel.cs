/*
 * Supplies the Google Drive entry among the file menu's drive options, with a fixed automation id,
 * visitor dispatch and a directory from the shared cloud-drives manager.
 */
namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels;

public class GoogleDriveOpitonViewModel(string text, string image) : DriveOptionViewModel(text, image), IOpenDialogBox
{
    public override string AutomationId => "GoogleDriveOptionItem";
    /// <summary>
    /// Passing this as its concrete type selects the visitor's Google Drive overload.
    /// </summary>
    public override void Accept(OptionVisitorViewModel visitor) => visitor.Visit(this);

    protected override string GetDirectory() => MiraLor.Controls.FileMenuWindow.Open.ViewModels.OptionsViewModels.CloudDrivesManager.GetGoogleDriveDirectory();
}
