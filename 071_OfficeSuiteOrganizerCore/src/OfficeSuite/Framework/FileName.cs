using System.IO;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// A file name made of a name without extension and an extension (with its dot), such as a
    /// mail subject saved as ".eml"; characters that a file name cannot hold become '_'.
    /// </summary>
    public class FileName
    {
        public FileName(string name)
            : this(Path.GetFileNameWithoutExtension(name), Path.GetExtension(name))
        {
        }

        public FileName(string withoutExtension, string extension)
        {
            WithoutExtension = string.Join("_", (withoutExtension ?? string.Empty).Split(Path.GetInvalidFileNameChars()));
            Extension = extension ?? string.Empty;
        }

        public string WithoutExtension { get; }

        public string Extension { get; }

        public string Name => WithoutExtension + Extension;
    }
}
