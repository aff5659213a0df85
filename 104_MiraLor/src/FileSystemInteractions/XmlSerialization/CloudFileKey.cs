/*
 * Key for an open cloud file: the opening account, the file's own account and key, and an optional
 * version. Equality needs all three parts to match, with a null version equal only to null.
 * EqualsBy ignores the opening account and version and compares the file identity alone.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

[DataContract(Namespace = "http://quarefen.com", Name = "CloudFileKey")]
public class CloudFileKey : FileKey
{
    [DataMember(Name = "Account")]
    private string _account;
    [DataMember(Name = "FileId")]
    private CloudFileId _fileId;
    [DataMember(Name = "Version")]
    private string _version;

	/// <summary>
	/// Copies fileId's account and key into a new CloudFileId instead of storing the given
	/// instance.
	/// </summary>
	public CloudFileKey(string account, CloudFileId fileId, string version) 
		: this(account, fileId.Account, fileId.FileKey, version)
	{ }

	public CloudFileKey(string account, CloudFileId fileId) : this(account, fileId.Account, fileId.FileKey)
	{ }

	/// <summary>
	/// The only constructor that validates; the others forward here, and version may be null.
	/// </summary>
	public CloudFileKey(string account, string fileAccount, string fileKey, string version)
	{
		if (account == null)
		{
			throw new ArgumentNullException(nameof(account));
		}

		if (fileAccount == null)
		{
			throw new ArgumentNullException(nameof(fileAccount));
		}

		if (fileKey == null)
		{
			throw new ArgumentNullException(nameof(fileKey));
		}

		_account = account;
		_fileId = new CloudFileId(fileAccount, fileKey);
		_version = version;
	}

	public CloudFileKey(string account, string fileAccount, string fileKey) : this(account, fileAccount, fileKey, null)
	{ }

	public string Account => _account;

	public CloudFileId FileId => _fileId;

	public string Version => _version;

	public override bool Equals(object obj)
	{
		CloudFileKey other = obj as CloudFileKey;

		return other != null && Account == other.Account && FileId.Equals(other.FileId) &&
		       string.Equals(Version, other.Version);
	}

	public override int GetHashCode()
	{
		// A null version contributes 0, so an unversioned key hashes as Account XOR FileId's hash.
		int h = Version != null ? Version.GetHashCode() : 0;

		return Account.GetHashCode() ^ FileId.GetHashCode() ^ h;
	}

	public override bool EqualsBy(Cloud.FileId fileId)
	{
		if (fileId == null)
		{
			return false;
		}

		return string.Equals(FileId.Account, fileId.Account) && string.Equals(FileId.FileKey, fileId.Key);
	}
}
