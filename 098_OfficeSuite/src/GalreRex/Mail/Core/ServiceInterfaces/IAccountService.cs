/*
 * Contract exposing one parameterless action, NeedHelp, that returns nothing.
 */
namespace OfficeSuite.Mail.Core.ServiceInterfaces
{
    public interface IAccountService
    {
        void NeedHelp();
    }
}
