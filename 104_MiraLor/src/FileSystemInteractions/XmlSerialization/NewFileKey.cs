/*
 * Key for a file that exists only by name and has no cloud identity, so EqualsBy keeps the base
 * result of false.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

[DataContract(Namespace = "http://quarefen.com", Name = "NewFileKey")]
public class NewFileKey : FileKey
{
    [DataMember(Name = "FileName")]
    private string _fileName;

	public NewFileKey(string fileName)
	{
		if (fileName == null)
		{
			throw new ArgumentNullException(nameof(fileName));
		}

		_fileName = fileName;
	}

	public string FileName => _fileName;

	public override bool Equals(object obj)
	{
		NewFileKey other = obj as NewFileKey;

		// Ordinal comparison, so names differing only in case are different keys.
		return other != null && FileName == other.FileName;
	}

	public override int GetHashCode()
	{
		return FileName.GetHashCode();
	}
}
