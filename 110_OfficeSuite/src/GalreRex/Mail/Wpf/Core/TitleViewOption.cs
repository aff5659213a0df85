/*
 * Chooses whether a title shows the sender or the recipients; None is zero.
 */
namespace GalreRex.Mail.Wpf.Core
{
    public enum TitleViewOption
    {
        None = 0,
        Sender,
        Recipients
    }
}
