// Stand-in for Prism (Prism.Core), which no registry serves here: the suite names Prism.Logging only in using lines.
namespace Prism.Logging
{
    /// <summary>A log that the application hands to the framework.</summary>
    public interface ILoggerFacade
    {
    }
}
