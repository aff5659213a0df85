/*
 * Categories for classifying failures, from cancellation and authentication through IO, ending
 * with CustomException and a generic Exception.
 */
namespace GalreRex.Mail.Wpf.Utils
{
    public enum ExceptionType
    {
        OperationCancelled,
        AuthenticationFailed,
        ConnectionFailed,
        AccessViolation,
        OutOfMemory,
        IOError,
        FileNotFound,
        CustomException,
        Exception
    }
}
