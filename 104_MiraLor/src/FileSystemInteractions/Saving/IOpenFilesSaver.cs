#nullable enable
namespace MiraLor.FileSystemInteractions.Saving
{
    /// <summary>
    /// Abstraction that represents the ability of an object to save state.
    /// </summary>
    public interface IOpenFilesSaver
    {
        /// <summary>
        /// Saves the state of the application to an external storage.
        /// </summary>
        /// <param name="openFilesManager">The manager we need to save.</param>
        void Save(OpenFilesManager openFilesManager);
    }
}
