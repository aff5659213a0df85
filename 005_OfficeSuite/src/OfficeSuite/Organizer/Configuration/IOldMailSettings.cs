using QuareFen.Configuration;
using System.ComponentModel;
using System.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
    public partial interface IOldMailSettings : INotifyPropertyChanged   
    {

		/// <summary>
		/// Gets or sets the Wait Before Set Unseen Delay.
		/// </summary>
		[DefaultValue(typeof(double), "3")]
		double WaitBeforeSetUnseenDelay { get; set; }

	}
}
