/*
 * Asynchronously asks for confirmation and returns the answer as a bool.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.Core
{
    public interface IConfirmable
    {
        Task<bool> AskForConfirmation();
    }

}
