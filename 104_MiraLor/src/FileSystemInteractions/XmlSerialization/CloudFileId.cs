/*
 * Serializable account-and-key identifier of a cloud file with value equality; the serializer
 * reads and writes the private fields under the names Account and FileKey.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

[DataContract(Namespace = "http://quarefen.com", Name = "CloudFileId")]
public class CloudFileId
{
    [DataMember(Name = "Account")]
	private string _account;
    [DataMember(Name = "FileKey")]
	private string _fileKey;

	public CloudFileId(string account, string fileKey)
	{
		if (account == null)
		{
			throw new ArgumentNullException(nameof(account));
		}

		if (fileKey == null)
		{
			throw new ArgumentNullException(nameof(fileKey));
		}

		_account = account;
		_fileKey = fileKey;
    }

	public string Account => _account;

	public string FileKey => _fileKey;

	public override bool Equals(object obj)
	{
		CloudFileId other = obj as CloudFileId;

		return other != null && Account == other.Account && FileKey == other.FileKey;
	}

	public override int GetHashCode()
	{
		// XOR of both hashes, so equal account and key strings hash to 0 and swapped pairs give
		// the same hash.
		return Account.GetHashCode() ^ FileKey.GetHashCode();
	}
}
