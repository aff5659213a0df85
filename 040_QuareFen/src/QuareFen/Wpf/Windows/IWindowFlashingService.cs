namespace QuareFen.Wpf.Windows
{
    /// <summary>
    /// Draws the user's attention to the application: its window flashes in the taskbar.
    /// </summary>
    public interface IWindowFlashingService
    {
        void Flash(int count);
    }
}
