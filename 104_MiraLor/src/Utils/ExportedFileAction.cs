/*
 * What to do with an exported file: close it, open it, or open its location.
 */
namespace MiraLor.Utils
{
    public enum ExportedFileAction
    {
        Close = 0,
        Open = 1,
        OpenFileLocation = 2
    }
}
