/*
 * Exception with no extra state; it can be created empty or with a message passed to the base
 * class.
 */
using System;
namespace MiraLor.FileSystemInteractions
{
    public class RecoveryFilesMangerKeyAlreadyAddedException : Exception
    {
        public RecoveryFilesMangerKeyAlreadyAddedException() { }

        public RecoveryFilesMangerKeyAlreadyAddedException(string message): base(message) { }
    }
}
