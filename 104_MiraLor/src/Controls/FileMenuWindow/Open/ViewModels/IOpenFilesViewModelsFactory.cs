namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels
{
    /// <summary>
    /// Creates the file list view models of the Open page behind IRefreshable.
    /// </summary>
    public interface IOpenFilesViewModelsFactory
    {
        /// <summary>
        /// Obtains an instance of IRefreshable which represents the <see cref="MyFilesViewModel"/> implementation 
        /// with the specified root.
        /// </summary>
        /// <param name="root">The root key used in constructing the view model.</param>
        /// <returns>An IRefreshable instance initialized with the "MyFiles" content scope.</returns>
        IRefreshable CreateMyFilesViewModel(string root);

        /// <summary>
        /// Obtains an instance of IRefreshable which represents the <see cref="SharedWithMeFilesViewModel"/> implementation.
        /// </summary>
        /// <returns>An IRefreshable instance initialized with the "SharedWithMe" content scope.</returns>
        IRefreshable CreateSharedWithMeFilesViewModel();
    }
}
