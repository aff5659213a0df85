/*
 * Open screen rooted at a local path, keeping that path after base construction.
 */
namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

public class OpenLocalViewModel : OpenViewModelBase
{
    public OpenLocalViewModel(IOpenFilesViewModelsFactory factory, string root)
        : base(factory, root)
    {
        Root = root;
    }

    public string Root { get; }
}
