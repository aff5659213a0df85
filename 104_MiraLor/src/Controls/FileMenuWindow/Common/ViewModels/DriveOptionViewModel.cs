using System.IO;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public abstract class DriveOptionViewModel : OptionViewModel
    {
        private string _cachedDirectory;

        public DriveOptionViewModel(string text, string imageSource)
            : base(text, imageSource)
        {
        }

        /// <summary>
        /// Checked on every read: the path is cached, but the folder may appear or vanish.
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                // https://docs.microsoft.com/en-us/dotnet/api/system.io.directory.exists?view=net-5.0
                // Directory.Exists(String) does not throw an exception if path is null,
                // an empty string (""), or specifies a file rather than a directory.
                // In these cases, the method returns false.
                if (Directory.Exists(GetCachedDirectory()))
                {
                    return true;
                }
                return false;
            }
        }

        protected abstract string GetDirectory();


        public virtual string GetCachedDirectory()
        {
            // A null result is not cached, so GetDirectory runs again on each call until it
            // returns a path.
            if (_cachedDirectory == null)
            {
                _cachedDirectory = GetDirectory();
            }
            return _cachedDirectory;
        }
    }
}
