/*
 * Exception type with the three usual constructors: empty, message only, and message plus inner
 * exception, each forwarded unchanged to the base Exception.
 */
namespace MiraLor.Exceptions
{
    public class FileChangedDuringCopyException : Exception
    {
        public FileChangedDuringCopyException()
        {
        }

        public FileChangedDuringCopyException(string message)
            : base(message)
        {
        }

        public FileChangedDuringCopyException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
