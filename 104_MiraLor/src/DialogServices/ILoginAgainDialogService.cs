namespace MiraLor.DialogServices;

/// <summary>
/// Shows the dialog after logging out from account on which Premium SKU is activated
/// </summary>
public interface ILoginAgainDialogService
{
    /// <summary>
    /// Default interface member syntax; implementers still have to provide the body.
    /// </summary>
    public void ShowLogInAgainDialog();
}
