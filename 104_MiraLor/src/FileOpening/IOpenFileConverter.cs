/*
 * Decides from a file name, path or iWork extension whether a file should be converted before
 * opening, gets confirmation to convert and open a source file, and converts a source path
 * asynchronously to a string result.
 */
using System.Threading.Tasks;

namespace MiraLor.FileOpening
{
    public interface IOpenFileConverter
    {
        bool ShouldConvert(string fileName);
        string[] AppleiWorkFileExtensions { get; }

        bool ShouldConvertiWorkFile(string extension);
        bool NeedsConversion(string filePath);
        bool ConfirmConvertAndOpen(string sourceFileName);
        Task<string> ConvertAsync(string sourceFilePath);
    }
}
