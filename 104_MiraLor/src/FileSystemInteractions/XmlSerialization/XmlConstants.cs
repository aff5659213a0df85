namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>
/// Names that the open files list uses in its XML for the file keys' contracts and members.
/// </summary>
internal static class XmlConstants
{
    public const string Account = "Account";

    public const string FileKey = "FileKey";

    public const string SessionId = "SessionId";

    public const string MultiSessionLocalFileKeyType = "MultiSessionLocalFileKey";

    public const string MultiSessionSharedLinkKeyType = "MultiSessionSharedLinkKey";
}
