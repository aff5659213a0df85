namespace OfficeSuite.Organizer.App.Windows.Services
{
    /// <summary>
    /// Opens the activities window (the status bar's list of the accounts' warnings and errors).
    /// </summary>
    public interface IActivitiesWindowService
    {
        void ShowWindow();
    }
}
