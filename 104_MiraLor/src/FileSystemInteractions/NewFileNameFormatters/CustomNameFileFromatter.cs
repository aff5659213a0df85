/*
 * Formats new-file names, adding a space and a number only above index 1: "Doc" and ".txt" give
 * "Doc.txt" for 1 and "Doc 3.txt" for 3.
 */
namespace MiraLor.FileSystemInteractions.NewFileNameFormatters
{
    public class CustomNameFileFromatter : NewFileNameFormatter
    {
        public CustomNameFileFromatter(string fileName, string extension) : base(fileName, extension)
        {
        }

        public override string Format(int index)
        {
            return index > 1 ? $"{fileName} {index}{extension}" : fileName + extension;
        }
    }
}
