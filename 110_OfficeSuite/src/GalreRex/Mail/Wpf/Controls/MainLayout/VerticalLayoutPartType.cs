/*
 * Names the parts of the vertical main layout, including separate vertical and horizontal thumbs;
 * None is the default.
 */
namespace GalreRex.Mail.Wpf.Controls.MainLayout
{
    public enum VerticalLayoutPartType
    {
        None,
        AccountItems,
        MailListView,
        MailViewer,
        VerticalThumb,
        HorizontalThumb,
        Banderol
    }
}
