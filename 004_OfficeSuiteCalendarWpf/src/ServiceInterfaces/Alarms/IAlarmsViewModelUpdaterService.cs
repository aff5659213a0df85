using OfficeSuite.Calendar.Wpf.Collections;

namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces.Alarms
{
    /// <summary>
    /// Provides functionality for updating alarms set.
    /// </summary>
    public interface IAlarmsViewModelUpdaterService
    {
        /// <summary>
        /// Subscribes the alarms set for receiving updates
        /// </summary>
        /// <param name="alarmsToUpdate">Alarms set to update.</param>
        void StartListeningForUpdates(ObservableAlarmsSet alarmsToUpdate);
    }
}
