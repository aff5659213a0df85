namespace OfficeSuite.Calendar.Wpf.Views.Appointments
{
    /// <summary>
    /// The calendar reading pane ribbon context menu type.
    /// </summary>
    public enum CalendarRibbonContextMenuType
    {
        /// <summary>
        /// The link context menu.
        /// </summary>
        LinkContextMenu,

        /// <summary>
        /// The insert menu.
        /// </summary>
        Insert,

        /// <summary>
        /// The go-to-web-page menu.
        /// </summary>
        GoToWebpage,
    }
}
