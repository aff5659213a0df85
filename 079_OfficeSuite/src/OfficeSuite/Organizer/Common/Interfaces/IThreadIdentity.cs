/*
 * Thread-access checks, where CheckAccess returns a bool and VerifyAccess returns nothing.
 */
namespace OfficeSuite.Organizer.Common.Interfaces;

public interface IThreadIdentity
{
    bool CheckAccess();

    void VerifyAccess();
}
