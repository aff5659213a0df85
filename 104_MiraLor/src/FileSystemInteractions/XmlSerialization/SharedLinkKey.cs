/*
 * Key for a cloud file opened through a shared link, carrying the owner's name and the access
 * value alongside the file identity.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

[DataContract(Namespace = "http://quarefen.com", Name = "SharedLinkKey")]
public class SharedLinkKey : FileKey
{
    [DataMember(Name = "FileId")]
    private CloudFileId _fileId;
    [DataMember(Name = "OwnerName")]
    private string _ownerName;
    [DataMember(Name = "Access")]
    private string _access;

	public SharedLinkKey(string account, string fileKey, string ownerName, string access)
	{
		if (account == null)
		{
			throw new ArgumentNullException(nameof(account));
		}

		if (fileKey == null)
		{
			throw new ArgumentNullException(nameof(fileKey));
		}

		_fileId = new CloudFileId(account, fileKey);
		_ownerName = ownerName;
		_access = access;
	}

	public CloudFileId FileId => _fileId;

	public string OwnerName => _ownerName;

	public string Access => _access;

	public override bool Equals(object obj)
	{
		SharedLinkKey other = obj as SharedLinkKey;

		// Only the file identity counts; keys with different owner or access values for the same
		// file are equal and hash alike.
		return other != null && FileId.Equals(other.FileId);
	}

	public override int GetHashCode()
	{
		return FileId.GetHashCode();
	}

	public override bool EqualsBy(Cloud.FileId fileId)
	{
		if (fileId == null)
		{
			return false;
		}

		// Compares the stored account and key with the given Cloud.FileId, returning false for
		// null.
		return string.Equals(FileId.Account, fileId.Account) && string.Equals(FileId.FileKey, fileId.Key);
	}
}
