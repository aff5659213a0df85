/*
 * Folder node built with its tree observer switched off and with no children. Its check state is a
 * plain auto-property, so setting it stores the value on this node alone.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView
{
    internal class CalendarFolderComparerViewModel : CalendarFolderViewModel
    {
        public CalendarFolderComparerViewModel(
            ILogger logger,
            IObserver<TreeEventArgs> treeObserver,
            ICalendarApplication application,
            Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel> calendarFolderViewModelFactory,
            ICalendarAccount calendarAccount,
            Folder folder)
            : base(logger, treeObserver, application, calendarFolderViewModelFactory, calendarAccount, false, folder)
        { }

        public override bool? IsChecked { get; set; }

        /// <summary>
        /// Returning an empty sequence means this node never shows subfolders, whatever the folder
        /// holds.
        /// </summary>
        public override IEnumerable<AccountItemViewModel> LoadChildren()
        {
            return Enumerable.Empty<AccountItemViewModel>();
        }
    }
}
