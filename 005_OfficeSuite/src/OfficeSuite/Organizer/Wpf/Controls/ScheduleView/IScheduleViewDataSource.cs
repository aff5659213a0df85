/*
 * Defines the contract a schedule view reads appointments from. A non-generic interface carries
 * change events and lookups that return IAppointmentData, and a generic one adds observable
 * collections and redeclares each lookup with `new` to return the concrete appointment type.
 * Events come in two parallel sets, one for Appointments and one for CheckedFolderAppointments. An
 * implementer of the generic interface must satisfy both the base and the `new` signatures, for
 * instance by implementing the base ones explicitly.
 */
using OfficeSuite.Organizer.Common.Data;

using TimeOfDay = System.TimeSpan;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView {
    using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.EventArguments;
    using OfficeSuite.Organizer.Wpf.Data;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using OfficeSuite.Organizer.Wpf.Messages;

    public interface IScheduleViewDataSource {
        event EventHandler<AppointmentsModifiedEventArgs> AppointmentsEditing;
        event EventHandler<AppointmentsModifiedEventArgs> AppointmentsEdited;
        event EventHandler<AppointmentsAddedEventArgs> AppointmentsAdded;
        event EventHandler<AppointmentsRemovedEventArgs> AppointmentsRemoved;

        /// <summary>
        /// These four events mirror the four above, for the appointments of checked folders.
        /// </summary>
        event EventHandler<AppointmentsModifiedEventArgs> CheckedFolderAppointmentsEditing;
        event EventHandler<AppointmentsModifiedEventArgs> CheckedFolderAppointmentsEdited;
        event EventHandler<AppointmentsAddedEventArgs> CheckedFolderAppointmentsAdded;
        event EventHandler<AppointmentsRemovedEventArgs> CheckedFolderAppointmentsRemoved;

        /// <summary>
        /// The recurrenceId parameter is a long, the same type as IAppointmentData.RecurrenceId.
        /// </summary>
        IAppointmentData GetByComponentId(Account account, string componentId, long recurrenceId);
        IAppointmentData GetByComponentId(Account account, string componentId);

        /// <summary>
        /// folderId is a plain ulong while IAppointmentData.FolderId is nullable, so these
        /// overloads cannot ask for an appointment with no folder.
        /// </summary>
        IAppointmentData GetByComponentIdAndFolder(Account account, string componentId, ulong folderId);
        IAppointmentData GetByComponentIdAndFolder(Account account, string componentId, ulong folderId, long recurrenceId);
        IAppointmentData GetByEventId(Account account, ulong eventId);

        IScheduleViewController ScheduleViewController { get; }
    }

    public interface IScheduleViewDataSource<TAppointment> : IScheduleViewDataSource
        where TAppointment : IAppointmentData {
        /// <summary>
        /// ObservableCollection raises CollectionChanged on add and remove, so a bound view can
        /// follow changes.
        /// </summary>
        ObservableCollection<TAppointment> Appointments { get; }
        ObservableCollection<TAppointment> CheckedFolderAppointments { get; }

        /// <summary>
        /// Because of `new`, a call through an IScheduleViewDataSource reference reaches the base
        /// member, so both versions must give the same result.
        /// </summary>
        new TAppointment GetByComponentId(Account account, string componentId, long recurrenceId);
        new TAppointment GetByComponentId(Account account, string componentId);

        new TAppointment GetByComponentIdAndFolder(Account account, string componentId, ulong folderId);
        new TAppointment GetByComponentIdAndFolder(Account account, string componentId, ulong folderId, long recurrenceId);
        new TAppointment GetByEventId(Account account, ulong eventId);
    }
}
