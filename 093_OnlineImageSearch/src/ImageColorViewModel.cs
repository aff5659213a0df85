using System.Windows.Input;
using Google.Apis.Customsearch.v1;
using MiraLor;
using static Google.Apis.Customsearch.v1.CseResource.ListRequest;

namespace OnlineImageSearch
{
    /// <summary>
    /// View model of connection between Image COLOR search and data binding functionality
    /// </summary>
    internal class ImageColorViewModel : ViewModelBase
    {
        /// <summary>
        /// Colors option
        /// </summary>
        public static ImgColorTypeEnum Color = ImgColorTypeEnum.Color;

        /// <summary>
        /// Grayscale option
        /// </summary>
        public static ImgColorTypeEnum Gray = ImgColorTypeEnum.Gray;

        /// <summary>
        /// Mono option (? Black and White? Not documented)
        /// </summary>
        public static ImgColorTypeEnum Mono = ImgColorTypeEnum.Mono;

        /// <summary>
        /// Null means no colour filter. IsColorTypeAny reports exactly that case.
        /// </summary>
        private ImgColorTypeEnum? imgColorType;
        public ImgColorTypeEnum? ImgColorType
        {
            get { return imgColorType; }
            set
            {
                if (ImgColorType != value)
                {
                    imgColorType = value;
                    NotifyPropertyChanged();
                    // IsColorTypeAny is derived from this value, so bindings to it are refreshed
                    // here as well.
                    NotifyPropertyChanged(nameof(IsColorTypeAny));
                }
            }
        }

        public ICommand SetColorTypeCmd
        {
            // The command parameter must be an ImgColorTypeEnum or null. Any other type throws on
            // the cast.
            get { return new DelegateCommand(value => ImgColorType = (ImgColorTypeEnum?)value); }
        }

        public bool IsColorTypeAny { get { return (ImgColorType == null); } }
    }
}
