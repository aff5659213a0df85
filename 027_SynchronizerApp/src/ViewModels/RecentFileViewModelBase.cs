/*
 * Base class for bindable recent-file entries. The identity (FileId) and Name are set once in the
 * constructor and cannot change afterwards. The icon, shared flag, shared link and last-access
 * time can change, and each raises a change notification through SetProperty. BindableBase raises
 * that notification only when the new value differs from the stored one.
 */
using Prism.Mvvm;
using OfficeSuite.BrivoVia.Data;

#nullable enable

using System;
using System.Windows.Media;

namespace SynchronizerApp.ViewModels
{
    public class RecentFileViewModelBase : BindableBase
    {
        private ImageSource fileIcon;
        private bool isShared;

        private string sharedLink;

        private DateTime accessed;

        /// <summary>
        /// FileId and Name have no setters, so a different file or name needs a new instance.
        /// </summary>
        public RecentFileViewModelBase(FileId fileId, string name)
        {
            this.FileId = fileId;
            this.Name = name;
        }

        public FileId FileId { get; }

        public string Name { get; }

        public ImageSource FileIcon
        {
            get
            {
                return fileIcon;
            }
            set
            {
                SetProperty(ref fileIcon, value);
            }
        }

        public bool IsShared
        {
            get
            {
                return isShared;
            }
            set
            {
                SetProperty(ref isShared, value);
            }
        }

        public string SharedLink
        {
            get
            {
                return sharedLink;
            }
            set
            {
                SetProperty(ref sharedLink, value);
            }
        }

        public DateTime Accessed
        {
            get
            {
                return accessed;
            }
            set
            {
                SetProperty(ref accessed, value);
            }
        }
    }
}
