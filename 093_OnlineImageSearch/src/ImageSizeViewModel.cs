using System.Windows.Input;
using Google.Apis.Customsearch.v1;
using MiraLor;
using static Google.Apis.Customsearch.v1.CseResource.ListRequest;

namespace OnlineImageSearch
{
    /// <summary>
    /// View model of connection between Image SIZE search and data binding functionality
    /// </summary>
    internal class ImageSizeViewModel : ViewModelBase
    {
        /// <summary>
        /// Icon size option
        /// </summary>
        public static ImgSizeEnum Icon = ImgSizeEnum.Icon;

        /// <summary>
        /// Large size option
        /// </summary>
        public static ImgSizeEnum Large = ImgSizeEnum.Large;

        /// <summary>
        /// Medium size option
        /// </summary>
        public static ImgSizeEnum Medium = ImgSizeEnum.Medium;

        /// <summary>
        /// Small size option
        /// </summary>
        public static ImgSizeEnum Small = ImgSizeEnum.Small;

        /// <summary>
        /// Extra Large size option
        /// </summary>
        public static ImgSizeEnum Xlarge = ImgSizeEnum.Xlarge;

        private ImgSizeEnum? imgSize;
        public ImgSizeEnum? ImgSize
        {
            get { return imgSize; }
            set
            {
                if (ImgSize != value)
                {
                    imgSize = value;
                    NotifyPropertyChanged();
                    // IsSizeTypeAny is derived from ImgSize, so its bindings are refreshed
                    // whenever the size changes.
                    NotifyPropertyChanged(nameof(IsSizeTypeAny));
                }
            }
        }

        public ICommand SetSizeCmd
        {
            // The parameter must be an ImgSizeEnum or null. Null clears the size filter, which
            // IsSizeTypeAny reports.
            get { return new DelegateCommand(value => ImgSize = (ImgSizeEnum?)value); }
        }

        public bool IsSizeTypeAny { get { return (ImgSize == null); } }
    }
}
