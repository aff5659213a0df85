/*
 * Visibility modes for a show-password button: never, always or automatic, with Never as the
 * default.
 */
namespace MiraLor.Controls
{
    public enum ShowPasswordButtonVisibilityMode
    {
        Never,
        Always,
        Auto
    }
}
