/*
 * Describes a file to open: the account, the file's identity as a FileId built from an account and
 * key, its name and path, and two optional extras. The constructor rejects null for every required
 * string, and all properties are get-only and set once.
 */
namespace MiraLor.FileOpening
{
    using OfficeSuite.BrivoVia.Data;
    using System;

    public class DriveFile
    {
        public DriveFile(
            string account,
            string fileAccount,
            string fileKey,
            string name,
            string filePath,
            string xchangeCode = null,
            bool startedByAppLauncher = false)
        {
            // These two are checked separately because they are not stored as their own properties
            // but combined into the new FileId.
            if (fileAccount == null)
            {
                throw new ArgumentNullException(nameof(fileAccount));
            }

            if (fileKey == null)
            {
                throw new ArgumentNullException(nameof(fileKey));
            }

            this.Account = account ?? throw new ArgumentNullException(nameof(account));
            this.FileId = new FileId
            {
                Account = fileAccount,
                Key = fileKey
            };
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            this.FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            // Optional and left null when the caller omits it, unlike the required strings.
            this.XchangeCode = xchangeCode;
            this.StartedByAppLauncher = startedByAppLauncher;
        }

        public string Account { get; }

        public FileId FileId { get; }

        public string Name { get; }

        public string FilePath { get; }

        public string XchangeCode { get; }

        public bool StartedByAppLauncher { get; }
    }
}
