/*
 * Defines an organizer contract with a settable common name and a get-only email.
 */
namespace OfficeSuite.Organizer.Common.Interfaces;
public interface IOrganizer
{
    string CommonName { get; set; }
    string Email { get; }
}
