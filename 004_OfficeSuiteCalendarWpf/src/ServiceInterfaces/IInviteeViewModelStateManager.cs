namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
    using OfficeSuite.Organizer.Core.Models;

    /// <summary>
    /// Defines the members for tracking memento of invitees.
    /// </summary>
    public interface IInviteeViewModelStateManager
    {
        /// <summary>
        /// Gets or sets the invitees.
        /// </summary>
        /// <value>The invitees.</value>
        public Memento<List<AppointmentInviteeViewModel>> InviteesInitialMemento { get; set; }

        /// <summary>
        /// Gets or sets the invitees.
        /// </summary>
        /// <value>The invitees.</value>
        public Memento<ObservableCollection<AppointmentInviteeViewModel>> InviteesCurrentMemento { get; set; }

        /// <summary>
        /// Gets or sets the invitees that were removed.
        /// </summary>
        /// <value>The invitees.</value>
        public List<AppointmentInviteeViewModel> RemovedInvitees { get; set; }

        /// <summary>
        /// Gets a value indicating whether the specified invitee is new or not.
        /// </summary>
        /// <param name="invitee">The invitee.</param>
        /// <returns>True if new, otherwise false.</returns>
        bool IsNewInvitee(AppointmentInviteeViewModel invitee);
    }
}
