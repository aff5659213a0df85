/*
 * Manages the list of people invited to an appointment for a WPF dialog, with add, bulk-add,
 * delete, commit and remove-all commands that all work on one observable Invitees collection.
 * Assigning Invitees wires up change notifications, records the starting row count and snapshots
 * the list into the shared state manager, and HasChanges is measured against that baseline. Rows
 * with a blank address act as placeholders: adding selects or inserts one after the current
 * selection, and bulk adding fills such placeholders before it inserts new rows. Committing
 * validates first and may ask the user through an interaction request; it then drops invalid rows,
 * sets ShouldApplyChanges and raises CloseWindowEvent.
 */
namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using QuareFen.Wpf.Dialogs;
    using QuareFen.Wpf.InteractionRequest;
    using OfficeSuite.Calendar.Core;
    using OfficeSuite.Calendar.Common.Enums;
    using OfficeSuite.Calendar.Wpf.Collections;
    using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
    using OfficeSuite.Framework;
    using OfficeSuite.Localization.Resources;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Wpf.Events;
    using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
    using Prism.Commands;
    using Prism.Mvvm;
    using OfficeSuite.Calendar.Core.Services;

    using OfficeSuite.Organizer.Core.Models;

    public class AppointmentPeopleViewModel : BindableBase, IChangeable, IValidateable
    {
        /// <summary>
        /// Every invitee this class creates gets this same manager, which holds the initial and
        /// current mementos and the list of removed invitees.
        /// </summary>
        private readonly IInviteeViewModelStateManager inviteeViewModelStateManager;

        private readonly IEmailParserService emailParser;

        private readonly ILocalizationService localizationService;

        private readonly IAddressBookService addressBookService;

        private readonly ILogger logger;

        private readonly ICalendarApplication calendarApplication;

        /// <summary>
        /// Each command is built the first time its public property is read, and that one instance
        /// is reused afterwards.
        /// </summary>
        private readonly Lazy<DelegateCommand> addInviteeCommand;

        private readonly Lazy<DelegateCommand> addInviteeManualCommand;

        private readonly Lazy<DelegateCommand<MultipleItemsAddedEventArgs>> addMultipleInviteesCommand;

        private readonly Lazy<DelegateCommand<AppointmentInviteeViewModel>> deleteInviteeAndUpdateSelectionCommand;

        private readonly Lazy<DelegateCommand<AppointmentInviteeViewModel>> deleteInviteeCommand;

        private ObservableCollection<AppointmentInviteeViewModel> invitees;

        /// <summary>
        /// Row count at the last baseline, which is set when Invitees is assigned or
        /// ClearHasChanges runs. HasChanges is true whenever the current count differs from it.
        /// </summary>
        private int initialInviteesCount;

        private AppointmentInviteeViewModel selectedInvitee;

        private readonly Lazy<ICommand> commitChangesCommand, removeAttendeesCommand;

        public event EventHandler CloseWindowEvent;

        /// <summary>
        /// Gets the request for the interaction between viewmodel and view.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ConfirmationSaveWithoutInfomartionInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        public AppointmentPeopleViewModel(
            IInviteeViewModelStateManager inviteeViewModelStateManager,
            IEmailParserService emailParser,
            ILocalizationService localizationService,
            ILogger logger,
            IEnumerable<AppointmentInviteeViewModel> invitees,
            ICalendarApplication calendarApplication,
            string organizer,
            bool canEdit)
        {
            this.inviteeViewModelStateManager = inviteeViewModelStateManager;
            this.emailParser = emailParser;
            this.localizationService = localizationService;
            this.logger = logger;
            this.calendarApplication = calendarApplication;

            // A snapshot is taken here only when a list is supplied; assigning Invitees below
            // takes another one through ConfigureInvitees.
            if (invitees != null)
            {
                this.SaveState(invitees);
            }

            // This goes through the Invitees setter, so it also hooks collection and row
            // notifications and sets the baseline count.
            this.Invitees = new ObservableAppointmentInviteesCollection(invitees);
            this.Organizer = organizer;
            this.CanEdit = canEdit;
            this.addInviteeCommand = new Lazy<DelegateCommand>(() => new DelegateCommand(this.AddInvitee));
            this.addInviteeManualCommand = new Lazy<DelegateCommand>(() => new DelegateCommand(() => this.AddInviteeManual()));
            this.addMultipleInviteesCommand = new Lazy<DelegateCommand<MultipleItemsAddedEventArgs>>(() => new DelegateCommand<MultipleItemsAddedEventArgs>(this.AddMultipleInvitees));
            this.deleteInviteeAndUpdateSelectionCommand = new Lazy<DelegateCommand<AppointmentInviteeViewModel>>(() => new DelegateCommand<AppointmentInviteeViewModel>(x => this.DeleteInvitee(x, true)));
            this.deleteInviteeCommand = new Lazy<DelegateCommand<AppointmentInviteeViewModel>>(() => new DelegateCommand<AppointmentInviteeViewModel>(x => this.DeleteInvitee(x, false)));
            // The commit task is passed to Forget with the logger rather than awaited, because the
            // DelegateCommand action is synchronous.
            this.commitChangesCommand = new Lazy<ICommand>(() => new DelegateCommand(() => this.CommitChanges().Forget(logger)));
            this.removeAttendeesCommand = new Lazy<ICommand>(() => new DelegateCommand(() => this.RemoveAttendees()));
        }

        public bool HasInvitees
        {
            get { return this.Invitees.Any(); }
        }

        public bool HadInitialInvitees
        {
            // Reads the cloned snapshot made by SaveState, so it reflects the rows as they were
            // when Invitees was last assigned, not the current rows.
            get { return this.inviteeViewModelStateManager.InviteesInitialMemento.State.Any(); }
        }

        public ObservableCollection<AppointmentInviteeViewModel> Invitees
        {
            get
            {
                return this.invitees;
            }

            set
            {
                this.invitees = value;
                this.ConfigureInvitees();
            }
        }

        public ICommand AddInviteeCommand
        {
            get { return this.addInviteeCommand.Value; }
        }

        public ICommand AddInviteeManualCommand
        {
            get { return this.addInviteeManualCommand.Value; }
        }

        public ICommand AddMultipleInviteesCommand
        {
            get { return this.addMultipleInviteesCommand.Value; }
        }

        public ICommand DeleteInviteeAndUpdateSelectionCommand
        {
            get { return this.deleteInviteeAndUpdateSelectionCommand.Value; }
        }

        public ICommand DeleteInviteeCommand
        {
            get { return this.deleteInviteeCommand.Value; }
        }

        public ICommand CommitChangesCommand
        {
            get { return this.commitChangesCommand.Value; }
        }

        public ICommand RemoveAttendeesCommand
        {
            get { return this.removeAttendeesCommand.Value; }
        }

        public bool HasChanges
        {
            get
            {
                // A different count means rows were added or removed. For example, with a baseline
                // of 3 and one row deleted, the count is 2, so the result is true without checking
                // any row. When the counts match, each row's own flag decides.
                if (this.initialInviteesCount != this.invitees.Count)
                {
                    return true;
                }

                return this.Invitees.Any(x => x.HasChanges);
            }
        }

        public bool IsValid
        {
            get
            {
                // An empty list counts as valid, because All over no items is true.
                return this.Invitees.All(x => x.IsValid);
            }
        }

        public bool ShouldApplyChanges { get; private set; }

        public AppointmentInviteeViewModel SelectedInvitee
        {
            get
            {
                return this.selectedInvitee;
            }

            set
            {
                this.selectedInvitee = value;
                this.RaisePropertyChanged("SelectedInvitee");
            }
        }

        private int CurrentSelectionIndex
        {
            // -1 when nothing is selected or the selected row is no longer in the list.
            get { return this.Invitees.IndexOf(this.SelectedInvitee); }
        }

        private int NextSelectionIndex
        {
            // 0 when nothing is selected, so adding without a selection targets the top of the
            // list.
            get { return this.Invitees.IndexOf(this.SelectedInvitee) + 1; }
        }

        public string Organizer { get; }

        public bool CanEdit { get; }

        /// <summary>
        /// Makes the current rows the new baseline for HasChanges; the mementos in the state
        /// manager are left unchanged.
        /// </summary>
        public void ClearHasChanges()
        {
            this.initialInviteesCount = this.Invitees.Count;

            foreach (var invitee in this.Invitees)
            {
                invitee.ClearHasChanges();
            }
        }

        /// <summary>
        /// Returns false only when the list is not empty, every row is invalid and the user answers
        /// anything but Yes. Otherwise invalid rows are dropped. With 3 rows of which 1 is invalid,
        /// there is no prompt and that row is removed. With all 3 invalid and a Yes answer, the
        /// list ends up empty. An empty list passes without a prompt.
        /// </summary>
        private async Task<bool> Validate()
        {
            var isValid = true;
            if (this.Invitees.Count > 0)
            {
                if (this.Invitees.All(x => !x.IsValid))
                {
                    var args = new Notification(
                        OfficeStrings.OSM_Calendar_Appointment_NoAtendees_Title,
                        OfficeStrings.OSM_Calendar_Appointment_NoAtendees);

                    var result = await this.ConfirmationSaveWithoutInfomartionInteraction.RaiseAsync(args);
                    if (result != MessageBoxResult.Yes)
                    {
                        isValid = false;
                    }
                }
            }

            if (isValid)
            {
                this.Invitees.RemoveAll(x => !x.IsValid);
                // The selection is cleared because the selected row may just have been removed.
                this.SelectedInvitee = null;
            }

            return isValid;
        }

        public void IncrementSelection()
        {
            if (this.SelectedInvitee != null)
            {
                var index = this.Invitees.IndexOf(this.SelectedInvitee);
                // Moves only while a later row exists, so the last row stays selected. A selection
                // that is not in the list gives -1, and nothing happens.
                if (index >= 0 && index < this.Invitees.Count - 1)
                {
                    var nextInvitee = this.Invitees.ElementAt(index + 1);
                    this.SelectedInvitee = nextInvitee;
                }
            }
        }

        public void DecrementSelection()
        {
            if (this.SelectedInvitee != null)
            {
                var index = this.Invitees.IndexOf(this.SelectedInvitee);
                // Stops at the first row and does not wrap to the end.
                if (index > 0 && index < this.Invitees.Count)
                {
                    var nextInvitee = this.Invitees.ElementAt(index - 1);
                    this.SelectedInvitee = nextInvitee;
                }
            }
        }

        /// <summary>
        /// Reuses the row just below the selection if its address is blank; otherwise a new blank
        /// row is inserted there. For example, with rows [A, B] and A selected, index 1 holds B,
        /// which has an address, so a new blank row is inserted at 1 and selected. When the last
        /// row is selected, or the list is empty, the new row is appended instead.
        /// </summary>
        private void AddInvitee()
        {
            if (this.NextSelectionIndex < this.Invitees.Count)
            {
                var nextInvitee = this.Invitees.ElementAt(this.NextSelectionIndex);
                // Selecting an existing blank row below avoids stacking a second placeholder.
                if (nextInvitee != null && string.IsNullOrWhiteSpace(nextInvitee.EmailAddress.Address))
                {
                    this.SelectedInvitee = nextInvitee;
                    return;
                }

                var invitee = this.CreateInvitee();
                // NextSelectionIndex still uses the old selection here, because SelectedInvitee
                // changes only on the next line.
                this.Invitees.Insert(this.NextSelectionIndex, invitee);
                this.SelectedInvitee = invitee;
                this.RaisePropertyChanged("HasInvitees");
                this.RaisePropertyChanged("HasChanges");
            }
            else
            {
                this.AddInviteeManual();
            }
        }

        /// <summary>
        /// Always appends at the end, whatever is selected.
        /// </summary>
        private void AddInviteeManual()
        {
            var invitee = this.CreateInvitee();

            this.Invitees.Add(invitee);
            this.SelectedInvitee = invitee;
            this.RaisePropertyChanged("HasInvitees");
            this.RaisePropertyChanged("HasChanges");
        }

        private AppointmentInviteeViewModel CreateInvitee()
        {
            return new AppointmentInviteeViewModel(this.emailParser, this.inviteeViewModelStateManager, this.calendarApplication);
        }

        /// <summary>
        /// The nested initializer writes Address into the EmailAddress object the constructor
        /// created; it does not assign a new object. These rows also get IsInitialEmailAdded set.
        /// </summary>
        private AppointmentInviteeViewModel CreateInvitee(string email)
        {
            return new AppointmentInviteeViewModel(this.emailParser, this.inviteeViewModelStateManager, this.calendarApplication)
            {
                EmailAddress = { Address = email },
                IsInitialEmailAdded = true
            };
        }

        /// <summary>
        /// Returns rows with a null or blank address in the inclusive range startIndex to endIndex,
        /// where a negative endIndex means the last row. For example, with 5 rows, start 1 and end
        /// 3, it skips 1 and takes 3 - 1 + 1 = 3, giving rows 1 to 3. A negative startIndex skips
        /// nothing, and the count is then measured from 0.
        /// </summary>
        private List<AppointmentInviteeViewModel> GetEmptyInvitees(int startIndex, int endIndex)
        {
            if (endIndex < 0)
            {
                endIndex = this.Invitees.Count - 1;
            }

            var emptyInvitees = new List<AppointmentInviteeViewModel>();

            var invitees = this.Invitees
                .Skip(startIndex)
                .Take(endIndex - Math.Max(startIndex, 0) + 1).ToArray();

            for (var i = 0; i < invitees.Count(); i++)
            {
                var invitee = invitees[i];
                if (string.IsNullOrWhiteSpace(invitee.EmailAddress?.Address))
                {
                    emptyInvitees.Add(invitee);
                }
            }

            return emptyInvitees;
        }

        /// <summary>
        /// Places several addresses starting at the selection. It first fills blank rows up to the
        /// next row that already has an address, then inserts the rest after the last filled row.
        /// For example, with rows [A, blank, blank, B], A selected and addresses x, y, z: B is at
        /// 3, so the blanks at 1 and 2 get x and y and y becomes selected. Then z is inserted at 3,
        /// giving [A, x, y, z, B] with z selected.
        /// </summary>
        private void AddMultipleInvitees(MultipleItemsAddedEventArgs args)
        {
            var next = this.Invitees.Skip(this.CurrentSelectionIndex + 1)
                   .FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.EmailAddress?.Address));

            // -1 when no later row has an address, which makes the search for blanks run to the
            // end of the list.
            var nextInvitedIndex = this.Invitees.IndexOf(next);
            var emptyInvitees = this.GetEmptyInvitees(this.CurrentSelectionIndex, nextInvitedIndex);
            var emails = args.Items.ToArray();

            if (emptyInvitees.Any())
            {
                int i;
                for (i = 0; i < emptyInvitees.Count && i < emails.Length; i++)
                {
                    var email = emails.ElementAt(i);
                    // A null address stops the filling, and i then marks where the leftover
                    // addresses begin.
                    if (email == null)
                    {
                        break;
                    }

                    var invitee = this.CreateInvitee(email);

                    var index = this.Invitees.IndexOf(emptyInvitees[i]);
                    // Setting by index raises a Replace change on the ObservableCollection, so the
                    // CollectionChanged handler refreshes HasInvitees, HasChanges and IsValid.
                    this.Invitees[index] = invitee;
                    this.SelectedInvitee = invitee;
                }

                var remaining = emails.Skip(i).ToArray();
                // NextSelectionIndex now points just after the last filled row, so the leftovers
                // follow it.
                this.InsertNewInvitees(remaining, this.NextSelectionIndex);
            }
            else
            {
                this.InsertNewInvitees(emails, this.NextSelectionIndex);
            }

            this.RaisePropertyChanged("HasInvitees");
            this.RaisePropertyChanged("HasChanges");
        }

        /// <summary>
        /// Inserting at index and then advancing it keeps the addresses in their given order. Once
        /// index is past the end of the list, the remaining rows are appended. Each new row is
        /// selected in turn, so the last one ends up selected.
        /// </summary>
        private void InsertNewInvitees(string[] emails, int index)
        {
            foreach (var email in emails)
            {
                var invitee = this.CreateInvitee(email);
                if (index < this.Invitees.Count)
                {
                    this.Invitees.Insert(index, invitee);
                    index++;
                }
                else
                {
                    this.Invitees.Add(invitee);
                }

                this.SelectedInvitee = invitee;
            }
        }

        /// <summary>
        /// With updateSelection, the previous row becomes selected, and deleting the first row
        /// selects the last row instead. A row that is not found leaves the selection unchanged.
        /// The deleted row is then added to the state manager's RemovedInvitees.
        /// </summary>
        private void DeleteInvitee(AppointmentInviteeViewModel invitee, bool updateSelection)
        {
            var index = this.Invitees.IndexOf(invitee);
            if (updateSelection)
            {
                if (index > 0)
                {
                    var nextInvitee = this.Invitees.ElementAt(index - 1);
                    this.SelectedInvitee = nextInvitee;
                }
                else if (index == 0)
                {
                    var lastInvitee = this.Invitees.LastOrDefault();
                    this.SelectedInvitee = lastInvitee;
                }
            }

            this.Invitees.Remove(invitee);
            this.inviteeViewModelStateManager.RemovedInvitees.Add(invitee);
            this.RaisePropertyChanged("HasInvitees");
            this.RaisePropertyChanged("HasChanges");
        }

        /// <summary>
        /// The initial memento holds clones, so later edits to rows do not reach it. The current
        /// memento holds a new ObservableCollection over the same row instances.
        /// </summary>
        private void SaveState(IEnumerable<AppointmentInviteeViewModel> invitees)
        {
            this.inviteeViewModelStateManager.InviteesInitialMemento = new Memento<List<AppointmentInviteeViewModel>>(invitees.Select(x => x.Clone() as AppointmentInviteeViewModel).ToList());
            this.inviteeViewModelStateManager.InviteesCurrentMemento = new Memento<ObservableCollection<AppointmentInviteeViewModel>>(new ObservableCollection<AppointmentInviteeViewModel>(invitees));
        }

        /// <summary>
        /// Runs on every assignment of Invitees. Row PropertyChanged handlers are attached to the
        /// rows present at this moment, and the baseline count and snapshot are reset.
        /// </summary>
        private void ConfigureInvitees()
        {
            this.invitees.CollectionChanged += (sender, args) =>
            {
                this.RaisePropertyChanged("HasInvitees");
                this.RaisePropertyChanged("HasChanges");
                this.RaisePropertyChanged("IsValid");
            };

            foreach (var invitee in this.invitees)
            {
                invitee.PropertyChanged += this.InviteeOnPropertyChanged;
            }

            this.initialInviteesCount = this.invitees.Count;
            this.SaveState(this.invitees);
        }

        private void InviteeOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("HasChanges");
        }

        /// <summary>
        /// If the user declines during validation, nothing is set and the window stays open.
        /// </summary>
        private async Task CommitChanges()
        {
            if (await this.Validate())
            {
                this.ShouldApplyChanges = true;
                this.CloseWindowEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the list without validating or prompting and still sets ShouldApplyChanges, so
        /// whoever handles CloseWindowEvent sees no invitees with changes to apply.
        /// </summary>
        private void RemoveAttendees()
        {
            this.Invitees.Clear();
            this.ShouldApplyChanges = true;
            this.CloseWindowEvent?.Invoke(this, EventArgs.Empty);
        }

    }
}
