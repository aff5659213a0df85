namespace QuareFen.Windows.Appx
{
    using System;

    /// <summary>
    /// Represents information about a single entry from an Appx manifest.
    /// </summary>
    public class AppxApplicationEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppxApplicationEntry"/> class.
        /// </summary>
        /// <param name="id">The bare application ID of the entry.</param>
        /// <param name="executableRelativePath">The relative path (e.g., "app\XLShellRT.exe") to the executable.</param>
        /// <param name="description">The application's description from the manifest.</param>
        /// <param name="alias">The executable alias from the manifest (optional).</param>
        public AppxApplicationEntry(string id, string executableRelativePath, string description, string alias)
        {
            // A null, empty or whitespace id throws ArgumentNullException, not ArgumentException.
            this.Id = !string.IsNullOrWhiteSpace(id)
                ? id
                : throw new ArgumentNullException(nameof(id));
            this.ExecutableRelativePath = !string.IsNullOrWhiteSpace(executableRelativePath)
                ? executableRelativePath
                : throw new ArgumentNullException(nameof(executableRelativePath));
            // Description and alias are stored without any check.
            this.Description = description;
            this.Alias = alias;
        }

        /// <summary>
        /// Gets the application ID.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the executable relative path within the package.
        /// </summary>
        public string ExecutableRelativePath { get; }

        /// <summary>
        /// Gets the application description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the executable alias, if specified.
        /// </summary>
        public string Alias { get; }
    }
}
