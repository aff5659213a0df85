namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// The addresses of the suite's web pages and web services. Registered by every program; its
    /// readers (096's URL builders and what's-new features) are not in the build yet, so it holds no member.
    /// </summary>
    public interface IQuareFenWebUrls
    {
    }
}
