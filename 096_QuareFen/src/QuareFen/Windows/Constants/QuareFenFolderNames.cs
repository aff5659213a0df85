/*
 * Folder names for application data, kept apart for packaged and unpackaged installs, plus logs.
 */
namespace QuareFen.Windows.Constants;

public static class QuareFenFolderNames
{
    public const string AppDataPackaged = "QuareFenUwp";
    public const string AppDataUnpackaged = "QuareFen";
    public const string Logs = "Logs";
}
