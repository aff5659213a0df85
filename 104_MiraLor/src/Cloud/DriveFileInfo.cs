using System;

namespace MiraLor.Cloud;

internal static class DriveFileInfo
{
	/// <summary>
	/// A leading dot hides both files and directories. Directories can also be hidden by the folder
	/// prefix below.
	/// </summary>
	const string HiddenFileInfoPrefix = ".";
    const string HiddenFileInfoDirectoryPrefix = "_FileCommanderFolder_"; //for folders

    internal static bool IsHiddenFile(string fileName)
    {
        // Throws on a null name. An empty name is not hidden.
        if (fileName.StartsWith(HiddenFileInfoPrefix))
            return true;

        return false;
    }

    /// <summary>
    /// Tells whether the given file name represents a hidden drive directory.<br />
    /// Syncer apis used to have issues with special characters, including the '.' (dot) sign, used to represent hidden files like ".dotfile"  
    /// </summary>
    internal static bool IsHiddenDirectory(string directoryName)
    {
        if (directoryName.StartsWith(HiddenFileInfoPrefix) || directoryName.StartsWith(HiddenFileInfoDirectoryPrefix))
        {
            return true;
        }

        return false;
    }
}
