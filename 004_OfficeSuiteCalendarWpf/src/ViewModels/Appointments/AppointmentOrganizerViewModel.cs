/*
 * Holds an immutable organizer: the owning account, its email and display name, set once in the
 * constructor.
 */
namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    using OfficeSuite.Organizer.Common.Data;

    public class AppointmentOrganizerViewModel
    {
        public AppointmentOrganizerViewModel(Account account, string email, string displayName)
        {
            this.Email = email;
            this.DisplayName = displayName;
            this.Account = account;
        }

        public string Email { get; }
        public string DisplayName { get; }

        /// <summary>
        /// Formats as DisplayName &lt;Email&gt;; a null part becomes an empty string.
        /// </summary>
        public string FullAccountName => DisplayName + " <" + Email + ">";

        public Account Account { get; }
    }
}
