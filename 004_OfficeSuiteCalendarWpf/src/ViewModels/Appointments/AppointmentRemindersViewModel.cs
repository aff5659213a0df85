/*
 * Backs a dialog that edits an appointment's reminder list. Its commands add default reminders up
 * to a limit, delete one, or finish by keeping the list or clearing it. Both finishing commands
 * set ShouldApplyChanges and raise CloseWindowEvent, so the owner can read the flag to decide
 * whether to apply AppointmentReminders.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

public class AppointmentRemindersViewModel : BindableBase
{
    private const int DefaultMaxRemindersCount = 5;

    private readonly int maxRemindersCount;

    /// <summary>
    /// Each command is created on the first read of its property.
    /// </summary>
    private readonly Lazy<DelegateCommand<bool?>> addReminderCommand;
    private readonly Lazy<DelegateCommand<AppointmentReminderViewModel>> deleteReminderCommand;
    private readonly Lazy<ICommand> commitChangesCommand;
    private readonly Lazy<ICommand> removeRemindersCommand;

    public AppointmentRemindersViewModel(
        IEnumerable<AppointmentReminderViewModel> reminders,
        bool isAllDay,
        bool canEdit,
        int maxRemindersCount = DefaultMaxRemindersCount)
    {
        // The collection is new but holds the caller's reminder objects, so edits to an item reach
        // the caller's instance.
        AppointmentReminders = new ObservableCollection<AppointmentReminderViewModel>(reminders);
        IsAllDay = isAllDay;
        CanEdit = canEdit;
        this.maxRemindersCount = maxRemindersCount;
        
        // The parameter must be a non-null bool; it chooses the all-day defaults instead of the
        // IsAllDay property.
        addReminderCommand = new Lazy<DelegateCommand<bool?>>(() => new DelegateCommand<bool?>(x => this.AddReminder(x!.Value)));
        deleteReminderCommand = new Lazy<DelegateCommand<AppointmentReminderViewModel>>(() => new DelegateCommand<AppointmentReminderViewModel>(this.DeleteReminder));
        commitChangesCommand = new Lazy<ICommand>(() => new DelegateCommand(this.CommitChanges));
        removeRemindersCommand = new Lazy<ICommand>(() => new DelegateCommand(this.RemoveReminders));
    }

    public int MaxRemindersCount => maxRemindersCount;
    
    public ObservableCollection<AppointmentReminderViewModel> AppointmentReminders { get; set; }

    public ICommand CommitChangesCommand => commitChangesCommand.Value;
    
    public ICommand RemoveRemindersCommand => removeRemindersCommand.Value;

    public ICommand AddReminderCommand => addReminderCommand.Value;

    public ICommand DeleteReminderCommand => deleteReminderCommand.Value;
    
    private void AddReminder(bool isAllDay)
    {
        // Once the count reaches the limit (5 by default), adding does nothing.
        if (maxRemindersCount > AppointmentReminders.Count)
        {
            var reminder = AppointmentReminderViewModel.GetDefaultReminder(isAllDay);
            AppointmentReminders.Add(reminder);
        }
    }
    
    /// <summary>
    /// Removes by reference, not Equals, because two reminders with the same timing are
    /// Equals-equal; only the first match is removed.
    /// </summary>
    private void DeleteReminder(AppointmentReminderViewModel reminder)
    {
        for (var i = 0; i < AppointmentReminders.Count; i++)
        {
            if (ReferenceEquals(AppointmentReminders[i], reminder))
            {
                AppointmentReminders.RemoveAt(i);
                return;
            }
        }
    }
    
    private void CommitChanges()
    {
        ShouldApplyChanges = true;
        CloseWindowEvent?.Invoke(this, EventArgs.Empty);
    }
    
    private void RemoveReminders()
    {
        // The list is cleared before the flag is set, so applying results in no reminders.
        AppointmentReminders.Clear();
        ShouldApplyChanges = true;
        CloseWindowEvent?.Invoke(this, EventArgs.Empty);
    }
    
    public bool ShouldApplyChanges { get; private set; }
    
    public bool IsAllDay { get; set; }
    
    public bool CanEdit { get; }
    
    public event EventHandler CloseWindowEvent;
}
