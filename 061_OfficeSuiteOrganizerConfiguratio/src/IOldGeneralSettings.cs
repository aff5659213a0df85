/*
 * Declares general mail-client settings that raise change notifications; DefaultValue attributes
 * set the default-client startup check and the permanent-delete confirmation to true.
 */
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
    public interface IOldGeneralSettings : INotifyPropertyChanged
    {
        [DefaultValue(true)]
        public bool PerformIsDefaultMailClientCheckOnStartup { get; set; }

        public bool ShowThreads { get; set; }

        [DefaultValue(true)]
        public bool PromptForConfirmPermanentDeleteOfMessage { get; set; }

        public int MailLayoutOptions { get; set; }
    }
}
