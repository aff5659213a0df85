using System.IO;

namespace Synchronizer.FileSystem.Extensions
{
    public static class DosDevicePathExtensions
    {
        private const string DosDevicePrefix = @"\\?\";
        private const string DosDeviceUncPrefix = @"\\?\UNC\";

        /// <summary>
        /// "C:\a\b" becomes "\\?\C:\a\b" and "\\server\share\a" becomes "\\?\UNC\server\share\a", so the
        /// path may be longer than the classic limit. A path that already has the prefix, and one that is
        /// not a drive or UNC path, is returned as it is.
        /// </summary>
        public static string ToDosDevicePath(this string path)
        {
            if (path.StartsWith(DosDevicePrefix))
            {
                return path;
            }

            if (path.StartsWith(@"\\"))
            {
                return DosDeviceUncPrefix + path.Substring(2);
            }

            bool isDrivePath = path.Length >= 3 && char.IsLetter(path[0]) && path[1] == ':' && (path[2] == '\\' || path[2] == '/');
            return isDrivePath ? DosDevicePrefix + path : path;
        }
    }
}
