using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>
/// This is the class used to serialize and deserialize file identifiers
/// This is obsolete and it's only used when the new solution fails
/// </summary>
[DataContract(Name = "MappedFile", Namespace = FileCacheXmlHandler.XmlNameSpace)]
public class MappedFile
{
    /// <summary>
    /// DataContractSerializer writes and reads these private fields directly and does not call the
    /// constructor, so the null checks below apply only to code-built instances.
    /// </summary>
    [DataMember(Name = XmlConstants.Account)]
    private string _account;

    [DataMember(Name = XmlConstants.FileKey)]
    private string _fileKey;

    public MappedFile(string account, string fileKey)
    {
        // Null account or key is rejected here; empty strings are accepted.
        _account = account ?? throw new ArgumentNullException(nameof(account));
        _fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
    }

    public string Account => _account;

    public string FileKey => _fileKey;
}
