namespace QuareFen.BrivoVia.Services
{
    public interface IPremiumService
    {
        bool IsPremium { get; }
    }
}
