/*
 * Message list display modes, list or grid; None is zero.
 */
namespace GalreRex.Mail.Wpf.Core
{
    public enum ListViewType
    {
        None = 0,
        List,
        Grid
    }
}
