/*
 * Shows a generic error without any message argument; the message box service extends this
 * contract.
 */
namespace MiraLor.DialogServices;

public interface IGenericErrorService
{
    void ShowGenericError();
}
