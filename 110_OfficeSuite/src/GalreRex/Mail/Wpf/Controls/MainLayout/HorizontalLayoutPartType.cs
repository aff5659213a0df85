/*
 * Names the parts of the horizontal main layout; None comes first, so it is the enum default.
 */
namespace GalreRex.Mail.Wpf.Controls.MainLayout
{
    public enum HorizontalLayoutPartType
    {
        None,
        AccountItems,
        MailListView,
        MailViewer,
        RightThumb,
        LeftThumb,
        Banderol
    }
}
