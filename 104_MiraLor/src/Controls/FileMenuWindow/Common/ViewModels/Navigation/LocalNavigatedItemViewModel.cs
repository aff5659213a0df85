namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels.Navigation
{
    /// <summary>
    /// One folder of the local browser's breadcrumb trail.
    /// </summary>
    public class LocalNavigatedItemViewModel(string path, string name, bool isRoot)
    {
        public string Path { get; } = path;

        public string Name { get; } = name;

        public bool IsRoot { get; } = isRoot;
    }
}
