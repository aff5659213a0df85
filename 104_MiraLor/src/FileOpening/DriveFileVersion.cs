namespace MiraLor.FileOpening
{
    /// <summary>
    /// One version of a drive file, as a command line names it: the signed-in account, the file's
    /// owner account and key, the version and the file's name.
    /// </summary>
    public class DriveFileVersion
    {
        public DriveFileVersion(string account, string fileAccount, string fileKey, string version, string fileName)
        {
            Account = account;
            FileAccount = fileAccount;
            FileKey = fileKey;
            Version = version;
            FileName = fileName;
        }

        public string Account { get; }

        public string FileAccount { get; }

        public string FileKey { get; }

        public string Version { get; }

        public string FileName { get; }
    }
}
