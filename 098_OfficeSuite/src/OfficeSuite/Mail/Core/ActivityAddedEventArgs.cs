/*
 * Holds one ActivityInfo for handlers; unlike its siblings, it does not derive from EventArgs.
 */
namespace OfficeSuite.Mail.Core {
    using OfficeSuite.Organizer.Core.Messages;

    public class ActivityAddedEventArgs
    {
        public ActivityInfo ActivityInfo { get; set; }
    }
}
