/*
 * Holds the immutable identity of a drive file to open: the account, a FileId built from the
 * file's own account and key, its name and local path, an optional exchange code and whether the
 * app launcher started it. A null account, fileAccount, fileKey, name or filePath throws
 * ArgumentNullException naming that parameter.
 */
using FileId = OfficeSuite.BrivoVia.Data.FileId;

namespace MiraLor.FileOpening;

public class DriveFile
{
    public DriveFile(
        string account,
        string fileAccount,
        string fileKey,
        string name,
        string filePath,
        string? xchangeCode = null,
        bool startedByAppLauncher = false)
    {
        if (fileAccount == null)
        {
            throw new ArgumentNullException(nameof(fileAccount));
        }

        if (fileKey == null)
        {
            throw new ArgumentNullException(nameof(fileKey));
        }

        this.Account = account ?? throw new ArgumentNullException(nameof(account));
        this.FileId = new FileId {Account = fileAccount, Key = fileKey};
        this.Name = name ?? throw new ArgumentNullException(nameof(name));
        this.FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        this.XchangeCode = xchangeCode;
        this.StartedByAppLauncher = startedByAppLauncher;
    }

    public string Account { get; }
    public FileId FileId { get; }
    public string Name { get; }
    public string FilePath { get; }
    public string? XchangeCode { get; }
    public bool StartedByAppLauncher { get; }
}
