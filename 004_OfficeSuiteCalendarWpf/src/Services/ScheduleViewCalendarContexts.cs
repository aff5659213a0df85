/*
 * Schedule view contexts that select the account's default calendar folder whenever an account
 * becomes active. Both classes run the base account change first and then read ActiveAccount. The
 * active folder context also lets callers choose a folder by number afterwards.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Wpf.Services
{
    internal class ScheduleViewCalendarDefaultFolderContext : ScheduleViewAccountContext 
    {
        public ScheduleViewCalendarDefaultFolderContext(ICalendarApplication application)
            : base(application)
        {
        }

        public override void SetActiveAccount(Account account)
        {
            base.SetActiveAccount(account);

            // Reads ActiveAccount as the base left it, not the argument. A non-calendar account
            // leaves the folder id as it was.
            if (ActiveAccount is ICalendarAccount calendarAccount)
            {
                Folder folderCalendar = calendarAccount.Folders.GetDefaultFolder();
                // With no default folder, the previous ActiveFolderId stays.
                if (folderCalendar != null)
                {
                    ActiveFolderId = folderCalendar.Id;
                }
            }
        }
    }
    
    internal class ScheduleViewCalendarActiveFolderContext : ScheduleViewAccountContext, IScheduleViewCalendarActiveFolderContext, 
        Organizer.Wpf.Controls.ScheduleView.Services.IScheduleViewAccountContext
    {
        public ScheduleViewCalendarActiveFolderContext(ICalendarApplication application)
            : base(application)
        {
        }

        public override void SetActiveAccount(Account account)
        {
            base.SetActiveAccount(account);

            //Set default folder of account
            if (ActiveAccount is ICalendarAccount calendarAccount)
            {
                Folder folderCalendar = calendarAccount.Folders.GetDefaultFolder();
                // With no default folder, the previous ActiveFolderId stays.
                if (folderCalendar != null)
                {
                    ActiveFolderId = folderCalendar.Id;
                }
            }
        }

        public void SetActiveFolderId(int folderId)
        {
            // The int is cast to ulong, which is unchecked by default, so -1 would become
            // 18446744073709551615.
            this.ActiveFolderId = (ulong)folderId;
        }
    }
}
