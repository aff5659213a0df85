using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the download progress dialog on a drive file: it is downloaded for User into FileName,
    /// in the given Version; Title is the dialog's title. A plain download starts no collaboration.
    /// </summary>
    public class DownloadMscFileDialogParameters : IDialogParameters
    {
        public DownloadMscFileDialogParameters(User user, FileId fileId, string fileName, string version, string title)
        {
            User = user;
            FileId = fileId;
            FileName = fileName;
            Version = version;
            Title = title;
        }

        public User User { get; }

        public FileId FileId { get; }

        public string FileName { get; }

        public string Version { get; }

        public string Title { get; }

        public bool StartCollaborationOnBrivoVia { get; init; }

        public int MaxCollabModelVersion { get; init; }

        public CollaborationMode CollaborationMode { get; init; }
    }
}
