/*
 * Specializes the invitee view model with a shared state manager. The manager's current memento
 * decides whether the address is unique and whether the invitee still counts as new.
 */
using System.Linq;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    public class AppointmentInviteeStateМanageableViewModel : AppointmentInviteeViewModel
    {
        private readonly IInviteeViewModelStateManager stateManager;

        public AppointmentInviteeStateМanageableViewModel(bool isNew, IInviteeViewModelStateManager stateManager) : base(isNew)
        {
            this.stateManager = stateManager;
        }

        protected override bool Validate()
        {
            bool isValid = base.Validate();
            // Null addresses compare equal here, so an invitee without an address is matched
            // against every other entry without one.
            int addressPresentInAppointmentInviteesCount = stateManager.InviteesCurrentMemento.State.Count(x => x.EmailAddress?.Address == this.EmailAddress?.Address);
            // Passes only when exactly one entry in the memento state has this address; zero
            // matches or two and more fail validation.
            bool duplicatedAddresInAppointment = addressPresentInAppointmentInviteesCount == 1;

            return isValid && duplicatedAddresInAppointment;
        }

        protected override void CheckIsNew()
        {
            IsNew = stateManager.IsNewInvitee(this);
           
            // An invitee the manager no longer treats as new has its change tracking cleared.
            if (!IsNew) ClearHasChanges();
        }
    }
}
