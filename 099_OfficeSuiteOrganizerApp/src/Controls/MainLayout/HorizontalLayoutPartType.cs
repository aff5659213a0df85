/*
 * Identifies the parts of the horizontal layout, including left and right thumbs; None is the zero
 * default.
 */
namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public enum HorizontalLayoutPartType
    {
        None,
        AccountItems,
        ItemsListView,
        ItemViewer,
        RightThumb,
        LeftThumb,
        Banderol,
    }
}
