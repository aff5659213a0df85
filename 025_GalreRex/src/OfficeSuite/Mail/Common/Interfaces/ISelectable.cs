/*
 * Exposes a readable and writable IsSelected flag.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
