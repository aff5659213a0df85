/*
 * Key for a file opened from a local path, optionally linked to a cloud copy through MappedFile.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

[DataContract(Namespace = "http://quarefen.com", Name = "LocalFileKey")]
public class LocalFileKey : FileKey
{
    [DataMember(Name = "FilePath")]
    private string _filePath;
    [DataMember(Name = "MappedFile")]
    private MappedFile _mappedFile;

	public LocalFileKey(string filePath) : this(filePath, null)
	{ }

	public LocalFileKey(string filePath, MappedFile mappedFile)
	{
		_filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
		_mappedFile = mappedFile;
	}

	public string FilePath => _filePath;

	public MappedFile MappedFile
	{
		get { return _mappedFile; }
		// Settable so the cloud mapping can be attached or cleared after creation; it does not
		// affect Equals or GetHashCode.
		set { _mappedFile = value; }
	}

	public override bool Equals(object obj)
	{
		LocalFileKey other = obj as LocalFileKey;

		return other != null && FilePath == other.FilePath;
	}

	public override int GetHashCode()
	{
		return FilePath.GetHashCode();
	}

	public override string ToString()
	{
		return $"File path: {FilePath}";
	}

	public override bool EqualsBy(Cloud.FileId fileId)
	{
		// Matches only when a mapping exists and its account and file key equal the given id; a
		// plain local file never matches.
		return MappedFile != null && fileId != null && string.Equals(MappedFile.Account, fileId.Account) &&
		       string.Equals(MappedFile.FileKey, fileId.Key);
	}
}
