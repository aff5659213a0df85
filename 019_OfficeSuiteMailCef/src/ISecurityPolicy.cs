/*
 * Policy that exposes one read-only flag for access to remote content.
 */
namespace OfficeSuite.Mail.Cef
{
    public interface ISecurityPolicy
    {
        bool CanAccessRemoteContent { get; }
    }
}
