/*
 * Shows the used-libraries dialog with its content passed in as an HTML string.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices
{
    public interface ILibrariesUsedDialogService
    {
        void ShowLibrariesUsed(string html);
    }
}
