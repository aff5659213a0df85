/*
 * Settings for an update: email sending and reminder recalculation.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.Options
{
    public class UpdateOptions
    {
        public SendEmailOptions SendEmailOptions { get; set; }

        public bool CalculateReminders { get; set; }
    }
}
