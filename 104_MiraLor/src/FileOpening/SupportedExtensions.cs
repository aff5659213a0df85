namespace MiraLor.FileOpening
{
    using System.Collections.Generic;

    /// <summary>
    /// The file extensions (with their dot) that a program opens: the New page lists the templates of these types,
    /// the Home page the files shared with the user of these types.
    /// </summary>
    public class SupportedExtensions : ISupportedExtensions
    {
        public SupportedExtensions(IEnumerable<string> fileOpenExtensions)
        {
            FileOpenExtensions = fileOpenExtensions;
        }

        public IEnumerable<string> FileOpenExtensions { get; }
    }
}
