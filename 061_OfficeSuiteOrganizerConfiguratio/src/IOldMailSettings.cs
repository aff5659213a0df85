/*
 * Declares one mail setting that raises change notifications: a delay stored as a double,
 * defaulting to 3.
 */
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
    public interface IOldMailSettings : INotifyPropertyChanged
    {
        [DefaultValue(3d)]
        public double WaitBeforeSetUnseenDelay { get; set; }
    }
}
