namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// The addresses of the suite's web pages and web services. Registered by every program; it holds the members
    /// that its readers in the build call (096's what's-new features).
    /// </summary>
    public interface IQuareFenWebUrls
    {
        /// <summary>
        /// The base address of the suite's web pages, without a trailing slash.
        /// </summary>
        string WebPagesUrl { get; }
    }
}
