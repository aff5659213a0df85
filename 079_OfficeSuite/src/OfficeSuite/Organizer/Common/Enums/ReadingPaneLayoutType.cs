/*
 * Lists the two reading pane layouts: vertical and horizontal.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum ReadingPaneLayoutType
    {
        /// <summary>
        /// Value zero, so an unset field defaults here.
        /// </summary>
        VerticalLayout,
        HorizontalLayout
    }
}
