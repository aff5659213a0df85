using System;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    /// <summary>
    /// A file or folder on disk in the local browser; its name follows its path (a rename sets Path).
    /// </summary>
    public class LocalFileInfoViewModel : FileInfoViewModel
    {
        private string path;

        public LocalFileInfoViewModel(string path, bool isDirectory, DateTime dateModified, bool isHidden)
            : base(isDirectory, dateModified)
        {
            IsHidden = isHidden;
            Path = path;
        }

        public string Path
        {
            get => path;
            set
            {
                SetProperty(ref path, value);
                Name = System.IO.Path.GetFileName(value);
            }
        }
    }
}
