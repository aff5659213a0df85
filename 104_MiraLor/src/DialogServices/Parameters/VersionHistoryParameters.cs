using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the version history of a drive file: the signed-in account and its token, the file's
    /// key and its name.
    /// </summary>
    public class VersionHistoryParameters : IDialogParameters
    {
        public VersionHistoryParameters(string account, string token, string fileKey, string fileName)
        {
            Account = account;
            Token = token;
            FileKey = fileKey;
            FileName = fileName;
        }

        public string Account { get; }

        public string Token { get; }

        public string FileKey { get; }

        public string FileName { get; }
    }
}
