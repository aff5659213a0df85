namespace QuareFen.UetAnalytics
{
    /// <summary>The tracker of the programs that report no conversions (those not from the store): it does nothing.</summary>
    public class NullUetTracker : IUetTracker
    {
        public void Initialize()
        {
        }

        public void TrackConversion(UetConversion conversion)
        {
        }
    }
}
