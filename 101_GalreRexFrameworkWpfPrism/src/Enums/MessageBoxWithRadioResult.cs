/*
 * Result pairing OK with the first or second option, or Cancel; None means no result.
 */
namespace GalreRex.Framework.Wpf.Prism.Enums
{
    public enum MessageBoxWithRadioResult
    {
        None = 0,
        OkFirst = 1,
        OkSecond = 2,
        Cancel = 3
    }
}
