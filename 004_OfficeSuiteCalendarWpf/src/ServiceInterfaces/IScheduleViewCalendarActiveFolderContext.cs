namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces
{
    using System;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;

    /// <summary>
    /// Schedule view account information context.
    /// </summary>
    public interface IScheduleViewCalendarActiveFolderContext : IScheduleViewAccountContext
    {
        /// <summary>
        /// Occurs when the active folder id changes.
        /// </summary>
        event EventHandler ActiveFolderIdChanged;

        /// <summary>
        /// Sets the active folder identifier.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        void SetActiveFolderId(ulong folderId);
    }
}
