namespace MiraLor.FileSystemInteractions.NewFileNameFormatters
{
    /// <summary>
    /// Interface that describes the format of a new file name
    /// </summary>
    public interface IFileNameFormatter
    {
        /// <summary>
        /// Formats the new filename based on the value of the index
        /// </summary>
        /// <param name="index">The unique index</param>
        /// <returns>The formated file name</returns>
        string Format(int index);
    }
}
