/*
 * Named user folders such as Downloads, Documents and Screenshots; Downloads is the default zero
 * value.
 */
namespace MiraLor.Utils
{
    public enum KnownFolder
    {
        Downloads,
        Documents,
        Desktop,
        Pictures,
        Screenshots
    }
}
