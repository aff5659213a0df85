namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Makes file names that the file system accepts from a message's or an attachment's name.
    /// </summary>
    public interface IFileUtils
    {
        string TrimToMaxFileLength(string fullName);

        string RemoveIllegalCharsFromFileName(string fileName);

        string ReplaceIllegalCharsInFileName(string fileName, char replacementChar);
    }
}
