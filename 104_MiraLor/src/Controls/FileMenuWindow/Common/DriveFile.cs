/*
 * Pairs an account with a file key to identify one drive file; both values are set at construction
 * and never change.
 */
namespace MiraLor.Controls.FileMenuWindow.Common
{
    public class DriveFile
    {
        public DriveFile(string account, string fileKey)
        {
            Account = account;
            FileKey = fileKey;
        }

        public string Account { get; private set; }

        public string FileKey { get; private set; }
    }
}
