using QuareFen.Configuration;
using System.ComponentModel;
using System.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
    public partial interface IOldGeneralSettings : INotifyPropertyChanged   
    {

		/// <summary>
		/// Gets or sets the Perform Is Default Mail Client Check On Startup.
		/// </summary>
		[DefaultValue(true)]
		bool PerformIsDefaultMailClientCheckOnStartup { get; set; }

		/// <summary>
		/// Gets or sets the Show Threads.
		/// </summary>
		bool ShowThreads { get; set; }

		/// <summary>
		/// Gets or sets the Prompt For Confirm Permanent Delete Of Message.
		/// </summary>
		[DefaultValue(true)]
		bool PromptForConfirmPermanentDeleteOfMessage { get; set; }

		/// <summary>
		/// Gets or sets the Mail Layout Options.
		/// </summary>
		int MailLayoutOptions { get; set; }

	}
}
