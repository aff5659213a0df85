namespace QuareFen.Wpf.Windows
{
    /// <summary>
    /// Brings the application to the user: its window comes to the front.
    /// </summary>
    public interface IWindowActivatingService
    {
        void Activate();
    }
}
