/*
 * Opens a modal window for choosing a calendar and turns the user's choice into a
 * CalendarIdentifier. SetOwner stores the window that later dialogs are parented to, and each
 * ShowDialog builds a fresh window and view model over a calendar tree data source.
 */
using MiraLor.Localization;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.Windows;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using System;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.WindowServices
{
    public class CalendarPickerWindowService : ICalendarPickerWindowService
    {
        private readonly ILocalization localization;
        private readonly Func<AccountType, ITreeViewDataSource> treeViewdataSourceFactory;
        private readonly ICalendarApplication application;
        /// <summary>
        /// Stays null until SetOwner is called, and in that case the dialog opens without an owner.
        /// </summary>
        private Window owner;

        public CalendarPickerWindowService(ILocalization localization, Func<AccountType, ITreeViewDataSource> treeViewdataSourceFactory, ICalendarApplication application)
        {
            this.localization = localization;
            this.treeViewdataSourceFactory = treeViewdataSourceFactory;
            this.application = application;
        }

        public void SetOwner(Window owner)
        {
            this.owner = owner;
        }

        public CalendarIdentifier ShowDialog(CalendarIdentifier selectedCalendar)
        {
            var calendarWindow = new CalendarPickerWindow { Owner = this.owner };
            var viewModel = new CalendarPickerViewModel(this.treeViewdataSourceFactory(AccountType.Calendar), CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Framework.ILogger>());

            calendarWindow.DataContext = viewModel;

            // A null selection opens the picker without preselecting a folder.
            if (selectedCalendar != null)
            {
                calendarWindow.SelectFolder(selectedCalendar);
            }

            var dialogResult = calendarWindow.ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true builds a result;
            // cancelling or closing the window returns null.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // The identifier pairs the selected item's account Id with the item's own Id.
                return new CalendarIdentifier(
                    viewModel.SelectedCalendarAccountItem.CalendarAccount.Account.Id,
                    viewModel.SelectedCalendarAccountItem.Id);
            }

            return null;
        }
    }
}
