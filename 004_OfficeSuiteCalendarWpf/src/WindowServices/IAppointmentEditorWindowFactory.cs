namespace OfficeSuite.Calendar.Wpf.WindowServices
{
    using OfficeSuite.Calendar.Wpf.Windows.Appointments;

    /// <summary>
    /// Provides the factory for appointment editor window.
    /// </summary>
    public interface IAppointmentEditorWindowFactory
    {
        /// <summary>
        /// Creates the appointment editor window.
        /// </summary>
        /// <returns>The window.</returns>
        AppointmentEditorWindow CreateAppointmentEditorWindow();

        /// <summary>
        /// Creates the appointment creator window.
        /// </summary>
        /// <returns>The window.</returns>
        AppointmentCreatorWindow CreateAppointmentCreatorWindow();

        /// <summary>
        /// Creates the appointment viewer window.
        /// </summary>
        /// <returns>The window.</returns>
        AppointmentViewerWindow CreateAppointmentViewerWindow();
    }
}
