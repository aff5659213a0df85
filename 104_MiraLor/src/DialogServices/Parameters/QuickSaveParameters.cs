using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the quick-save dialog on a document that is not on the drive yet: SaveInDriveRoot
    /// uploads it under the name the user gives; TriggeredBy names what asked for the save.
    /// </summary>
    public class QuickSaveParameters : IDialogParameters
    {
        public QuickSaveParameters(string fileName, SaveFileInDriveRootCallback saveInDriveRoot, string triggeredBy)
        {
            FileName = fileName;
            SaveInDriveRoot = saveInDriveRoot;
            TriggeredBy = triggeredBy;
        }

        public string FileName { get; }

        public SaveFileInDriveRootCallback SaveInDriveRoot { get; }

        public string TriggeredBy { get; }
    }
}
