/*
 * Holds the drive cache directory name and the desktop.ini file name as constants.
 */
namespace Synchronizer.FileSystem
{
    public static class SpecialNames
    {
        public const string DriveCacheDirectory = ".telrezo.cache";
        public const string DesktopIni = "desktop.ini";
    }
}
