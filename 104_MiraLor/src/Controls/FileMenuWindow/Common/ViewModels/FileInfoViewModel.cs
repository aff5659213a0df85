/*
 * Bindable base for one file or folder entry in the browser lists. It holds the name, a directory
 * flag, the dates, a hidden flag, and an icon that is loaded on first use. Only Name raises change
 * notifications; the other values are set by subclasses or the constructor.
 */
#nullable enable
using System;
using System.Windows.Media;
using QuareFen.Wpf.ResourceResolution;
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public class FileInfoViewModel : BindableBase
    {
        /// <summary>
        /// null! suppresses nullable warnings: Name is expected to be assigned after construction,
        /// and image is filled lazily.
        /// </summary>
        private string name = null!;
        private ImageSource image = null!;

        public FileInfoViewModel(bool isDirectory, DateTime dateModified)
        {
            IsDirectory = isDirectory;
            DateModified = dateModified;
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public bool IsDirectory { get; protected set; }

        public DateTime DateModified { get; protected set; }

        public DateTime? DateSharedWithMe { get; protected set; }

        /// <summary>
        /// The icon is built on first read and cached. Changing Name afterwards does not reload it,
        /// and no change notification is raised for Image.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                if (image == null!)
                {
                    image = GetFileInfoImage();
                }

                return image;
            }
        }

        public bool IsHidden { get; protected set; }

        private ImageSource GetFileInfoImage()
        {
            // Folders share one fixed image. Files get a 32-pixel icon chosen by Name, using the
            // application icon name when no default file-type icon name is set.
            return IsDirectory ? DpiAwareImageTools.LoadImage("Browse_large", "png") : CommonDpiAwareImageTools.LoadSizedIcon(Name, EldaNix.DefaultFileTypeIconName ?? EldaNix.ApplicationIconName, 32);
        }
    }
}
