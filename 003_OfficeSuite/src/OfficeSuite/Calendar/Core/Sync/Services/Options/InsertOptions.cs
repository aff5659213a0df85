/*
 * Settings for an insert: email sending, reminder calculation and event raising.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.Options
{
    public class InsertOptions
    {
        public SendEmailOptions SendEmailOptions { get; set; }

        public bool CalculateReminders { get; set; }

        public bool RaiseEvent { get; set; }
    }
}
