/*
 * Exposes one read-only flag telling whether application shutdown has begun.
 */
namespace OfficeSuite.Mail.Core.Interfaces
{
    public interface IApplicationState
    {
        bool HasShutdownStarted { get; }
    }
}
