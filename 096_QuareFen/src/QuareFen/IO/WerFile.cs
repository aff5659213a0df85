using System.Runtime.InteropServices;

namespace QuareFen.IO
{
    /// <summary>
    /// Keeps one file registered with Windows Error Reporting, so that a crash report of the
    /// application carries the document that was open.
    /// </summary>
    public class WerFile
    {
        private const int WerRegFileTypeUserDocument = 1;

        private string registeredPath;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int WerRegisterFile(string pwzFile, int regFileType, int dwFlags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int WerUnregisterFile(string pwzFilePath);

        /// <summary>
        /// Registers the file in place of the one registered before.
        /// </summary>
        public void Register(string path)
        {
            Unregister();
            if (WerRegisterFile(path, WerRegFileTypeUserDocument, 0) == 0)
                registeredPath = path;
        }

        public void Unregister()
        {
            if (registeredPath == null)
                return;
            WerUnregisterFile(registeredPath);
            registeredPath = null;
        }
    }
}
