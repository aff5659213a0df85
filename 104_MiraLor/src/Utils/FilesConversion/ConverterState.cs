/*
 * Names five converter stages, and Idle is 0, so it is the default value.
 */
namespace MiraLor.Utils.FilesConversion
{
    public enum ConverterState
    {
        Idle,
        Uploading,
        Converting,
        ConvertingToFormat,
        Downloading
    }
}
