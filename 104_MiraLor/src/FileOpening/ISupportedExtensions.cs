/*
 * Lists the file extensions that can be opened.
 */
namespace MiraLor.FileOpening
{
    using System.Collections.Generic;

    public interface ISupportedExtensions
    {
        IEnumerable<string> FileOpenExtensions { get; }
    }
}
