using System;

namespace MiraLor.Exceptions
{
    /// <summary>
    /// Thrown when a recents file cannot be read; keeps the file's name so the caller can report or reset it.
    /// </summary>
    [Serializable]
    public class RecentFilesLoadingException : Exception
    {
        public RecentFilesLoadingException(string message, string fileName, Exception inner)
            : base(message, inner)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
