namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The find and replace dialog's model; ViewModelsFactory hands out the one instance. No caller in any part uses a member of it yet.
    /// </summary>
    public class FindAndReplaceDialogViewModel
    {
    }
}
