/*
 * Distinguishes horizontal layouts for mail and for contacts; None is the zero default.
 */
namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public enum HorizontalLayoutType
    {
        None,
        Mail,
        Contacts,
    }
}
