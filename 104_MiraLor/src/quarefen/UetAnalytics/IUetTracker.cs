namespace QuareFen.UetAnalytics
{
    /// <summary>
    /// Reports conversions to the advertising network's event tracking (UET); started once the
    /// user has accepted the licence terms.
    /// </summary>
    public interface IUetTracker
    {
        void Initialize();

        void TrackConversion(UetConversion conversion);
    }
}
