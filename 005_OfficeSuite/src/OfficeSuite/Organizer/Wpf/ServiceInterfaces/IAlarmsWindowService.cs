using OfficeSuite.Organizer.Wpf.Windows;
namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    /// <summary>
    /// Alarms fire only after StartListeningForAlarms is called.
    /// </summary>
    public interface IAlarmsWindowService
    {
        event EventHandler AlarmsDataChanged;

        int AlarmsCount { get; }

        void StartListeningForAlarms();

        /// <summary>
        /// silent shows the window without playing a sound.
        /// </summary>
        void ShowWindow(bool silent);

        /// <summary>
        /// Toggles the alarm window <see cref="QuareFen.Wpf.AppSupport.PopUpWindow"/> on or off.
        /// </summary>
        bool EnableAlarmsWindow { get; set; }
    }
}
