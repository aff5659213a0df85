/*
 * Wraps one optional string, which stays null until Text is set.
 */
namespace OfficeSuite.Organizer.Wpf.Models
{
    public class InfoMessageText
    {
        public string? Text { get; set; }
    }
}
