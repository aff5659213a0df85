/*
 * Outcome codes of a key-value service call; NoError is zero, the default.
 */
namespace QuareFen.LocalStorage
{
    internal enum KeyValueServiceError
    {
        NoError = 0,
        KeyNotFound = 1,
        KeyAlreadyExists = 2,
        KeyHasBeenModifiedOrDoesNotExist = 3,
    }
}
