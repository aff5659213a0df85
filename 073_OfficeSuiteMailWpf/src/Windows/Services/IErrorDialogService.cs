/*
 * Shows an error dialog asynchronously, given a title key and a message key.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.Windows.Services
{
    public interface IErrorDialogService
    {
        Task ShowDialog(string errorTitleKey, string errorMessageKey);
    }
}
