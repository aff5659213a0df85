namespace MiraLor.Utils
{
    /// <summary>
    /// The name of a document as a prompt shows it (the PDF window's "save changes to …?"): the
    /// file's name without its folder.
    /// </summary>
    public class FileNameFormatter
    {
        public string Format(string fileName)
        {
            return System.IO.Path.GetFileName(fileName);
        }
    }
}
