using System;

namespace MiraLor.FileSavers.Exeptions
{
    /// <summary>
    /// Thrown when a file is to be saved under a key that another instance of the application
    /// already has open.
    /// </summary>
    public class FileAlreadyOpenedInAnotherInstanceExeption : Exception
    {
        public FileAlreadyOpenedInAnotherInstanceExeption(string message) : base(message)
        {
        }
    }
}
