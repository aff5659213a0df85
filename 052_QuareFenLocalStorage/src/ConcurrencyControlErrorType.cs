/*
 * Public codes for a key conflict: key already present, or changed or missing.
 */
namespace QuareFen.LocalStorage
{
    public enum ConcurrencyControlErrorType
    {
        KeyAlreadyExists = 0,
        KeyHasBeenModifiedOrDoesNotExist = 1,
    }
}
