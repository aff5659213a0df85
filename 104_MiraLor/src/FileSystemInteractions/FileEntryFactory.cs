using System.IO;

using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions
{
	public class FileEntryFactory
	{
		/// <summary>
		/// Always use this method when making a new LocalFileEntry.
		/// If you use the constructor directly, the fullPath might be wrong in some special cases.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static FileEntry CreateLocalFileEntry(string filePath)
		{
			// A relative path is resolved against the current directory first, so the key, name
			// and path all come from one absolute path. For example, "a.docx" becomes "<current
			// dir>\a.docx".
			filePath = Path.GetFullPath(filePath);
			return new FileEntry(new LocalFileKey(filePath), Path.GetFileName(filePath), filePath);
		}

		public static FileEntry CreateNewFileEntry(string fileName)
		{
			return CreateNewFileEntry(new NewFileKey(fileName));
		}

		public static FileEntry CreateNewFileEntry(NewFileKey newFileKey)
		{
			// New files have no path yet; an empty string still passes FileEntry's non-null check.
			return new FileEntry(newFileKey, newFileKey.FileName, string.Empty);
		}
	}
}
