/*
 * Holds five strings describing a shared file (account, key, file name, owner name and access),
 * set once by the constructor and read-only after.
 */
namespace MiraLor.FileOpening;

public class SharedFile
{
	public SharedFile(string account, string key, string fileName, string ownerName, string access)
	{
		this.Account = account;
		this.Key = key;
		this.FileName = fileName;
		this.OwnerName = ownerName;
		this.Access = access;
	}

	public string Account { get; }

	public string Key { get; }

	public string FileName { get; }

	public string OwnerName { get; }

	public string Access { get; }
}
