/*
 * Identifies the parts of the vertical layout, with separate vertical and horizontal thumbs; None
 * is the zero default.
 */
namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public enum VerticalLayoutPartType
    {
        None,
        AccountItems,
        MailListView,
        MailViewer,
        VerticalThumb,
        HorizontalThumb,
        Banderol,
    }
}
