/*
 * Result of a checkbox dialog: OK with or without the check, or Cancel.
 */
namespace GalreRex.Framework.Wpf.Prism.Enums
{
    public enum MessageBoxWithCheckResult
    {
        None = 0,
        OkNotChecked = 1,
        OkChecked = 2,
        Cancel = 3
    }
}
