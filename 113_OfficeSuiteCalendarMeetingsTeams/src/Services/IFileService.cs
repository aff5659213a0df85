namespace OfficeSuite.Calendar.Meetings.Teams.Services
{
    using System.IO;

    /// <summary>
    /// Every public service method needs corresponding method defined here.
    /// This is to ensure no direct access to Directory, File and other classes within this component except through out this component.
    /// </summary>
    internal interface IFileService
    {
        /// <summary>
        /// Does the file exists.
        /// </summary>
        /// <param name="info">The file info.</param>
        /// <returns>DoesFileExist</returns>
        bool DoesFileExist(FileSystemInfo info);

        /// <summary>
        /// Reads from a file.
        /// </summary>
        /// <param name="fInfo">The fInfo.</param>
        /// <returns>ReadFromFile</returns>
        string ReadFromFile(FileInfo fInfo);
    }
}
