/*
 * Settings for a delete: email sending and whether to raise an event.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.Options
{
    public class DeleteOptions
    {
        public SendEmailOptions SendEmailOptions { get; set; }

        public bool RaiseEvent { get; set; }
    }
}
