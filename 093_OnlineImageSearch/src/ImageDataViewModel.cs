/*
 * Holds one image search hit for data binding: its links, description, MIME type, license details
 * and numeric size, plus two flags for being selected and being active.
 */
using System;
using MiraLor;

namespace OnlineImageSearch
{
    /// <summary>
    /// Encapsulates the search result for a particular image
    /// </summary>
    internal class ImageDataViewModel : ViewModelBase
    {

        private bool isSelected;
        private bool isActive;

        public Uri Uri { get; set; }

        public Uri ThumbnailUri { get; set; }

        public string Description { get; set; }

        public string ContextLink { get; set; } = string.Empty;

        public string MIME { get; set; }

        public string LicenseLink { get; set; }

        public string LicenseAbbreviation { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool Selected
        {
            get { return isSelected; }
            set
            {
                // Equal values return early, so bindings get no change events for redundant sets.
                if (value != Selected)
                {
                    isSelected = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(CheckBoxVisible));
                }
            }
        }

        public bool Active
        {
            get { return isActive; }
            set
            {
                if (value != Active)
                {
                    isActive = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(CheckBoxVisible));
                }
            }
        }

        /// <summary>
        /// Derived from both flags, which is why each setter also raises a change for this
        /// property; the box shows when either is true, e.g. Selected false and Active true still
        /// shows it.
        /// </summary>
        public bool CheckBoxVisible { get { return Selected || Active; } }
    }
}
